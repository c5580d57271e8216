/*
 * Supplies the in-app purchase switch and product identifiers. The assembly attribute registers
 * the class with the Xamarin.Forms DependencyService, so callers get it through
 * DependencyService.Get.
 */
using ralnoVel.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ScaleTrainer.Services.Features))]
namespace ScaleTrainer.Services
{
	public class Features : IFeatures
	{
		public bool InAppPurchases { get; set; } = true;

		public string InAppAdsSku { get; set; } = "com.example.scaletrainer.remove_all_ads";
		public string InAppFingerboardSku { get; set; } = "com.example.scaletrainer.show_tabs";
		public string InAppSyllabusSizeSku { get; set; } = "com.example.scaletrainer.morescales";
		public string InAppUnlockAllSku { get; set; } = "com.example.scaletrainer.unlockall";

		/// <summary>
		/// Builds a new array from the current property values on each call, so a SKU changed after
		/// construction shows up in the next result.
		/// </summary>
		public string[] InAppSkus()
		{
			var skus = new string[] { InAppAdsSku, InAppFingerboardSku, InAppUnlockAllSku };
			return skus;
		}

	}
}
