/*
 * Stored app state: a purchase flag for each product id, whether the intro has been shown, and the
 * chosen ad style.
 */
using ralnoVel.Core.Model;

namespace ralnoVel.Core.Interfaces
{
    public interface IDatabaseServiceBase
    {
        bool GetPurchasedState(string productId);
        void SetPurchaseState(string productId, bool purchased);
        void SetIntroShown();
        bool HasIntroShown();
        AdStyle GetAdStyle();
        void SetAdStyle(AdStyle priv);
    }
}
