/*
 * A 4x4 homogeneous matrix built and used the OpenGL way: constructors and factories give the
 * world-to-camera, viewport, orthographic and perspective matrices, and operator * chains them. A
 * chain applies right to left, so viewport * projection * view takes a world point to the screen.
 * Points go through with the divide by w, and directions go through without translation. Inverse
 * gives the reverse mapping of any non-singular chain.
 */
using System;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 4x4 homogeneous matrix, m[row, column], applied to column vectors.
    /// </summary>
    public class Matrix4x4
    {
        /// <summary>
        /// Column vectors: the translation sits in column 3 and row 3 holds the projective part.
        /// </summary>
        private readonly double[,] m = new double[4, 4];

        /// <summary>
        /// Leaves every element zero, so the factories set only their non-zero entries and the
        /// product can accumulate with +=.
        /// </summary>
        private Matrix4x4() { }

        /// <summary>
        /// World to camera for a camera at origin whose orientation (camera to world) is rotation.
        /// </summary>
        public Matrix4x4(Point3D origin, Quaternion rotation)
        {
            // The camera's axes in world coordinates. Written as rows, they form the transpose of
            // the rotation, which is its inverse, so world directions map into camera directions.
            Vector3D[] axes = { rotation * Vector3D.XAxis, rotation * Vector3D.YAxis, rotation * Vector3D.ZAxis };
            Vector3D o = origin - Point3D.Origin;
            for (int r = 0; r < 3; r++)
            {
                m[r, 0] = axes[r].X;
                m[r, 1] = axes[r].Y;
                m[r, 2] = axes[r].Z;
                // The translation is minus the rotated origin, so the camera origin maps to (0, 0,
                // 0). With the identity rotation and origin (1, 2, 3), column 3 is (-1, -2, -3).
                m[r, 3] = -axes[r].Dot(o);
            }
            // Row 3 is (0, 0, 0, 1), so w stays 1 and the divide in the point operator changes
            // nothing.
            m[3, 3] = 1;
        }

        /// <summary>
        /// Normalized device coordinates to the viewport (x, y, width, height), as glViewport
        /// maps them: y grows upwards, depth goes to [0, 1].
        /// </summary>
        public Matrix4x4(int x, int y, int width, int height)
        {
            // Maps x from -1..1 to x..x + width. For x 0 and width 800, -1 goes to 0, 0 goes to
            // 400 and 1 goes to 800.
            m[0, 0] = width / 2.0;
            m[0, 3] = x + width / 2.0;
            m[1, 1] = height / 2.0;
            m[1, 3] = y + height / 2.0;
            // Depth z in -1..1 becomes (z + 1) / 2, which lies in 0..1.
            m[2, 2] = 0.5;
            m[2, 3] = 0.5;
            m[3, 3] = 1;
        }

        public double this[int row, int column] => m[row, column];

        public static Matrix4x4 glOrtho(double left, double right, double bottom, double top, double zNear, double zFar)
        {
            Matrix4x4 r = new Matrix4x4();
            // Maps left..right onto -1..1, and top..bottom the same way below.
            r.m[0, 0] = 2 / (right - left);
            r.m[0, 3] = -(right + left) / (right - left);
            r.m[1, 1] = 2 / (top - bottom);
            r.m[1, 3] = -(top + bottom) / (top - bottom);
            // The minus sign makes the camera look along -Z. An eye z of -zNear gives -1, and
            // -zFar gives +1.
            r.m[2, 2] = -2 / (zFar - zNear);
            r.m[2, 3] = -(zFar + zNear) / (zFar - zNear);
            r.m[3, 3] = 1;
            return r;
        }

        /// <summary>
        /// fovY in radians.
        /// </summary>
        public static Matrix4x4 glPerspective(double fovY, double aspect, double zNear, double zFar)
        {
            // The cotangent of half the vertical angle. For a 90 degree view, fovY = π/2 and f =
            // 1.
            double f = 1 / Math.Tan(fovY / 2);
            Matrix4x4 r = new Matrix4x4();
            r.m[0, 0] = f / aspect;
            r.m[1, 1] = f;
            r.m[2, 2] = (zFar + zNear) / (zNear - zFar);
            r.m[2, 3] = 2 * zFar * zNear / (zNear - zFar);
            // Makes w' = -z of the eye, and m[3,3] stays 0. The divide in the point operator then
            // shrinks distant points.
            r.m[3, 2] = -1;
            return r;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            // r = a·b, so applying r to a point equals applying b first and then a.
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r.m[i, j] += a.m[i, k] * b.m[k, j];
            return r;
        }

        /// <summary>
        /// Transforms a point, dividing by w.
        /// </summary>
        public static Point3D operator *(Matrix4x4 a, Point3D p)
        {
            double[] v = new double[4];
            for (int i = 0; i < 4; i++)
                v[i] = a.m[i, 0] * p.X + a.m[i, 1] * p.Y + a.m[i, 2] * p.Z + a.m[i, 3];
            // w is 1 for affine matrices. After glPerspective, w is the point's distance in front
            // of the camera.
            return new Point3D(v[0] / v[3], v[1] / v[3], v[2] / v[3]);
        }

        /// <summary>
        /// Transforms a direction: the translation is left out.
        /// </summary>
        public static Vector3D operator *(Matrix4x4 a, Vector3D p)
        {
            // Only the upper 3x3 is used, so a view matrix turns a world direction into a camera
            // direction without shifting it.
            return new Vector3D(a.m[0, 0] * p.X + a.m[0, 1] * p.Y + a.m[0, 2] * p.Z,
                a.m[1, 0] * p.X + a.m[1, 1] * p.Y + a.m[1, 2] * p.Z,
                a.m[2, 0] * p.X + a.m[2, 1] * p.Y + a.m[2, 2] * p.Z);
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting; a singular matrix throws.
        /// </summary>
        public Matrix4x4 Inverse()
        {
            // Works on a copy, so this matrix is left unchanged. r starts as the identity and
            // receives every row operation done on a, so it becomes the inverse when a becomes the
            // identity.
            double[,] a = (double[,])m.Clone();
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                r.m[i, i] = 1;
            for (int c = 0; c < 4; c++)
            {
                // Takes the row at or below c with the largest magnitude in column c, which limits
                // rounding error.
                int pivot = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(a[i, c]) > Math.Abs(a[pivot, c]))
                        pivot = i;
                // Only an exact zero pivot throws. A nearly singular matrix returns very large
                // entries.
                if (a[pivot, c] == 0)
                    throw new InvalidOperationException("Matrix is singular");
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t;
                    t = r.m[c, j]; r.m[c, j] = r.m[pivot, j]; r.m[pivot, j] = t;
                }
                // Dividing the pivot row by d makes a[c,c] equal 1.
                double d = a[c, c];
                for (int j = 0; j < 4; j++)
                {
                    a[c, j] /= d;
                    r.m[c, j] /= d;
                }
                // Clears column c in every other row, above as well as below, so no back
                // substitution is needed.
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = a[i, c];
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] -= f * a[c, j];
                        r.m[i, j] -= f * r.m[c, j];
                    }
                }
            }
            return r;
        }
    }
}
