/*
 * Contract for a sink that writes audio to a file. It carries the channel count, bytes per sample,
 * sample rate and data length, a path setter that reports success, and permission checks.
 */
using System;
using System.Threading.Tasks;

namespace ralnoVel.Core.Audio.Interfaces
{
    public interface IAudioFileSink : IAudioSink
    {
        int Channels { get; set; }

        int BytesPerSample { get; set; }

        int SampleRate { get; set; }

        int DataBytesLen { get; set; }

        bool SetPath(string path);

        bool CheckHasPermission();

        Task<bool> RequestPermission(Action onSuccessAction, Action onFailAction);
    }
}
