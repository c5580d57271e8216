/*
 * Lists the scale types offered for a new scale, as ScaleItem entries that pair each type with its
 * display name. The minor melodic, harmonic and natural forms are left out when their settings are
 * off. The list is rebuilt on construction and each time the page appears, so changed settings
 * take effect.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Config;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Services;
using Xamarin.Forms;

namespace ScaleTrainer.ViewModel
{
    /// <summary>
    /// One row of the list: the scale type and the text shown for it.
    /// </summary>
    public class ScaleItem
    {
        public ScaleType Type { get; set; }

        public string Name { get; set; }
    }

    public class ScaleTypeViewModel : BaseViewModel
    {
        public override string PageName()
        {
            return FirebaseConstants.ScaleTypePage;
        }

        private ObservableCollectionFast<ScaleItem> _scaleList;
        public ObservableCollectionFast<ScaleItem> ScaleList
        {
            get => _scaleList;
            set
            {
                _scaleList = value;
                RaisePropertyChanged("ScaleList");
            }
        }

        /// <summary>
        /// DB Service
        /// </summary>
        private IDatabaseService DB => DatabaseService.Instance();
        
        public string BannerUnitId => ShowAds ? Device.OnPlatform(AdConfig.HomeBannerIdIOS, AdConfig.HomeBannerIdDroid, null) : "";

        public ScaleTypeViewModel(bool designMode) : base(designMode)
        {
            // Construction reads the settings through the database even in design mode.
            ScaleList = new ObservableCollectionFast<ScaleItem>();
            RefreshList();
        }

        private void RefreshList()
        {
            // Cleared first so repeated refreshes do not duplicate rows; the types keep their enum
            // declaration order.
            ScaleList.Clear();
            var scaleTypes = System.Enum.GetValues(typeof(ScaleType));
            var settings = DB.GetSettings();
            foreach (ScaleType scaleType in scaleTypes)
            {
                if (scaleType == ScaleType.MinorMelodicScale && !settings.UseMinorMelodic)
                    continue;

                if (scaleType == ScaleType.MinorHarmonicScale && !settings.UseMinorHarmonic)
                    continue;

                if (scaleType == ScaleType.MinorNaturalScale && !settings.UseMinorNatural)
                    continue;

                ScaleList.Add(
                    new ScaleItem()
                    {
                        Type = scaleType,
                        Name = scaleType.DisplayableString()
                    }
                    );

            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            RefreshList();
        }
    }
}
