/*
 * Builds the side-menu entries and keeps the ad-removal entry in step with purchase state. The
 * constructor creates the about, settings and training-plan entries, each of which only sends a
 * MessagingCenter message when selected. On platforms that offer in-app purchases, it also builds
 * the purchase entries and subscribes to purchase-state messages. Those entries are appended last,
 * and only while the database reports the ad-removal SKU as not purchased. Later
 * PurchaseStateChanged messages remove or restore the remove-ads entry.
 */
using System.Collections.ObjectModel;
using ScaleTrainer.Interfaces;
using GalaSoft.MvvmLight;
using ScaleTrainer.Resources;
using Xamarin.Forms;
using ScaleTrainer.Services;
using ScaleTrainer.Config;
using Plugin.InAppBilling;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services;
using System;
using ralnoVel.Core.Messages;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;


namespace ScaleTrainer.ViewModel
{
    public class SideMenuViewModel : ViewModelBase
    {
        bool _purchased;

        /// <summary>
        /// Side menu content - each element will be a MasterPageItem
        /// </summary>
        public ObservableCollection<MasterPageItem> SideItems { get; private set; } = new ObservableCollection<MasterPageItem>();
        /// <summary>
        /// Kept in fields so the purchase-state handler can later remove or re-add the same
        /// instances. _checkPurchase stays null except on iOS.
        /// </summary>
        MasterPageItem _about;
        MasterPageItem _test;
        MasterPageItem _removeAds;
        MasterPageItem _checkPurchase;

        void Analytics (string pageName, string category, string action)
        {
            var analytics = DependencyService.Get<IAnalytics>();
            // The null-conditional call means that, with no registered analytics implementation,
            // the event is dropped without error.
            analytics?.LogEvent(pageName, category, action, -1);
        }


        public SideMenuViewModel(bool designTime)
        {
            if (!designTime)
            {
                // A failure to obtain the database is logged through IPlatformDebug rather than
                // rethrown, which leaves db null.
                IDatabaseService db = null;
                try
                {
                    db = DatabaseService.Instance();
                }
                catch (Exception error)
                {
                    DependencyService.Get<IPlatformDebug>().Error("ERROR: " + error);
                }
                // Stays null when no IFeatures implementation is registered.
                string inappAdSku = null;
                IFeatures feat = DependencyService.Get<IFeatures>();
                if (feat != null)
                {
                    inappAdSku = DependencyService.Get<IFeatures>().InAppAdsSku;
                }

                _about = new MasterPageItem()
                {
                    Title = CoreStrings.BtnAbout,
                    IconSource = "info",
                    OnSelectionAction = () => MessagingCenter.Send(Application.Current, "ShowAboutPage")
                };
                // iOS always offers purchases, and Android offers them only when the billing
                // plugin reports support. Any other platform leaves includeAds false.
                bool includeAds = false;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        includeAds = true;
                        break;
                    case Device.Android:
                        includeAds = CrossInAppBilling.IsSupported;
                        break;
                }
                if (includeAds)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            _checkPurchase = new MasterPageItem()
                            {
                                Title = CoreStrings.BtnCheckForPurchases,
                                IconSource = "sync",
                                OnSelectionAction = async () =>
                                {
                                    Analytics(StConstants.SideMenuPage, StConstants.ButtonCategory, StConstants.CheckForPurchases);
                                    var feature = DependencyService.Get<IFeatures>();
                                    // The three SKUs are checked one after another, each awaited
                                    // before the next check starts.
                                    bool r1 = await UIEventHubBase.CheckPurchaseState(feature.InAppAdsSku);
                                    bool r2 = await UIEventHubBase.CheckPurchaseState(feature.InAppUnlockAllSku);

                                    bool r3 = await UIEventHubBase.CheckPurchaseState(feature.InAppFingerboardSku);


                                    // A single success popup is shown if any of the three reports
                                    // a purchase. Nothing is shown when none does.
                                    if (r1 || r2 || r3)
                                    {
                                        MessagingCenter.Send(Application.Current, "ShowPopup", CoreStrings.PurchaseSucceeded);
                                    }
                                }
                            };
                            break;
                    }
                    // Selecting this entry logs the tap and leaves the purchase flow to whichever
                    // subscriber handles PurchaseNewAdRemoval.
                    _removeAds = new MasterPageItem()
                    {
                        Title = CoreStrings.BtnRemoveAds,
                        IconSource = "shop",
                        SubTitle = CoreStrings.BtnRemoveAdsSub,
                        OnSelectionAction = () => { Analytics(StConstants.SideMenuPage, StConstants.ButtonCategory, StConstants.StartPurchaseAd);
                            MessagingCenter.Send(Application.Current, "PurchaseNewAdRemoval"); }
                    };

                    // Only messages about the ad-removal SKU change the menu. Messages for other
                    // SKUs are ignored in both branches.
                    MessagingCenter.Subscribe<Application, DatabaseServiceBase.PurchaseStateEvent>(this,"PurchaseStateChanged",
                        (a, p) =>
                        {
                            if (p.Purchased)
                            {
                                if (p.Sku.Equals(feat.InAppAdsSku))
                                {
                                    SideItems.Remove(_removeAds);
                                }
                            }
                            else
                            {
                                if (p.Sku.Equals(feat.InAppAdsSku))
                                {
                                    // A not-purchased message restores the entry only if the
                                    // database also records the SKU as unpurchased.
                                    if (db.GetPurchasedState(feat.InAppAdsSku) == false)
                                    {
                                        // The Contains check prevents a second copy when the
                                        // message arrives while the entry is already shown.
                                        if (!SideItems.Contains(_removeAds)) SideItems.Add(_removeAds);
                                    }
                                }
                            }
                        });

                }


                // Fixed order: about, settings, training plan, then the purchase entries last.
                SideItems.Add(_about);
                var settingsItem = new MasterPageItem()
                {
                    IconSource = "settings",
                    Title = CoreStrings.BtnSettings ,
                    OnSelectionAction = () => MessagingCenter.Instance.Send(Application.Current, "ShowSettingsPage"),
                };
                SideItems.Add(settingsItem);
                SideItems.Add(new MasterPageItem()
                {
                    IconSource = "history",
                    Title = Strings.TrainingPlanTitle,
                    OnSelectionAction = () => MessagingCenter.Send(Application.Current, "ShowTrainingPlan"),
                });
                // Mirrors the handler's rule: purchase entries appear only when purchases are
                // offered and the ad-removal SKU is not recorded as bought.
                if (includeAds && !db.GetPurchasedState(inappAdSku))
                {
                    // Null on Android, so only the remove-ads entry is added there.
                    if (_checkPurchase != null) SideItems.Add(_checkPurchase);
                    SideItems.Add(_removeAds);
                }
            }
        }
    }
}
