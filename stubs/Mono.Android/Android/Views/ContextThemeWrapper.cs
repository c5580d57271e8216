// Stand-in for Mono.Android's Android.Views.ContextThemeWrapper: a context with a theme; the theme
// is only kept (nothing is styled here).
using Android.Content;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid) => ThemeResId = resid;
    }
}
