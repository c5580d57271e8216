using System.Linq;

using Xamarin.Forms;

using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Messages;
using ralnoVel.Core.Model;

[assembly: Dependency(typeof(ralnoVel.Core.Services.GdprService))]

namespace ralnoVel.Core.Services
{
    /// <summary>
    /// Ad consent: inside the EEA (and the UK) ads wait for the user's choice in the privacy popup,
    /// which is stored through IDatabaseServiceBase; outside it ads show without asking.
    /// </summary>
    public class GdprService : IGdprService
    {
        static readonly string[] GdprCountries =
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT",
            "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE",
            "IS", "LI", "NO", "GB"
        };

        IIoCGateway Gateway => DependencyService.Get<IIoCGateway>();

        /// <summary>
        /// Decided by the device's country; an unknown country counts as inside, so consent is
        /// asked for.
        /// </summary>
        public bool IsOutsideEu()
        {
            var country = Gateway.Resolve<IPlatformService>().GetCountryIso2Code();
            return !string.IsNullOrEmpty(country) && !GdprCountries.Contains(country.ToUpperInvariant());
        }

        public bool NeedsToShowPopup()
        {
            return !IsOutsideEu() && Gateway.Resolve<IDatabaseServiceBase>().GetAdStyle() == AdStyle.Unknown;
        }

        /// <summary>
        /// Any stored choice allows ads (declining gives non-personalised ones); with no choice,
        /// only outside the EEA.
        /// </summary>
        public bool CanShowAds()
        {
            return IsOutsideEu() || Gateway.Resolve<IDatabaseServiceBase>().GetAdStyle() != AdStyle.Unknown;
        }

        public void OnConsent()
        {
            Gateway.Resolve<IDatabaseServiceBase>().SetAdStyle(AdStyle.Personalised);
        }

        public void OnDecline()
        {
            Gateway.Resolve<IDatabaseServiceBase>().SetAdStyle(AdStyle.NonPersonalised);
        }

        /// <summary>
        /// Records the choice, which closes the popup, and starts the ad-removal purchase.
        /// </summary>
        public void OnPurchase()
        {
            Gateway.Resolve<IDatabaseServiceBase>().SetAdStyle(AdStyle.Premium);
            MessagingCenter.Send(Application.Current, UIEvents.StartAdRemoval);
        }
    }
}
