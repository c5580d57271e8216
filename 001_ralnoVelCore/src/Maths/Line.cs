namespace ralnoVel.Core.Maths
{
    /// <summary>
    /// The straight line through two points, moved up or down as a whole by Y.
    /// </summary>
    public class Line
    {
        private readonly Point _a;
        private readonly Point _b;

        public Line(Point a, Point b)
        {
            _a = a;
            _b = b;
        }

        /// <summary>
        /// Vertical offset added to every point of the line.
        /// </summary>
        public float Y { get; set; }

        public float GetYForX(float x)
        {
            return _a.Y + (x - _a.X) * (_b.Y - _a.Y) / (_b.X - _a.X) + Y;
        }
    }
}
