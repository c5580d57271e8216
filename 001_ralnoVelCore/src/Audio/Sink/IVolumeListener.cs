/*
 * Callback for a volume level, which AudioVolumeSink fills with its RMS value.
 */
namespace ralnoVel.Core.Audio.Sink
{
    public interface IVolumeListener
    {
        void NewVolume(double vol);
    }
}
