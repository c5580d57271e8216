/*
 * String names for analytics events: one page name plus the event and parameter keys for purchase
 * success and failure.
 */
namespace ralnoVel.Core.Constants;

public class BaseFirebaseConstants
{
    // Page Names
    public static string AboutPage = "About Page";

    // Purchase
    public static string EventPurchaseSucceeded = "PurchaseSucceeded";
    public static string EventPurchaseFailed = "PurchaseFailed";
    public static string EventPurchaseId = "PurchaseId";
    public static string EventPurchaseFailedErr = "PurchaseErr";
    public static string EventPurchaseFailedExtra = "PurchaseExtra";
    public static string EventPurchaseFailedReasonExtra = "PurchaseReason";
}
