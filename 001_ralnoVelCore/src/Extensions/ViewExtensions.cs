using Xamarin.Forms;

namespace ralnoVel.Core.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>
        /// The room a laid-out view takes vertically: its height plus its top and bottom margins.
        /// </summary>
        public static double HeightAndMargin(this View view)
        {
            return view.Height + view.Margin.Top + view.Margin.Bottom;
        }
    }
}
