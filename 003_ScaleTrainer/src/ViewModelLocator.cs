/*
 * Exposes each page's view model as a static property for binding. Every read builds a fresh
 * instance, so two reads never share state, and each instance receives the DesignTime flag.
 */
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime;
using ralnoVel.Core;
using ScaleTrainer.Services;
using ScaleTrainer.ViewModel;
using ScaleTrainer;

namespace ScaleTrainer
{
    public class ViewModelLocator : ralnoVel.Core.ViewModelLocator
    {
        public ViewModelLocator()            
        {
            
        }

        /// <summary>
        /// Computed once at type initialisation from LicenseManager's usage mode. It has a public
        /// setter, and every later view-model read uses its current value. BasePlayerViewModel, for
        /// one, skips all database loading when it is true.
        /// </summary>
        public static bool DesignTime { get; set; } = (LicenseManager.UsageMode == LicenseUsageMode.Designtime);

        public static LearnViewModel LearnViewModel
        {
            get { return new LearnViewModel(DesignTime); }
        }

        public static HomeViewModel HomeViewModel
        {
            get { return new HomeViewModel(DesignTime); }
        }

        public static UserViewModel UserViewModel
        {
            get { return new UserViewModel(DesignTime); }
        }

        public static SyllabusViewModel SyllabusViewModel
        {
            get { return new SyllabusViewModel(DesignTime); }
        }

        public static QuickStartViewModel QuickStartViewModel
        {
            get { return new QuickStartViewModel(DesignTime); }
        }

        public static ScaleListViewModel ScaleListViewModel
        {
            get { return new ScaleListViewModel(DesignTime); }
        }

        public static SideMenuViewModel SideMenuViewModel
        {
            get { return new SideMenuViewModel(DesignTime); }
        }

        public static ScaleTypeViewModel ScaleTypeViewModel
        {
            get { return new ScaleTypeViewModel(DesignTime); }
        }

        public static ScaleKeyViewModel ScaleKeyViewModel
        {
            get { return new ScaleKeyViewModel(DesignTime); }
        }

        public static TestMeViewModel TestMeViewModel
        {
            get { return new TestMeViewModel(DesignTime); }
        }

        public static TrainingPlanViewModel TrainingPlanViewModel
        {
            get { return new TrainingPlanViewModel(DesignTime); }
        }

        public static DatePickerViewModel DatePickerViewModel
        {
            get { return new DatePickerViewModel(DesignTime); }
        }

        public static HistoryViewModel HistoryViewModel
        {
            get { return new HistoryViewModel(DesignTime); }
        }

        public static SettingsViewModel SettingsViewModel
        {
            get { return new SettingsViewModel(DesignTime); }
        }

        public static InstrumentListViewModel InstrumentListViewModel
        {
            get { return new InstrumentListViewModel(DesignTime); }
        }
    }
}
