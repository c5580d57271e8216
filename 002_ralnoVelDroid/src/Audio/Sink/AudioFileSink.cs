/*
 * Writes captured audio into a WAV file. SetPath deletes any existing file at the path, opens a
 * new one and reserves a zeroed 44-byte header. Process calls then append PCM data, and short
 * samples are split into little-endian byte pairs. Stop flushes and calls WriteWavHeader, which
 * seeks back and fills the header from the final file length and the Channels, BytesPerSample and
 * SampleRate properties, so those must be set before Stop. One lock orders sample writes against
 * the header rewrite, and storage permission is checked or requested on API 23 and later.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Resources;
using ralnoVel.Droid.HockeyApp;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Audio.Sink.AudioFileSink))]
namespace ralnoVel.Droid.Audio.Sink
{
    public class AudioFileSink : AudioSink, IAudioFileSink
    {
        private FileStream _fs;
        private string _path;
        public override int RequiredBufferSize => -1;
        public int Channels { get; set; }
        public int BytesPerSample { get; set; }
        public int SampleRate { get; set; }
        /// <summary>
        /// Set by WriteWavHeader to the file length minus the 44 header bytes, and written as the
        /// data chunk size.
        /// </summary>
        public int DataBytesLen { get; set; }
        private byte[] RIFF = Encoding.ASCII.GetBytes("RIFF");
        private byte[] FMT = Encoding.ASCII.GetBytes("fmt ");
        private byte[] WAVE = Encoding.ASCII.GetBytes("WAVE");
        private byte[] DATA = Encoding.ASCII.GetBytes("data");

        /// <summary>
        /// SetPath reserves exactly this many bytes and WriteWavHeader overwrites exactly this
        /// many, so both depend on this value.
        /// </summary>
        private int WAV_HEADER_SIZE = 44;
        /// <summary>
        /// Guards _fs across Process, Stop and WriteWavHeader; Monitor locks are reentrant, so Stop
        /// can call WriteWavHeader while it already holds this lock.
        /// </summary>
        object _lock=new object();
        /// <summary>
        /// Starts at zero; each permission answer releases it once, and RequestPermission waits on
        /// it.
        /// </summary>
        private readonly SemaphoreSlim _permissionAnsweredSem = new SemaphoreSlim(0);
        private int FILE_ID = 100;

        #region IAudioSink implementation
        #region IAudioFileSink implementation


        public AudioFileSink()
        {
        }

        /// <summary>
        /// Seeks to the end to measure the total length, then rewrites the first 44 bytes. The
        /// stored data length is the file length without the header.
        /// </summary>
        public void WriteWavHeader()
        {
            lock (_lock)
            {


                if (_fs != null)
                {
                    _fs?.Seek(0, SeekOrigin.End);
                    // Example: a 1044-byte file gives a data length of 1000.
                    DataBytesLen = (int)_fs?.Position - WAV_HEADER_SIZE;
                    // The RIFF chunk size is the file length minus 8. For a 1044-byte file, the
                    // value is 1036.
                    var riffChunkSize = BitConverter.GetBytes((int)(_fs.Position - 8));
                    // A fmt chunk of 16 bytes with format 1 marks plain PCM in the WAV layout.
                    var fmtChunkSize = BitConverter.GetBytes(16);
                    var format = BitConverter.GetBytes((short)1);
                    var numChannels = BitConverter.GetBytes((short)Channels);
                    var sampleRate = BitConverter.GetBytes(SampleRate);
                    var bitsPerSample = BitConverter.GetBytes((short)(BytesPerSample * 8));
                    // Example: 2 bytes per sample, 2 channels and 44100 Hz give a byte rate of
                    // 176400, a block align of 4 and 16 bits per sample.
                    var byteRate = BitConverter.GetBytes(BytesPerSample * Channels * SampleRate);
                    var blockAlign = BitConverter.GetBytes((short)(BytesPerSample * Channels));
                    var dataChunkSize = BitConverter.GetBytes(DataBytesLen);

                    // The write order follows the WAV field layout, and the field sizes
                    // 4+4+4+4+4+2+2+4+4+2+2+4+4 add up to the 44 reserved bytes; BitConverter uses
                    // the machine byte order, and WAV expects little-endian.
                    _fs?.Seek(0, SeekOrigin.Begin);
                    _fs?.Write(RIFF, 0, RIFF.Length);
                    _fs?.Write(riffChunkSize, 0, riffChunkSize.Length);
                    _fs?.Write(WAVE, 0, WAVE.Length);
                    _fs?.Write(FMT, 0, FMT.Length);
                    _fs?.Write(fmtChunkSize, 0, fmtChunkSize.Length);
                    _fs?.Write(format, 0, format.Length);
                    _fs?.Write(numChannels, 0, numChannels.Length);
                    _fs?.Write(sampleRate, 0, sampleRate.Length);
                    _fs?.Write(byteRate, 0, byteRate.Length);
                    _fs?.Write(blockAlign, 0, blockAlign.Length);
                    _fs?.Write(bitsPerSample, 0, bitsPerSample.Length);
                    _fs?.Write(DATA, 0, DATA.Length);
                    _fs?.Write(dataChunkSize, 0, dataChunkSize.Length);

                    _fs?.Flush();

                    // Closes the stream after the header is written; Stop then calls Close on the
                    // same stream again and clears _fs.
                    _fs?.Close();
                }
            }
        }

        /// <summary>
        /// Any existing file at the path is replaced; File.OpenWrite either returns a stream or
        /// throws, so the method returns true whenever it returns at all.
        /// </summary>
        public bool SetPath(string path)
        {
            _path = path;
            File.Delete(path);
            _fs = File.OpenWrite(path);
            // Writes 44 zero bytes so that sample data starts at offset 44, leaving room for
            // WriteWavHeader.
            for (int i = 0; i < WAV_HEADER_SIZE; i++)
            {
                _fs?.Write(new byte[1], 0, 1);
            }
            _fs?.Flush();
            return (_fs != null);
        }

        #endregion

        /// <summary>
        /// Appends the first len bytes unchanged, and returns false before SetPath or after Stop,
        /// when no stream is open.
        /// </summary>
        public override bool Process(byte[] data, int len)
        {
            lock (_lock)
            {
                if (_fs == null)
                {
                    return false;
                }

                _fs?.Write(data, 0, len);
                return true;
            }

        }

        public override bool Process(short[] data, int len)
        {
            lock (_lock)
            {

                if (_fs == null)
                {
                    return false;
                }

                // Each short becomes two bytes with the low byte first; for example, 0x1234 is
                // written as 0x34, 0x12, and -1 as 0xFF, 0xFF.
                byte[] bytes = new Byte[len * 2];
                Array.Clear(bytes, 0, bytes.Length);
                for (int i = 0; i < len; i++)
                {
                    bytes[i * 2] = (byte)(data[i] & 0xff);
                    bytes[i * 2 + 1] = (byte)((data[i] & 0xff00) >> 8);
                }
                _fs?.Write(bytes, 0, bytes.Length);
            }

            return true;
        }

        /// <summary>
        /// Clearing _fs under the lock makes any later Process call return false instead of writing
        /// past the finished header.
        /// </summary>
        public override void Stop()
        {
            lock (_lock)
            {
                base.Stop();

                _fs?.Flush();
                WriteWavHeader();
                _fs?.Close();
                _fs = null;
            }
        }

        #endregion

        /// <summary>
        /// Below API 23, permissions are granted at install time; on newer versions, both storage
        /// permissions must return 0, which means granted.
        /// </summary>
        public override bool CheckHasPermission()
        {
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return true;
            }

            var writePermission  = ContextCompat.CheckSelfPermission(BaseHockeyFormsActivity.ActivityContext,
                "android.permission.WRITE_EXTERNAL_STORAGE");
            var readPermission  = ContextCompat.CheckSelfPermission(BaseHockeyFormsActivity.ActivityContext,
                "android.permission.READ_EXTERNAL_STORAGE");
                if ( writePermission == 0 && readPermission == 0 )
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Each callback stores the answer and releases the semaphore before running the caller's
        /// action; the blocking Wait runs on a pool thread, so the awaiting caller is not blocked.
        /// </summary>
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
            permissionObject.Permission = new string[]{"android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE"};
            permissionObject.Rationale = CoreStrings.FileAccessPermissionRationale1;
            permissionObject.OnSuccess = CoreStrings.FileAccessPermissionSuccess1;
            permissionObject.OnFailure = CoreStrings.FileAccessPermissionFailure1;
            permissionObject.RequestId = FILE_ID;
            BaseHockeyFormsActivity.RequestPermission(permissionObject);

            await Task.Factory.StartNew(() =>
            {
                _permissionAnsweredSem.Wait();
            });
            return ret;
        }
    }
}
