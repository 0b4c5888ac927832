/*
 * A 3D displacement with dot and cross products, normalisation, a parallel test and a
 * perpendicular helper. Its scaling, sum and negation operators are the building blocks that
 * Quaternion and Matrix4x4 combine vectors with.
 */
using System;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A direction or displacement in 3D space.
    /// </summary>
    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3D XAxis => new Vector3D(1, 0, 0);
        public static Vector3D YAxis => new Vector3D(0, 1, 0);
        public static Vector3D ZAxis => new Vector3D(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;

        /// <summary>
        /// Right-handed: XAxis cross YAxis is ZAxis.
        /// </summary>
        public Vector3D Cross(Vector3D v) => new Vector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>
        /// A zero vector stays zero.
        /// </summary>
        public Vector3D UnitVector()
        {
            double len = Length;
            // A zero vector is returned unchanged instead of being divided by zero, so callers can
            // get a non-unit result.
            return len == 0 ? this : this / len;
        }

        public bool IsParallel(Vector3D v)
        {
            // |a×b| is |a||b|sinθ, so scaling by both lengths makes the test independent of
            // magnitude. A zero vector counts as parallel to every vector, because 0 <= 0.
            return Cross(v).Length <= 1e-9 * Length * v.Length;
        }

        /// <summary>
        /// A unit vector perpendicular to this one, built from the axis it is least aligned with.
        /// </summary>
        public Vector3D PerpendicularVector()
        {
            // Picks the axis with the smallest absolute component, with ties going to X, so the
            // cross product stays far from zero. For (0,0,5) X is picked: (0,0,5)×(1,0,0) =
            // (0,5,0), which normalises to (0,1,0).
            Vector3D axis = Math.Abs(X) <= Math.Abs(Y) && Math.Abs(X) <= Math.Abs(Z) ? XAxis
                : Math.Abs(Y) <= Math.Abs(Z) ? YAxis : ZAxis;
            return Cross(axis).UnitVector();
        }

        public static Vector3D operator *(double s, Vector3D v) => new Vector3D(s * v.X, s * v.Y, s * v.Z);
        public static Vector3D operator *(Vector3D v, double s) => s * v;
        public static Vector3D operator /(Vector3D v, double s) => new Vector3D(v.X / s, v.Y / s, v.Z / s);
        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);

        public override string ToString() => string.Format("({0}, {1}, {2})", X, Y, Z);
    }
}
