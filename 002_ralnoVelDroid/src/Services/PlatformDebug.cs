/*
 * Accepts log, error and toast messages for IPlatformDebug and discards them, since every method
 * body is empty.
 */
using ralnoVel.Core.Interfaces;


[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.PlatformDebug))]
namespace ralnoVel.Droid.Services
{
	public class PlatformDebug : IPlatformDebug
	{
		public void Log(string msg)
		{
		}

		public void Error(string msg)
		{
		}

		public void Toast(string msg)
		{
		}
	}
}
