/*
 * Android launcher activity that switches from the splash theme to the main theme, starts
 * Xamarin.Forms and the shared App with the Android Bootstrap, and sets up HockeyApp. It also
 * listens to BasePage's static page-activated event. The first time a TestMePage becomes active
 * and the toolbar view is found, that toolbar becomes the support action bar.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using ralnoVel.Core.Interfaces;
using Plugin.CurrentActivity;
using ScaleTrainer.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ScaleTrainer.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/Theme.Splash", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : ralnoVel.Droid.HockeyApp.BaseHockeyFormsActivity
    {
        /// <summary>
        /// Becomes true once the toolbar is installed and stays so for this activity instance, so
        /// later activations skip the lookup.
        /// </summary>
        private bool _toolbarSet = false;

        protected override void OnCreate(Bundle bundle)
        {
            // SetTheme replaces the splash theme named in the Activity attribute; the tab and
            // toolbar layouts are assigned before base.OnCreate runs.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            SetTheme(Resource.Style.MainTheme);

            CrossCurrentActivity.Current.Activity = this;
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            SetupHockeyApp(this);

            LoadApplication(new App(new Bootstrap()));

            // Unsubscribing first keeps the handler from being attached twice to the static event
            // when OnCreate runs again; OnDestroy removes it when this activity goes.
            ralnoVel.Core.Views.BasePage.OnPageBecomeActive -= OnPageActive;
            ralnoVel.Core.Views.BasePage.OnPageBecomeActive += OnPageActive;
        }

        protected override void OnDestroy()
        {
            ralnoVel.Core.Views.BasePage.OnPageBecomeActive -= OnPageActive;
            base.OnDestroy();
        }

        private void OnPageActive(object sender, EventArgs eventArgs)
        {
            // If the toolbar view is not found, _toolbarSet stays false and the next TestMePage
            // activation tries again.
            if (sender is TestMePage && !_toolbarSet)
            {
                Android.Support.V7.Widget.Toolbar topToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (topToolbar != null)
                {
                    SetSupportActionBar(topToolbar);
                    _toolbarSet = true;
                }
            }
        }
    }
}
