/*
 * Plays back an audio file by passing its bytes to consumers through ProcessAll. OpenFile opens
 * the file and, for a .wav path, marks a 44-byte header to skip. Start launches a background loop
 * that discards that header, reads 4096-byte chunks until the end of the file, and then calls
 * Stop, which closes and drops the stream. No permission is needed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Audio.Source;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Audio.Source.AudioFileSource))]
namespace ralnoVel.Droid.Audio.Source
{
    public class AudioFileSource : AudioSourceBase, IAudioFileSource
    {
        private FileStream _fs;
        private int _initialOffset;
        #region IAudioSource implementation

        public AudioFileSource()
        {
        }

        public bool OpenFile(string path)
        {
            _fs = File.OpenRead(path);
            // The extension check ignores case; the 44 bytes match the header that AudioFileSink
            // reserves.
            if (path.ToLower().EndsWith(".wav"))
            {
                _initialOffset = 44;
            }
            if (_fs != null)
            {
                return true;
            }
            return false;
        }


        public override bool CheckHasPermission()
        {
            return true;
        }


        public override Task<bool> RequestPermission(Action onSuccessAction, Action onFailAction)
        {
            return Task.FromResult(true);
        }

        public override async Task Start()
        {
            await base.Start();
            // The task is not awaited, so Start returns while reading continues in the background.
            Task.Run(async () =>
            {
                var data = new byte[4096];
                var len = 0;
                if (_initialOffset > 0)
                {
                    await _fs.ReadAsync(data, 0, _initialOffset);
                    _initialOffset = 0;
                }
                do
                {
                    len = await _fs.ReadAsync(data, 0, data.Length);
                    // Because this is a do-while loop, the final call receives a length of 0 at
                    // the end of the file before the loop exits.
                    ProcessAll(data, len);
                } while (len > 0);

                Stop();
            });
        }

        public override void Stop()
        {
            base.Stop();
            _fs?.Close();
            _fs?.Dispose();
            _fs = null;
        }

        #endregion
    }
}
