// Stand-in for Plugin.InAppBilling's CrossInAppBilling: billing is a store service and is not
// rebuilt; Current is the stand-in store, which answers unpaid. Only a test's own call may set
// another IInAppBilling.
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static IInAppBilling Current { get; set; } = new InAppBillingImplementation();
    }
}
