// Stand-in for Mono.Android's Android.Views.Animations.Animation and ScaleAnimation: there is
// nothing to draw, so an animation is the transform it describes, kept on the view that started it.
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
            FromX = fromX; ToX = toX; FromY = fromY; ToY = toY; PivotX = pivotX; PivotY = pivotY;
        }

        public float FromX { get; }
        public float ToX { get; }
        public float FromY { get; }
        public float ToY { get; }
        public float PivotX { get; }
        public float PivotY { get; }
    }
}
