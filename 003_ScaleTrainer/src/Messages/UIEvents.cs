/*
 * Message name constants for this app, added on top of the base UIEvents so one class exposes both
 * sets. UIEventHub subscribes with these names. Each value is the same text as its field name, and
 * a message is delivered only when this exact string and the sender type both match.
 */
using ralnoVel.Core.Messages;

namespace ScaleTrainer.Messages
{
    public class UIEvents : ralnoVel.Core.Messages.UIEvents
    {
        public const string ShowUserPage = "ShowUserPage";
        public const string ShowSyllabusPage = "ShowSyllabusPage";
        public const string ShowScalePage = "ShowScalePage";
        public const string ShowTestMe = "ShowTestMe";
        public const string QuickStartPage = "QuickStartPage";

        public const string ShowTestSettings = "ShowTestSettings";
        public const string LearnScale = "LearnScale";
        public const string ShowScaleTypePage = "ShowScaleTypePage";
        public const string ShowScaleKeyPage = "ShowScaleKeyPage";
        
        /// <summary>
        /// Sent by both HomeViewModel and the Application, and the hub routes each sender to a
        /// different page.
        /// </summary>
        public const string ShowTrainingPlan = "ShowTrainingPlan";
        /// <summary>
        /// Carries either no argument or a TrainingPlanRecord, and each form has its own handler.
        /// </summary>
        public const string ShowSessionPage = "ShowSessionPage";

        public const string ShowSettingsPage = "ShowSettingsPage";

        public const string ShowAboutPage = "ShowAboutPage";

        public const string ShowInstrumentListPage = "ShowInstrumentListPage";

        /// <summary>
        /// The purchase names are only message keys; the SKUs they buy are read from IFeatures.
        /// </summary>
        public const string PurchaseTabs = "PurchaseTabs";

        public const string PurchaseSyllabus = "PurchaseSyllabus";

        public const string PurchaseAll = "PurchaseAll";

        public const string PurchaseNewAdRemoval = "PurchaseNewAdRemoval";



    }
}
