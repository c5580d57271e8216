using Xamarin.Forms;

namespace ralnoVel.Core.Views
{
    /// <summary>
    /// BasePage's template: an AbsoluteLayout holding the page's content over its whole area, so
    /// BasePage can add its pop-up overlays on top of the content.
    /// </summary>
    public class CoreBasePageTemplate : ControlTemplate
    {
        public CoreBasePageTemplate() : base(() =>
        {
            var layout = new AbsoluteLayout();
            layout.Children.Add(new ContentPresenter(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            return layout;
        })
        {
        }
    }
}
