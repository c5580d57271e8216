using System;

namespace ralnoVel.Core.Resources
{
	/// <summary>
	/// A platform locale such as "en-GB" or "en_GB", split into its language part ("en").
	/// </summary>
	public class PlatformCulture
	{
		public PlatformCulture(string platformCultureString)
		{
			if (String.IsNullOrEmpty(platformCultureString))
				throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));

			LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
		}

		public string LanguageCode { get; private set; }
	}
}
