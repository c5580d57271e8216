// Stand-in for Mono.Android's Android.Widget.Toast: there is no screen, so Show prints the text
// as a line a person would see ("[toast] text").
using System;
using Android.Content;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public virtual void Show() => Console.WriteLine("[toast] " + text);
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }
}
