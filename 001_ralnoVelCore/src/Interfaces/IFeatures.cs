namespace ralnoVel.Core.Interfaces
{
    public interface IFeatures
    {
        bool InAppPurchases { get; set; }

        /*
         * The theory here is to have bundles - the unlock all SKU is
         * just a bundle of the other SKUs   
         */
        string InAppAdsSku { get; set; }

        string InAppFingerboardSku { get; set; }
        string InAppSyllabusSizeSku { get; set; }
        string InAppUnlockAllSku { get; set; }

        /// <summary>
        /// List of all SKUs, including the bundle.
        /// </summary>
        string[] InAppSkus();
    }
}
