/*
 * Checks an in-app purchase signature for the billing plugin against a public key that is
 * assembled from three parts held by the app configuration. The check runs synchronously, and its
 * result comes back as an already completed task.
 */
using System.Threading.Tasks;
using ralnoVel.Droid.Interfaces;
using Plugin.InAppBilling.Abstractions;
using static Plugin.InAppBilling.InAppBillingImplementation;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.InAppVerify))]
namespace ralnoVel.Droid.Services
{
	public class InAppVerify : IInAppBillingVerifyPurchase
	{
		public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
		{
			IAppConfig appConfig = DependencyService.Get<IAppConfig>();
			// Each part goes through TransformString with its own index, and the results are
			// joined in the order 1, 2, 3 to form the base64 key; swapping parts or indexes gives
			// a key that does not match.
			string base64PublicKey1 = InAppBillingSecurity.TransformString(appConfig.Key1, 1);
			string base64PublicKey2 = InAppBillingSecurity.TransformString(appConfig.Key2, 2);
			string base64PublicKey3 = InAppBillingSecurity.TransformString(appConfig.Key3, 3);

			var res = InAppBillingSecurity.VerifyPurchase(base64PublicKey1 + base64PublicKey2 + base64PublicKey3, signedData, signature);
			return Task.FromResult(res);
		}
	}
}
