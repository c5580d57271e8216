// Stand-in for Mono.Android's Android.Views.ContextThemeWrapper: a context with a theme; nothing is
// styled here, so the theme is not kept.
using Android.Content;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public virtual void SetTheme(int resid)
        {
        }
    }
}
