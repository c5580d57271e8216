/*
 * Contract for an audio producer that carries a config, starts asynchronously, stops, holds the
 * sinks it feeds, and checks or requests permission through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralnoVel.Core.Audio.Interfaces
{
    public interface IAudioSource
    {
        AudioConfig Config { get; set; }

        Task Start();

        void Stop();

        /// <summary>
        ///     List of audio sinks
        /// </summary>
        List<IAudioSink> Sinks { get; }

        bool CheckHasPermission();

        Task<bool> RequestPermission(Action onSuccessAction, Action onFailAction);
    }
}
