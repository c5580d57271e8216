/*
 * Checks that a shown view model keeps getting consent changes after another screen disappears,
 * and that a view model shown and left twice can be garbage collected. The region is set to de-DE
 * and the ad style is saved, and both are restored in finally so other tests are unaffected.
 */
using System;
using System.Runtime.CompilerServices;
using ralnoVel.Core.Model;
using ScaleTrainer.Services;
using ScaleTrainer.Tests.Jobs;
using ScaleTrainer.ViewModel;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// What a screen's view model hears while it is shown, and that it is let go once it is not.
    /// Needs the started program's services (the database, consent, Forms).
    /// </summary>
    [Collection("App")]
    public class ViewModelLifecycleTests
    {
        readonly StartedApp _app;

        public ViewModelLifecycleTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void AScreenLeavingAfterTheNextAppearedLeavesItTheConsentChanges_AndIsLetGo()
        {
            var db = DatabaseService.Instance();
            var before = db.GetAdStyle();
            _app.Region("de-DE");
            try
            {
                var shown = new HistoryViewModel(false);
                _app.Run(() =>
                {
                    var leaving = new SettingsViewModel(false);
                    // The order matters: the leaving screen appears, the shown one appears, and
                    // only then does the leaving one disappear before the change.
                    leaving.OnAppearing();
                    shown.OnAppearing();
                    leaving.OnDisappearing();
                    db.SetAdStyle(AdStyle.Unknown);
                });
                // AdStyle.Unknown must raise the consent popup on the still-shown screen;
                // Personalised must clear it.
                Assert.True(shown.ShowGdprPopup);
                _app.Run(() => db.SetAdStyle(AdStyle.Personalised));
                Assert.False(shown.ShowGdprPopup);
                _app.Run(() => shown.OnDisappearing());

                var gone = _app.Run(ShownAndLeft);
                // Collect, run finalizers, then collect again, so objects released only by
                // finalizers are gone before IsAlive is read.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                Assert.False(gone.IsAlive);
            }
            finally
            {
                _app.Region(null);
                _app.Run(() => db.SetAdStyle(before));
            }
        }

        /// <summary>
        /// Kept out of line so the view model is referenced only in this frame and no local in the
        /// caller keeps it alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference ShownAndLeft()
        {
            var vm = new SettingsViewModel(false);
            vm.OnAppearing();
            vm.OnDisappearing();
            vm.OnAppearing();
            vm.OnDisappearing();
            return new WeakReference(vm);
        }
    }
}
