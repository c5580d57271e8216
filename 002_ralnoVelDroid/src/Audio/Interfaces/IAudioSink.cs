/*
 * Contract for consumers that accept audio as raw bytes or as 16-bit sample arrays.
 */
namespace ralnoVel.Droid.Audio.Interfaces
{
    public interface IAudioSink
    {
        int RequiredBufferSize { get; }
        bool Process(byte[] data);
        bool Process(short[] data);
    }
}
