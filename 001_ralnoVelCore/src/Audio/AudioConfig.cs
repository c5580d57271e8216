/*
 * Describes a PCM stream's format; e.g. 1024 samples of 2 channels at 2 bytes each give a
 * 4096-byte buffer.
 */
namespace ralnoVel.Core.Audio;

public class AudioConfig
{
    public int SampleRate { get; set; }
    public int Channels { get; set; }
    public int BytesPerChannel { get; set; }
    public int BufferSizeSamples { get; set; }
    public int BufferSizeBytes => BufferSizeSamples * Channels * BytesPerChannel;
}
