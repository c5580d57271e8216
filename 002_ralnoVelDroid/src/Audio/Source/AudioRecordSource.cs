/*
 * Captures microphone audio with Android's AudioRecord and passes each read buffer to consumers
 * through ProcessAll. When there are 2 bytes per channel, the bytes are first turned into shorts.
 * Start requests the record-audio permission through TryStart, then runs a capture loop on a
 * background task that repeats while IsRecording is set; Stop clears that flag. A LoudnessEnhancer
 * is attached when SetAudioGain has stored a value of zero or more. Permission requests wait on a
 * semaphore that the activity's allow or deny callback releases.
 */
using System;
using System.IO;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using Android.Media;
using Android.Media.Audiofx;
using Android.OS;
using Android.Support.V4.Content;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Audio.Source;
using ralnoVel.Core.Resources;
using ralnoVel.Droid.HockeyApp;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Audio.Source.AudioRecordSource))]
namespace ralnoVel.Droid.Audio.Source
{
    public class AudioRecordSource : AudioSourceBase, IAudioRecordSource
    {
        public bool IsRecording {get;set;}
        #region General AudioSource implementation
        /// <summary>
        /// -1 means no enhancer; a value of 0 or more is applied as the target gain at the next
        /// Start.
        /// </summary>
        private int _gain=-1;
        private int AUDIO_REC_ID = 100;
        /// <summary>
        /// Shared by RequestPermission and TryStart; each answer releases it once.
        /// </summary>
        private readonly SemaphoreSlim _permissionAnsweredSem = new SemaphoreSlim(0);


        public AudioRecordSource()
        {
        }

        public override void Stop()
        {
            // The loop checks this flag before each read, so capture ends after the read that is
            // in progress returns.
            IsRecording = false;
            base.Stop();
        }

        #endregion

        /// <summary>
        /// byte1 is the low byte and byte2 the high byte: 0x34, 0x12 gives 0x1234, and 0xFF, 0xFF
        /// gives -1.
        /// </summary>
        private static short ToShort(byte byte1, byte byte2)
        {
            return (short)((byte2 << 8) | byte1);
        }

        public void SetAudioGain(int gain)
        {
            _gain = gain;
        }

        public override bool CheckHasPermission()
        {
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return true;
            }
            // A result of 0 means the permission is granted.
            if (ContextCompat.CheckSelfPermission(BaseHockeyFormsActivity.ActivityContext,"android.permission.RECORD_AUDIO") == 0)
            {
                return true;
            }
            return false;
        }


        public override async Task<bool> RequestPermission(Action onSuccessAction, Action onFailAction)
        {
            bool ret = false;
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return true;
            }

            var permissionObject = new BaseHockeyFormsActivity.PermissionObject();
            permissionObject.OnAllowed = async () =>
            {
                ret = true;
                _permissionAnsweredSem.Release();
                if (onSuccessAction != null)
                    onSuccessAction();
            };
            permissionObject.OnDenied = async () =>
            {
                ret = false;
                _permissionAnsweredSem.Release();
                if (onFailAction != null)
                    onFailAction();
            };
            permissionObject.Permission = new string[] {"android.permission.RECORD_AUDIO"};
            permissionObject.Rationale = CoreStrings.RecordingPermissionRationale;
            permissionObject.OnSuccess = CoreStrings.RecordingPermissionSuccess;
            permissionObject.OnFailure = CoreStrings.RecordingPermissionFailure;
            permissionObject.RequestId = AUDIO_REC_ID;
            BaseHockeyFormsActivity.RequestPermission(permissionObject);

            await Task.Factory.StartNew(() =>
            {
                _permissionAnsweredSem.Wait();
            });
            return ret;
        }

        /// <summary>
        /// Works like RequestPermission but without caller actions; on API 23 and later, it sends
        /// the request even when the permission is already held.
        /// </summary>
        private async Task<bool> TryStart()
        {
            bool ret = false;
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return true;
            }

            var permissionObject = new BaseHockeyFormsActivity.PermissionObject();
            permissionObject.OnAllowed = async () =>
            {
                ret = true;
                _permissionAnsweredSem.Release();
            };
            permissionObject.OnDenied = async () =>
            {
                ret = false;
                _permissionAnsweredSem.Release();
            };
            permissionObject.Permission = new string[] {"android.permission.RECORD_AUDIO"};
            permissionObject.Rationale = CoreStrings.RecordingPermissionRationale;
            permissionObject.OnSuccess = CoreStrings.RecordingPermissionSuccess;
            permissionObject.OnFailure = CoreStrings.RecordingPermissionFailure;
            permissionObject.RequestId = AUDIO_REC_ID;
            BaseHockeyFormsActivity.RequestPermission(permissionObject);

            await Task.Factory.StartNew(() =>
            {
                _permissionAnsweredSem.Wait();
            });
            return ret;
        }

        /// <summary>
        /// Recording stops when IsRecording is cleared by Stop, or when a read throws. The returned
        /// task ends with the recording, and fails when the recorder cannot be made or started.
        /// </summary>
        public override async Task Start()
        {
            // Set before the first await, so a Stop that comes before the recorder is made still
            // ends the loop.
            IsRecording = true;
            // When the permission is denied, neither the base start nor the recorder runs.
            if (await TryStart() == false)
            {
                IsRecording = false;
                return;
            }
            await base.Start();
            var bufferSizeBytes = Config.BufferSizeBytes;
            try
            {
                // StartNew with an async lambda yields a nested task; Unwrap makes this await last
                // until the capture loop and its cleanup finish.
                await Task.Factory.StartNew(async () =>
                {
                    // One channel selects mono and any other count selects stereo; 1 byte per
                    // channel selects 8-bit PCM, otherwise 16-bit.
                    var recorder = new AudioRecord(AudioSource.Mic,
                        Config.SampleRate,
                        Config.Channels == 1 ? ChannelIn.Mono : ChannelIn.Stereo,
                        Config.BytesPerChannel == 1 ? Encoding.Pcm8bit : Encoding.Pcm16bit,
                        bufferSizeBytes);

                    LoudnessEnhancer enhancer = null;
                    if (_gain >= 0)
                    {
                        enhancer = new LoudnessEnhancer(recorder.AudioSessionId);
                        enhancer.SetTargetGain(_gain);
                        enhancer.SetEnabled(true);
                    }
                    recorder.StartRecording();
                    var data = new byte[bufferSizeBytes];
                    short[] shorts = null;
                    // The short buffer exists only in 16-bit mode, which is the only mode that
                    // uses it.
                    if(Config.BytesPerChannel == 2)
                        shorts=new short[Config.BufferSizeSamples*Config.Channels];
                    FileStream fs = null;
                    while (IsRecording)
                    {
                        try
                        {
                            var read = await recorder.ReadAsync(data, 0, bufferSizeBytes);
                            if (read > 0)
                            {
                                if (Config.BytesPerChannel==2)
                                {
                                    Array.Clear(shorts, 0, Config.BufferSizeSamples*Config.Channels);
                                    // Converts a full buffer of BufferSizeSamples times Channels
                                    // samples from byte pairs, whatever the read returned.
                                    for (int i = 0; i < Config.BufferSizeSamples*Config.Channels; i++)
                                    {
                                        shorts[i] = ToShort(data[i*2], data[i*2+1]);
                                    }
                                    // read counts bytes, so read/2 is the number of 16-bit samples
                                    // passed on; for example, 4096 bytes give 2048 samples.
                                    ProcessAll(shorts, read/2);
                                    continue;
                                }
                                else
                                {
                                    ProcessAll(data, read);
                                    continue;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                             // Any read error ends the loop, but the recorder and enhancer are
                             // still released below.
                             break;
                        }

                    }

                    fs?.Flush(true);
                    fs?.Close();
                    // The recorder is stopped before it is released and disposed, and the enhancer
                    // attached to its session is released last.
                    recorder.Stop();
                    recorder.Release();
                    recorder.Dispose();
                    enhancer?.Release();
                }).Unwrap();

            }
            catch (System.Exception ex)
            {
                // E.g. the recorder could not be made or started: nothing is recording.
                IsRecording = false;
                // Rethrowing passes the failure to the caller that awaits Start.
                throw;
            }

        }
    }
}
