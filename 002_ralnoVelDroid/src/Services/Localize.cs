using System.Globalization;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Resources;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.Localize))]
namespace ralnoVel.Droid.Services
{
	public class Localize : ILocalize
	{
		public void SetLocale(CultureInfo ci)
		{
			System.Threading.Thread.CurrentThread.CurrentCulture = ci;
			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
		}

		public CultureInfo GetCurrentCultureInfo()
		{
			// The language is fixed to English, so the fallback branches are reached only if
			// English culture creation fails.
			string androidLanguage = "en";
			CultureInfo ci = null;
			try
			{
				ci = new CultureInfo(androidLanguage);
			}
			catch (CultureNotFoundException)
			{
				try
				{
					var platCulture = new PlatformCulture(androidLanguage);
					ci = new CultureInfo(ToDotnetFallbackLanguage(platCulture));
				}
				catch (CultureNotFoundException)
				{
					// give up, so use default
					ci = new CultureInfo("en");
				}
			}
			return ci;
		}

		/// <summary>
		/// Maps Android locale codes that .NET does not accept onto the closest culture that it
		/// does.
		/// </summary>
		private string AndroidToDotnetLanguage(string androidLanguage)
		{
			var netLanguage = androidLanguage;
			//certain languages need to be converted to CultureInfo equivalent
			switch (androidLanguage)
			{
				case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
				case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
				case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
					netLanguage = "ms"; // closest supported
					break;
				case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
					netLanguage = "id-ID"; // correct code for .NET
					break;
				case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
					netLanguage = "de-CH"; // closest supported
					break;
			}
			return netLanguage;
		}

		/// <summary>
		/// Used after a full culture fails; falls back to the language part alone.
		/// </summary>
		private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
		{
			var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
			switch (platCulture.LanguageCode)
			{
				case "gsw":
					netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
					break;
			}
			return netLanguage;
		}
	}
}
