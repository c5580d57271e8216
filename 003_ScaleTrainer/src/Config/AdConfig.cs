/*
 * Holds the ad identifiers as mutable static strings, in two matching sets for Android and iOS: an
 * AdMob app id, a banner for each of the Home, Learn, TestMe and History screens, and a
 * TestCompleteInter entry.
 */
namespace ScaleTrainer.Config
{
    public static class AdConfig
    {
        /// <summary>
        /// These are static fields rather than constants, so any code can reassign them, and a
        /// reader sees whatever value was set last.
        /// </summary>
        public static string AdMobAppIdDroid = "<ADMOB_APP_ID_ANDROID>";
        public static string AdMobAppIdIOS = "";

        public static string HomeBannerIdDroid = "<HOME_BANNER_AD_UNIT_ID_ANDROID>";
        public static string LearnBannerIdDroid = "<LEARN_BANNER_AD_UNIT_ID_ANDROID>";
        public static string TestMeBannerIdDroid = "<TEST_ME_BANNER_AD_UNIT_ID_ANDROID>";
        public static string HistoryBannerIdDroid = "<HOME_BANNER_AD_UNIT_ID_ANDROID>";
        public static string TestCompleteInterDroid = "<TEST_COMPLETE_INTERSTITIAL_AD_UNIT_ID_ANDROID>";

        /// <summary>
        /// iOS counterparts of the Android fields above, in the same order.
        /// </summary>
        public static string HomeBannerIdIOS = "";
        public static string LearnBannerIdIOS = "";
        public static string TestMeBannerIdIOS = "";
        public static string HistoryBannerIdIOS = "";
        public static string TestCompleteInterIOS = "";
    }
}
