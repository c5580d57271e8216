/*
 * Ad consent handling: an EU check, whether a popup is needed, whether ads may show, and consent,
 * decline and purchase outcomes.
 */
namespace ralnoVel.Core.Interfaces
{
    public interface IGdprService
    {
        bool IsOutsideEu();
        bool NeedsToShowPopup();
        bool CanShowAds();
        void OnConsent();
        void OnDecline();
        void OnPurchase();
    }
}
