/*
 * Base Android activity for a Xamarin.Forms app. It registers crash reporting and metrics once per
 * process, keeps a short log of lifecycle events, and measures the screen after the first layout.
 * It also sends back and up navigation to the top page's override and runs runtime permission
 * requests. OnCreate publishes the instance as ActivityContext, which the static permission
 * methods use to check, request and report. Permission requests wait in a static list keyed by
 * RequestId until OnRequestPermissionsResult takes them out and runs their callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Views;
using HockeyApp.Android;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services;
using Xamarin.Forms;
using IMenuItem = Android.Views.IMenuItem;
using Xamarin.Forms.Platform.Android;
using Android;
using ralnoVel.Core;
using Android.Content.PM;
using ralnoVel.Core.Views;
using ralnoVel.Droid.Extensions;
using Android.OS;
using Android.Renderscripts;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Plugin.InAppBilling;

namespace ralnoVel.Droid.HockeyApp
{
    public class BaseHockeyFormsActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate and cleared in OnDestroy unless a newer activity has set it since;
        /// RequestPermission silently does nothing while it is null.
        /// </summary>
        public static BaseHockeyFormsActivity ActivityContext = null;

        /// <summary>
        /// Static, so it lasts for the process. It is set even when the config is missing or
        /// registration throws, so SetupHockeyApp tries registration at most once.
        /// </summary>
        static bool HockeyAppInitialised = false;
        protected static void SetupHockeyApp(Activity host)
        {
            if (!HockeyAppInitialised)
            {
                try
                {

                    var config = DependencyService.Get<IHockeyAppConfig>();
                    // A missing IHockeyAppConfig or an empty id skips registration entirely, with
                    // no error.
                    if (!String.IsNullOrEmpty(config?.Id()))
                    {
                        CrashManager.Register(Android.App.Application.Context, config?.Id(), new CustomCrashListener(host));



                        global::HockeyApp.Android.Metrics.MetricsManager.Register(MainApplication.Application, config?.Id());
                    }
                }
                catch (Exception)
                {
                    //ignore
                }
                HockeyAppInitialised = true;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            AddActEvent(ActEvent.OnCreate);
            base.OnCreate(bundle);

            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;

            ActivityContext = this;
            var contentView = FindViewById(Android.Resource.Id.Content);
            // Width and Height are zero until the view has been laid out, so they are read in the
            // callback rather than straight away.
            contentView.OnLayoutOneShot(() =>
            {
                float density = ApplicationContext.Resources.DisplayMetrics.Density;

                // Example: a content view 1080 px wide at density 3.0 gives ScreenWidth 360 in
                // density-independent units, while ScreenWidthPx keeps the raw 1080.
                BaseApp.ScreenWidth = contentView.Width / density;
                BaseApp.ScreenHeight = contentView.Height / density;

                BaseApp.ScreenWidthPx = contentView.Width;
                BaseApp.ScreenHeightPx = contentView.Height;
                BaseApp.ScreenMultiplier = Resources.DisplayMetrics.Density;
            });
        }

        protected override void OnStart()
        {
            AddActEvent(ActEvent.OnStart);
            base.OnStart();
        }

        protected override void OnPause()
        {
            AddActEvent(ActEvent.OnPause);
            base.OnPause();
        }

        protected override void OnStop()
        {
            AddActEvent(ActEvent.OnStop);
            base.OnStop();
        }

        protected override void OnRestart()
        {
            AddActEvent(ActEvent.OnRestart);
            base.OnRestart();
        }

        protected override void OnResume()
        {
            AddActEvent(ActEvent.OnResume);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            AddActEvent(ActEvent.OnDestroy);
            base.OnDestroy();
            // Cleared only after the base teardown has run, and only if no newer activity has
            // taken its place.
            if (ActivityContext == this)
                ActivityContext = null;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every activity result, whatever its requestCode, is also passed to the billing
            // plugin after the base handling.
            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        public enum ActEvent
        {
            OnCreate,
            OnStart,
            OnRestart,
            OnResume,
            OnPause,             
            OnStop,
            OnDestroy,            
        }

        private class ActEventPair
        {
            public ActEvent Event { get; set; }
            public DateTime Time { get; set; }
        }

        /// <summary>
        /// Bounded log holding the 20 most recent lifecycle events, oldest first.
        /// </summary>
        private List<ActEventPair> _actEventList = new List<ActEventPair>();

        public void AddActEvent(ActEvent ev)
        {
            _actEventList.Add(new ActEventPair
            {
                Event = ev,
                Time = DateTime.UtcNow
            });
            // Trimming follows the add: the 21st entry raises the count to 21 and then the oldest
            // is dropped, bringing it back to 20.
            if(_actEventList.Count > 20)
            _actEventList.RemoveAt(0);
        }

        /// <summary>
        /// Builds one line per logged event as "time  event", oldest first. It always ends with a
        /// line for the current UTC time marked NOW, so an empty log gives just that line. Times
        /// use DateTime's default formatting.
        /// </summary>
        public string ActDescription
        {
            get
            {
                string rtn = "";
                foreach (var ev in _actEventList)
                {
                    rtn += $"{ev.Time}  {ev.Event}\r\n";
                }
                rtn += $"{DateTime.UtcNow}  NOW \r\n";
                return rtn;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the action bar's up button. Any other item goes straight to the base
            // handler.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                var page =
                    DependencyService.Get<IIoCGateway>().Resolve<NavigationService>().PeekTopPage() as BasePage;
                // Both a command and EnableBackButtonOverride are needed. When they are present,
                // the command runs and false is returned without calling base, so default up
                // navigation is skipped.
                if (page?.CustomBackButtonCommand != null && page.EnableBackButtonOverride)
                {
                    page?.CustomBackButtonCommand.Execute(null);
                    return false;
                }
                return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // If the top page is not a BasePage, page is null and the default back behaviour runs.
            var page =
                DependencyService.Get<IIoCGateway>().Resolve<NavigationService>().PeekTopPage() as BasePage;
            if (page?.CustomBackButtonCommand != null && page.EnableBackButtonOverride)
            {
                page?.CustomBackButtonCommand.Execute(null);
                return;
            }
            base.OnBackPressed();
        }
        /// <summary>
        /// OnSuccess and OnFailure are snackbar message texts, not callbacks. RequestId is the
        /// Android request code used to match the result back to this object.
        /// </summary>
        public class PermissionObject
        {
            public Action OnAllowed { get; set; }
            public Action OnDenied { get; set; }
            public string[] Permission { get; set; }
            public string Rationale { get; set; }
            public string OnSuccess { get; set; }
            public string OnFailure { get; set; }
            public int RequestId { get; set; }
        }
        private static List<PermissionObject> _pendingPermissions = new List<PermissionObject>();
        /// <summary>
        /// Null entries in Permission are skipped. If every remaining permission is already
        /// granted, or none remain, OnAllowed runs synchronously and nothing is queued. Only the
        /// permissions not yet granted are passed to the system request.
        /// </summary>
        public static void RequestPermission(PermissionObject req)
        {
            var allowed = new List<string>();
            var pending = new List<string>();
            if (ActivityContext == null)
                return;
            foreach (var p in req.Permission)
            {
                if (p == null) continue;
                if (ContextCompat.CheckSelfPermission(ActivityContext, p) == (int)Permission.Granted)
                {
                    allowed.Add(p);
                    continue;
                }
                pending.Add(p);
            }
            if (pending.Count == 0)
            {
                req.OnAllowed?.Invoke();
                return;
            }

            // Queued until its result arrives; results are matched by RequestId, and a request
            // replaces one with the same id still waiting (e.g. its rationale was dismissed).
            _pendingPermissions.RemoveAll(r => r.RequestId == req.RequestId);
            _pendingPermissions.Add(req);
            // A rationale is shown when the system reports it is needed for any pending permission
            // and the request supplies a text. The indefinite snackbar sends the system request
            // only when OK is tapped, so until then the request just stays queued.
            var showRationale = false;
            foreach (var p in pending)
            {
                if (p == null) continue;
                if(ActivityCompat.ShouldShowRequestPermissionRationale(ActivityContext, p))
                    showRationale = true;                
            }
            if (showRationale && !string.IsNullOrEmpty(req.Rationale))
            {
                Snackbar.Make(ActivityContext.FindViewById(Android.Resource.Id.Content), req.Rationale,
                    Snackbar.LengthIndefinite).SetAction(Android.App.Application.Context.Resources.GetString(Android.Resource.String.Ok), (v)=>
                {
                    ActivityCompat.RequestPermissions(ActivityContext, pending.ToArray(), req.RequestId);
                }).Show();                
            }
            else
            {
                ActivityCompat.RequestPermissions(ActivityContext, pending.ToArray(), req.RequestId);
            }
        }
        /// <summary>
        /// Matches the first queued request with this request code; unknown codes are ignored. Only
        /// grantResults[0] decides the outcome, so with several permissions the first one's result
        /// chooses between allowed and denied. An empty or null grantResults counts as denied. The
        /// message snackbar is shown before the callback runs.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The snackbar anchor comes from ActivityContext, the most recently created activity,
            // rather than from this instance.
            var contentView = ActivityContext.FindViewById(Android.Resource.Id.Content);
            var req = _pendingPermissions.Where(r => r.RequestId == requestCode).FirstOrDefault();
            if (req != null)
            {
                _pendingPermissions.Remove(req);
                if (grantResults != null && grantResults.Length>0 && grantResults[0]== Permission.Granted)
                {
                    if(!string.IsNullOrEmpty(req.OnSuccess))
                        Snackbar.Make(contentView, req.OnSuccess, Snackbar.LengthShort).Show();
                    req.OnAllowed?.Invoke();
                }
                else
                {
                    if (!string.IsNullOrEmpty(req.OnFailure))
                        Snackbar.Make(contentView, req.OnFailure, Snackbar.LengthShort).Show();
                    req.OnDenied?.Invoke();
                }
            }
        }
    }
}
