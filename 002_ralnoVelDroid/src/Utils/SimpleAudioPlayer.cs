/*
 * Plays one local audio file at a time through an Android MediaPlayer. Start is ignored while a
 * player exists; otherwise it prepares the file synchronously, starts playback and hooks the
 * completion, error and prepared events. Completion, an error or Stop each release the player,
 * clear the stored callbacks and set the field to null, which allows the next Start.
 */
using System;
using Android.App;
using Android.Media;
using ralnoVel.Core.Audio.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Utils.SimpleAudioPlayer))]
namespace ralnoVel.Droid.Utils
{
	public class SimpleAudioPlayer : IDisposable , ISimpleAudioPlayer
	{
		private MediaPlayer mediaPlayer;
		Action _onComplete;
		Action _onError;
		Action _onPrepared;

		public SimpleAudioPlayer()
		{
		}

		public void Start(string localPath, Action onComplete = null, Action onError = null, Action onPrepared = null)
		{
			if (mediaPlayer != null)
			{
				// A second Start during playback is dropped, so its callbacks are never stored and
				// never run.
				return;
			}
			mediaPlayer = new MediaPlayer();
			mediaPlayer.SetAudioStreamType(Stream.Music);

			_onComplete = onComplete;
			_onError = onError;
			_onPrepared = onPrepared;

			var uri = Android.Net.Uri.Parse(localPath);
			try
			{
				mediaPlayer.SetDataSource(Application.Context, uri);
				// Prepare blocks until the file is ready, and a file that cannot be read throws
				// here.
				mediaPlayer.Prepare();
			}
			catch (Exception)
			{
				// A file that cannot be read releases the player, so a later Start is not ignored.
				mediaPlayer.Release();
				mediaPlayer = null;
				onError?.Invoke();
				return;
			}
			mediaPlayer.Start();

			mediaPlayer.Completion += MediaPlayer_Completion;
			mediaPlayer.Error += MediaPlayerOnError;
			mediaPlayer.Prepared += MediaPlayerOnPrepared;
		}

		public void Stop()
		{
			if (mediaPlayer != null)
			{
				mediaPlayer.Stop();
				// Stop reuses the completion path, so onComplete also runs after a manual stop.
				MediaPlayer_Completion(this, null);
			}
		}

		void MediaPlayerOnPrepared(object sender, EventArgs eventArgs)
		{
			_onPrepared?.Invoke();
		}

		void MediaPlayerOnError(object sender, MediaPlayer.ErrorEventArgs errorEventArgs)
		{
			// The error callback runs before the player is released and the callbacks are cleared.
			_onError?.Invoke();
			mediaPlayer?.Stop();
			mediaPlayer?.Release();

			mediaPlayer = null;
			_onComplete = null;
			_onError = null;
			_onPrepared = null;
		}

		void MediaPlayer_Completion(object sender, EventArgs e)
		{
			_onComplete?.Invoke();
			mediaPlayer.Stop();
			mediaPlayer?.Release();

			mediaPlayer = null;
			_onComplete = null;
			_onError = null;
			_onPrepared = null;
		}

		public void Dispose()
		{
			mediaPlayer?.Dispose();
		}
	}
}
