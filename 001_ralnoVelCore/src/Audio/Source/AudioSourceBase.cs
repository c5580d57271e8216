/*
 * Base for audio sources that fan data out to a list of sinks. Start and Stop pass on to every
 * sink, and subclasses call ProcessAll to push each captured buffer to all of them. Null entries
 * in Sinks are skipped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ralnoVel.Core.Audio.Interfaces;

namespace ralnoVel.Core.Audio.Source;

public abstract class AudioSourceBase : IAudioSource
{
    private List<IAudioSink> _sinks;

    public virtual AudioConfig Config { get; set; }

    public AudioSourceBase()
    {
        _sinks = new List<IAudioSink>();
    }

    public abstract bool CheckHasPermission();
    public abstract Task<bool> RequestPermission(System.Action onSuccessAction, System.Action onFailAction);

    /// <summary>
    /// The tasks the sinks return are not awaited, so this finishes without waiting for them.
    /// </summary>
    public virtual async Task Start()
    {
        foreach (var sink in Sinks)
        {
            sink?.Start();
        }
    }

    public virtual void Stop()
    {
        foreach (IAudioSink sink in Sinks)
        {
            sink?.Stop();
        }
    }

    public List<IAudioSink> Sinks => _sinks;

    protected void ProcessAll(byte[] bytes, int len)
    {
        foreach (IAudioSink sink in Sinks)
        {
            sink?.Process(bytes, len);
        }
    }

    protected void ProcessAll(short[] shorts, int len)
    {
        foreach (IAudioSink sink in Sinks)
        {
            sink?.Process(shorts, len);
        }
    }
}
