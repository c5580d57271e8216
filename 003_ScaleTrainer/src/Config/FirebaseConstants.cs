/*
 * Adds one readable page title per app page to the base constants class. The fields are mutable
 * statics rather than const, so a reassignment changes the value every later reader sees. Because
 * the class inherits from BaseFirebaseConstants, the base class's static members can also be
 * reached through this class name.
 */
namespace ScaleTrainer.Config
{
    public class FirebaseConstants: ralnoVel.Core.Constants.BaseFirebaseConstants
    {
        public static string DatePickerPage = "Date Picker Page";
        public static string HistoryPage = "History Page";
        public static string HomePage = "Home Page";
        public static string InstrumentPage = "Instrument Page";
        public static string LearnPage = "Learn Page";
        public static string QuickStartPage = "Quick Start Page";
        public static string ScaleKeyPage = "Scale Key Page";
        public static string ScaleListPage = "Scale List Page";
        public static string ScaleTypePage = "Scale Type Page";
        public static string SettingsPage = "Settings Page";
        public static string SyllabusPage = "Syllabus Page";
        public static string TestMePage = "Test Me Page";
        public static string TestOptionsPage = "Test Options Page";
        public static string TrainingPlanPage = "Training Plan Page";
        public static string UserPage = "User Page";
    }
}
