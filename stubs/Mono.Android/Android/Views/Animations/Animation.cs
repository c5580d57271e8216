// Stand-in for Mono.Android's Android.Views.Animations.Animation and ScaleAnimation: animations
// are not played (a view shows what its OnDraw paints), so an animation only keeps its settings.
namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY)
        {
        }
    }
}
