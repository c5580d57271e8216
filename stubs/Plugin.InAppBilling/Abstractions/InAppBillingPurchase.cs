// Stand-in for Plugin.InAppBilling's purchase types: a purchase the store reports, and its kinds and
// states as the app reads them.
namespace Plugin.InAppBilling.Abstractions
{
    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public PurchaseState State { get; set; }
    }

    public enum ItemType
    {
        InAppPurchase
    }

    public enum PurchaseState
    {
        Purchased
    }
}
