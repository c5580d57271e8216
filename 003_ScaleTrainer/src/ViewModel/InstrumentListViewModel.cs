/*
 * Shows every instrument from the database service sorted by name, and stores the one assigned to
 * Instrument as the current user's instrument. The constructor and every OnAppearing reload the
 * list. Assigning Instrument writes the id to the user record, reloads the list and pops the page.
 * The banner id picks the platform ad unit, and SetScale forwards a scale over MessagingCenter.
 */
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;

using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Services;
using ScaleTrainer.Config;
using ralnoVel.Core.ViewModels;
using ralnoVel.Core.Model;
using ScaleTrainer.Resources;

namespace ScaleTrainer.ViewModel
{
    /// <summary>
    /// Instrument list view model.
    /// </summary>
    /// <seealso cref="ralnoVel.Core.ViewModels.BaseViewModel" />
    public class InstrumentListViewModel : BaseViewModel
    {
        /// <summary>
        /// The collection instance is created once in the constructor; RefreshContents clears and
        /// refills it in place rather than replacing it.
        /// </summary>
        private ObservableCollectionFast<Instrument> _instrumentList;
        private bool _isEdit;
        private Instrument _instrument;

        public override string PageName() => FirebaseConstants.InstrumentPage;

        /// <summary>
        /// Gets the banner unit identifier.
        /// </summary>
        /// <value>The banner unit identifier.</value>
        public string BannerUnitId
        {
            get
            {
                if (ShowAds == false)
                {
                    return "";
                }
                return Device.OnPlatform<string>(AdConfig.HomeBannerIdIOS, AdConfig.HomeBannerIdDroid, null);
            }
        }
        /// <summary>
        /// Gets or sets the instrument list.
        /// </summary>
        /// <value>The instrument list.</value>
        public ObservableCollectionFast<Instrument> InstrumentList
        {
            get { return _instrumentList; }
            set { _instrumentList = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is edit.
        /// </summary>
        /// <value><c>true</c> if this instance is edit; otherwise, <c>false</c>.</value>
        public bool IsEdit
        {
            get { return _isEdit; }
            set { _isEdit = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Gets or sets the instrument.
        /// </summary>
        /// <value>The instrument.</value>
        public Instrument Instrument
        {
            get { return _instrument; }
            set
            {
                _instrument = value;

                // With null no user record is written, and without a current user the choice is
                // not saved either. In both cases the page still refreshes and pops.
                if (value != null)
                {
                    var currentuser = DB.GetCurrentUser();
                    if (currentuser != null)
                    {
                        currentuser.Instrument = value.Id;
                        DB.UpdateUser(currentuser);
                    }
                }

                RefreshContents();

                RaisePropertyChanged();
                // Every assignment ends by leaving the page, null included.
                PopAsync();
            }
        }

        IDatabaseService DB => DatabaseService.Instance();

        public InstrumentListViewModel(bool designMode) : base(designMode)
        {
            InstrumentList = new ObservableCollectionFast<Instrument>();
            if (!designMode)
            {
                RefreshContents();
            }
        }

        public void SetScale(SyllabusScale ss)
        {
            // Passes the scale as the message argument under LearnScale.
            MessagingCenter.Send(this, "LearnScale", ss);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            Title = Resources.Strings.InstrumentListTitle;

            RefreshContents();
        }

        private void RefreshContents()
        {
            var instruments = DB.GetAllInstruments();
            // When the database gives null the old entries stay shown; otherwise they are all
            // replaced.
            if (instruments != null)
            {
                InstrumentList.Clear();
                // For example, Violin, Cello, Piano are shown as Cello, Piano, Violin.
                instruments = instruments.OrderBy(t => t.Name).ToList();
                InstrumentList.AddRange(instruments);
            }

            // Raised in both cases so bindings re-read the list.
            RaisePropertyChanged(nameof(InstrumentList));
        }
    }
}
