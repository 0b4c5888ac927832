namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 2D vector or size.
    /// </summary>
    public struct Vector2D
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// A point on the screen.
    /// </summary>
    public struct Point2D
    {
        public double X;
        public double Y;

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
