using System.Threading.Tasks;

namespace ralnoVel.Core.Audio.Interfaces
{
    public interface IAudioSink
    {
        /// <summary>
        /// Buffer length this sink expects from its source.
        /// </summary>
        int RequiredBufferSize { get;}

        /// <summary>
        ///     Called by the AudioSource.  The auido source should be removed if this call returns false
        /// </summary>
        bool Process(byte[] data, int len);

        /// <summary>
        /// Called by the AudioSource.  The auido source should be removed if this call returns false
        /// </summary>
        bool Process(short[] data, int len);

        Task Start();

        void Stop();

        /// <summary>
        /// Implementations register themselves in the source's Sinks list.
        /// </summary>
        void SetSource(IAudioSource source);
    }
}
