using Xamarin.Forms;

using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Messages;

namespace ralnoVel.Core
{
    /// <summary>
    /// Application base: holds the screen metrics the platform writes after its first layout and
    /// the start-up steps every app shares.
    /// </summary>
    public class BaseApp : Application
    {
        /// <summary>
        /// Pixels per dp. 1 until the platform has measured the screen, since views divide by it
        /// in their field initialisers.
        /// </summary>
        public static float ScreenMultiplier { get; set; } = 1;

        /// <summary>
        /// Screen size in dp.
        /// </summary>
        public static double ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }

        /// <summary>
        /// Screen size in pixels.
        /// </summary>
        public static int ScreenWidthPx { get; set; }
        public static int ScreenHeightPx { get; set; }

        /// <summary>
        /// Makes the gateway the platform registered with DependencyService the app's locator.
        /// </summary>
        protected void SetServiceLocator()
        {
            ServiceLocator.Current = DependencyService.Get<IIoCGateway>();
        }

        /// <summary>
        /// Runs once MainPage is set: asks the event hub to check the store for purchases made
        /// before this start.
        /// </summary>
        protected void BaseInit()
        {
            MessagingCenter.Send<Application>(this, UIEvents.CheckPurchases);
        }
    }
}
