// Stand-in for Mono.Android's Android.Media.MediaPlayer: there is no loudspeaker, so playing a file
// means checking it (a WAV or a Standard MIDI file), printing what is played and for how long, and
// raising Completion once that time has passed; a file that cannot be read raises Error instead.
using System;
using System.IO;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string path;
        double seconds;
        string problem;
        CancellationTokenSource playing;

        public MediaPlayer()
        {
        }

        public event EventHandler Completion;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler Prepared;

        public void SetAudioStreamType(Stream streamtype)
        {
        }

        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            path = uri.Path;
        }

        /// <summary>
        /// Reads the file's header to learn its length; what keeps it from being read is kept and
        /// reported through Error when playing starts.
        /// </summary>
        public void Prepare()
        {
            problem = null;
            try
            {
                seconds = MediaFile.Seconds(path);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                problem = e.Message;
            }
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The events come later, as Android's do, on the starting thread's looper, else on the
        /// main looper.
        /// </summary>
        public void Start()
        {
            playing?.Cancel();
            playing = new CancellationTokenSource();
            var token = playing.Token;
            var looper = Looper.MyLooper() ?? Looper.MainLooper;
            long delay;
            Action raise;
            if (problem != null)
            {
                Console.WriteLine($"[media] cannot play {path}: {problem}");
                delay = 0;
                raise = () => Error?.Invoke(this, new ErrorEventArgs());
            }
            else
            {
                Console.WriteLine($"[media] playing {path} ({seconds:0.0} s)");
                delay = (long)(seconds * 1000);
                raise = () => Completion?.Invoke(this, EventArgs.Empty);
            }
            new Handler(looper).PostDelayed(() => { if (!token.IsCancellationRequested) raise(); }, delay);
        }

        public void Stop()
        {
            playing?.Cancel();
        }

        public void Release()
        {
            playing?.Cancel();
        }

        public class ErrorEventArgs : EventArgs
        {
        }
    }
}
