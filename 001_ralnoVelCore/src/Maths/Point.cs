/*
 * A mutable float pair that Line uses for its two points.
 */
namespace ralnoVel.Core.Maths
{
    public struct Point
    {
        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}
