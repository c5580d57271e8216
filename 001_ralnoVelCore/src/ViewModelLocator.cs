using ralnoVel.Core.ViewModels;

namespace ralnoVel.Core
{
    /// <summary>
    /// The core pages' view models. The intro's is one instance, since the app fills in its
    /// pages before the intro page binds to it.
    /// </summary>
    public class ViewModelLocator
    {
        static IntroViewModel _introViewModel;

        public static IntroViewModel IntroViewModel
        {
            get { return _introViewModel ?? (_introViewModel = new IntroViewModel(false)); }
        }

        public static AboutViewModel AboutViewModel
        {
            get { return new AboutViewModel(false); }
        }
    }
}
