/*
 * Base class that acts as both an audio sink and a source. Its defaults do nothing: Process
 * returns false, Start returns null, and both permission checks report success. SetSource links
 * this sink to a source and adds it to that source's Sinks list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralnoVel.Core.Audio.Interfaces
{
    public abstract class AudioSink : IAudioSink, IAudioSource
    {
        private IAudioSource _source;

        public virtual int RequiredBufferSize { get; set; }

        public virtual bool Process(byte[] data, int len)
        {
            return false;
        }

        public virtual bool Process(short[] data, int len)
        {
            return false;
        }

        public virtual AudioConfig Config { get; set; }
        public virtual Task Start()
        {
            return null;
        }

        public virtual void Stop()
        {
        }

        public virtual bool CheckHasPermission()
        {
            return true;
        }

        public virtual Task<bool> RequestPermission(System.Action onSuccessAction, System.Action onFailAction)
        {
            return Task.FromResult(true);
        }

        public IAudioSource Source => _source;

        public virtual void SetSource(IAudioSource source)
        {
            // A source with no config leaves this sink's current Config as it is.
            if (source.Config != null)
            {
                Config = source.Config;
            }

            _source = source;

            // The Contains check stops repeated SetSource calls from adding this sink to the list
            // twice.
            if (!_source.Sinks.Contains(this))
            {
                _source.Sinks.Add(this);
            }
        }

        public virtual List<IAudioSink> Sinks { get; } = new List<IAudioSink>();
    }
}
