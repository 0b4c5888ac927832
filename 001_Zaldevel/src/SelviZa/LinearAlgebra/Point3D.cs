/*
 * A position in 3D that works with Vector3D: point minus point is a vector, and point plus or
 * minus vector is a point. Equality compares coordinates exactly and hashing agrees with it, so
 * points can serve as HashSet keys.
 */
using System;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A point in 3D space.
    /// </summary>
    public struct Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Sets all three coordinates to v, so Point3D(2) is (2, 2, 2).
        /// </summary>
        public Point3D(double v) : this(v, v, v) { }

        public static Point3D Origin => new Point3D(0, 0, 0);

        public double DistanceTo(Point3D other)
        {
            return (this - other).Length;
        }

        public static Point3D operator +(Point3D a, Vector3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        /// <summary>
        /// Adds coordinates. Together with / it averages points: (a + b) / 2 is the midpoint.
        /// </summary>
        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3D operator -(Point3D a, Vector3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3D operator /(Point3D a, double s) => new Point3D(a.X / s, a.Y / s, a.Z / s);
        /// <summary>
        /// Exact comparison with no tolerance, so 0.1 + 0.2 and 0.3 differ, and a NaN coordinate
        /// never equals itself.
        /// </summary>
        public static bool operator ==(Point3D a, Point3D b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3D a, Point3D b) => !(a == b);

        public override bool Equals(object obj) => obj is Point3D && this == (Point3D)obj;
        /// <summary>
        /// XOR of the coordinate hashes. Equal points always hash equally, while permuted points
        /// such as (1,2,3) and (3,2,1) collide.
        /// </summary>
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => string.Format("({0}, {1}, {2})", X, Y, Z);
    }
}
