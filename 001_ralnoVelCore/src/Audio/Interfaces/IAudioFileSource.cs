/*
 * An audio source that reads from a file opened by path and reports success.
 */
namespace ralnoVel.Core.Audio.Interfaces
{
    public interface IAudioFileSource : IAudioSource
    {
        bool OpenFile(string path);
    }
}
