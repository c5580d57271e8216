/*
 * Turns incoming PCM audio into detected notes. Samples are queued and cut into blocks of
 * RequiredBufferSize. A block quieter than RequiredMinVolume yields an empty note; any other goes
 * through the MPM pitch detector and NotePitchMap and is tagged with volume, pitch and a running
 * id. Each Process call that completes at least one block passes all its notes to Listener in one
 * call. Start must run first, since it checks the settings and creates the detector.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Services.AudioPitchDetection;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Core.Audio.Sink.AudioPitchDetectionSink))]
namespace ralnoVel.Core.Audio.Sink;

public class AudioPitchDetectionSink : AudioSink
{
    /// <summary>
    /// Block size in samples; -1 means unset, and Start refuses it.
    /// </summary>
    public override int RequiredBufferSize { get; set; } = -1;
    /// <summary>
    /// A negative value turns the quiet-block check off.
    /// </summary>
    public double RequiredMinVolume { get; set; } = -1;
    public float AllowableAccuracyPc { get; set; } = 0.02f;


    public AudioPitchDetectionSink() : base()
    {
    }

    public IAudioPitchListener Listener { get; set; }


    private ralnoVel.Core.Services.AudioPitchDetection.MPM _mpm;
    private AudioConfig _config;

    public override AudioConfig Config
    {
        get => _config;
        set => _config = value;
    }

    private readonly DynamicBuffer _dynBuffer = new DynamicBuffer();
    private readonly AudioVolumeSink _volumeSink = new AudioVolumeSink();
    private int _id;

    /// <summary>
    /// 8-bit samples throw; a missing Config or any size other than 2 bytes returns false without
    /// queuing anything.
    /// </summary>
    public override bool Process(byte[] data, int len)
    {
        if (Config != null)
        {
            if (Config.BytesPerChannel == 1)
            {
                throw new System.NotSupportedException("");
            }
            else if (Config.BytesPerChannel == 2)
            {
                short[] shorts = null;
                int length = len / 2;
                shorts = new short[length];
                System.Array.Clear(shorts, 0, length);

                for (int i = 0; i < length; i++)
                {
                    shorts[i] = ToShort(data[i * 2], data[i * 2 + 1]);
                }

                return Process(shorts, shorts.Length);
            }
        }

        return false;
    }


    /// <summary>
    /// Little-endian: bytes 0x34, 0x12 give 0x1234.
    /// </summary>
    private static short ToShort(byte byte1, byte byte2)
    {
        return (short) ((byte2 << 8) | byte1);
    }

    public override bool Process(short[] data, int len)
    {
        // Only the len valid samples are queued, copied, as a source may reuse its array.
        _dynBuffer.Add(data[..len]);
        // Samples that don't fill a block stay queued for the next call.
        if (_dynBuffer.DataLength < RequiredBufferSize)
        {
            return false;
        }

        List<DetectedNote> pitches = new List<DetectedNote>();
        while (_dynBuffer.DataLength >= RequiredBufferSize)
        {
            short[] samples = _dynBuffer.GetData(RequiredBufferSize);
            if (RequiredMinVolume >= 0 && _volumeSink.ProcessBuffer(samples, samples.Length) < RequiredMinVolume)
            {
                // Quiet blocks still add an empty note, so there is one entry per block.
                pitches.Add(
                    new DetectedNote()
                    {
                    });
                continue;
            }

            double pitch = _mpm.getPitchFromShort(samples);
            DetectedNote note = NotePitchMap.GetPitchNote(pitch, AllowableAccuracyPc);
            note.Volume = _volumeSink.ProcessBuffer(samples, samples.Length);

            note.Pitch = pitch;
            // Ids count detected notes only; quiet blocks take none.
            note.Id = _id++;

            pitches.Add(note);
        }

        Listener.NewPitches(pitches);

        return true;
    }

    public override Task Start()
    {
        if (RequiredBufferSize == -1)
        {
            throw new System.IO.InvalidDataException("Missing RequiredBufferSize");
        }

        if (_config == null)
        {
            throw new InvalidDataException("Config not set on AudioPitchDetectionSink");
        }

        // Only a Channels value of 2 is rejected; other counts pass.
        if (_config.Channels == 2)
        {
            throw new InvalidDataException("Stereo not supported");
        }

        _mpm = new MPM(_config.SampleRate, RequiredBufferSize);
        return null;
    }

    public override void Stop()
    {
    }
}
