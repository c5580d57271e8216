/*
 * Shows the message as an Android toast on the application context, long or short depending on the
 * method called.
 */
using ralnoVel.Core.Interfaces;
using Android.App;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.ToastService))]
namespace ralnoVel.Droid.Services
{
	public class ToastService : IToastService
    {
		public void LongAlert(string message)
		{
			Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
		}

		public void ShortAlert(string message)
		{
			Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
		}
	}

}
