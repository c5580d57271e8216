/*
 * Groups string names: a side menu page, a button category, and a purchase category with names for
 * starting a purchase from an ad, the tabs or the syllabus, for buying all, and for checking
 * purchases.
 */
namespace ScaleTrainer.Config
{
    public class StConstants
    {
        public static string SideMenuPage = "SideMenu";

        public static string ButtonCategory = "Button";

        public static string PurchaseCategory = "Purchase";
        public static string StartPurchaseAd = "StartPurchaseAd";
        public static string StartPurchaseTabs = "StartPurchaseTabs";
        public static string StartPurchaseSyllabus = "StartPurchaseSyllabus";

        public static string StartPurchaseAll = "StartPurchaseAll";
        public static string CheckForPurchases = "CheckForPurchases";
    }
}
