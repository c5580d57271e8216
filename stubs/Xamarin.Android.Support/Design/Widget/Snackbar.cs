// Stand-in for Xamarin.Android.Support.Design's Snackbar: there is no screen, so Show prints the
// text, and the action's label in brackets, as a line a person would see ("[snackbar] text [OK]").
// The snackbar showing with an action can be had from Shown and its action tapped with
// PerformAction (stand-in only), as a person would tap it.
using System;

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;

        readonly string text;
        string actionText;
        Action<Android.Views.View> action;
        readonly Android.Views.View view;

        Snackbar(Android.Views.View view, string text)
        {
            this.view = view;
            this.text = text;
        }

        /// <summary>Stand-in only: the last snackbar shown with an action, until its action is performed.</summary>
        public static Snackbar Shown { get; private set; }

        public static Snackbar Make(Android.Views.View view, string text, int duration) => new Snackbar(view, text);

        public Snackbar SetAction(string text, Action<Android.Views.View> clickHandler)
        {
            actionText = text;
            action = clickHandler;
            return this;
        }

        public void Show()
        {
            Console.WriteLine("[snackbar] " + text + (actionText != null ? " [" + actionText + "]" : ""));
            if (action != null)
                Shown = this;
        }

        /// <summary>Stand-in only: taps the action, as a person would.</summary>
        public void PerformAction()
        {
            if (Shown == this)
                Shown = null;
            action?.Invoke(view);
        }
    }
}
