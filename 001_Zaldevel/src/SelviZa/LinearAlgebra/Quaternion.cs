using System;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A rotation as a unit quaternion: vector part (a, b, c) and scalar d, in the order of the
    /// host's Rotation3D (A, B, C, D).
    /// </summary>
    public struct Quaternion
    {
        public double A;
        public double B;
        public double C;
        public double D;

        /// <summary>
        /// The identity rotation.
        /// </summary>
        public Quaternion() : this(0, 0, 0, 1) { }

        public Quaternion(double a, double b, double c, double d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        /// <summary>
        /// Rotation by angle (radians) about axis.
        /// </summary>
        public Quaternion(Vector3D axis, double angle)
        {
            Vector3D u = axis.UnitVector() * Math.Sin(angle / 2);
            A = u.X;
            B = u.Y;
            C = u.Z;
            D = Math.Cos(angle / 2);
        }

        /// <summary>
        /// The rotation whose matrix is the given one.
        /// </summary>
        public Quaternion(Matrix3x3 m)
        {
            double trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0)
            {
                double s = 2 * Math.Sqrt(trace + 1);
                D = s / 4;
                A = (m[2, 1] - m[1, 2]) / s;
                B = (m[0, 2] - m[2, 0]) / s;
                C = (m[1, 0] - m[0, 1]) / s;
            }
            else if (m[0, 0] > m[1, 1] && m[0, 0] > m[2, 2])
            {
                double s = 2 * Math.Sqrt(1 + m[0, 0] - m[1, 1] - m[2, 2]);
                D = (m[2, 1] - m[1, 2]) / s;
                A = s / 4;
                B = (m[0, 1] + m[1, 0]) / s;
                C = (m[0, 2] + m[2, 0]) / s;
            }
            else if (m[1, 1] > m[2, 2])
            {
                double s = 2 * Math.Sqrt(1 + m[1, 1] - m[0, 0] - m[2, 2]);
                D = (m[0, 2] - m[2, 0]) / s;
                A = (m[0, 1] + m[1, 0]) / s;
                B = s / 4;
                C = (m[1, 2] + m[2, 1]) / s;
            }
            else
            {
                double s = 2 * Math.Sqrt(1 + m[2, 2] - m[0, 0] - m[1, 1]);
                D = (m[1, 0] - m[0, 1]) / s;
                A = (m[0, 2] + m[2, 0]) / s;
                B = (m[1, 2] + m[2, 1]) / s;
                C = s / 4;
            }
        }

        public Vector3D Uvw => new Vector3D(A, B, C);

        public double Scalar => D;

        public static Quaternion operator *(Quaternion p, Quaternion q)
        {
            return new Quaternion(
                p.D * q.A + p.A * q.D + p.B * q.C - p.C * q.B,
                p.D * q.B - p.A * q.C + p.B * q.D + p.C * q.A,
                p.D * q.C + p.A * q.B - p.B * q.A + p.C * q.D,
                p.D * q.D - p.A * q.A - p.B * q.B - p.C * q.C);
        }

        /// <summary>
        /// Rotates v.
        /// </summary>
        public static Vector3D operator *(Quaternion q, Vector3D v)
        {
            Vector3D u = q.Uvw;
            Vector3D t = 2 * u.Cross(v);
            return v + q.D * t + u.Cross(t);
        }

        /// <summary>
        /// All four parts negated: the same rotation.
        /// </summary>
        public static Quaternion operator -(Quaternion q) => new Quaternion(-q.A, -q.B, -q.C, -q.D);
    }
}
