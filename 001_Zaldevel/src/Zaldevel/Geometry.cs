/*
 * Collects triangle vertices delivered through the Navisworks COM simple-primitives callback,
 * optionally transforms them with a 4x4 matrix, and computes an eight-corner box from them.
 * Triangle keeps only vertices whose coordinates are new after rounding to three decimals, so
 * Points holds distinct positions as a flat x,y,z array. GetMinimumBox passes that array to
 * MinimumBox.GetMinimumBoxFromPoints, reads back eight corners and caches them in minBox.
 * GetMinimumBoxFromFragmentWithRotate instead builds corners from an axis-aligned fragment box and
 * overwrites the same cache. TransformMatrix and IsTransform are read as each vertex arrives, so
 * they need to be set before triangles are fed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api.Interop.ComApi;
using SelviZa.LinearAlgebra;
using System.Runtime.InteropServices;
using SelviZa.CloudWorx;

namespace Zaldevel
{
    class Geometry : InwSimplePrimitivesCB
    {
        /// <summary>
        /// Maps rounded-coordinate keys to indexes in listPoints; both grow together, so each
        /// stored index is the position of its point in the list.
        /// </summary>
        private Dictionary<string, int> mDictionary = new Dictionary<string, int>();
        private List<Point3D> listPoints = new List<Point3D>();
        /// <summary>
        /// Once set, GetMinimumBox returns this cache without recomputing.
        /// </summary>
        public Point3D[] minBox;

        public double[] Points
        {
            get
            {
                // Rebuilt on every read; point i fills slots 3i, 3i+1 and 3i+2, so two stored
                // points give six doubles.
                double[] points = new double[listPoints.Count * 3];
                for (int index = 0; index < listPoints.Count; index++)
                {
                    points[index * 3] = listPoints[index].X;
                    points[index * 3 + 1] = listPoints[index].Y;
                    points[index * 3 + 2] = listPoints[index].Z;
                }
                return points;
            }
        }

        public void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3)
        {
            Point3D p1 = TransformPosition((Array)v1.coord);
            Point3D p2 = TransformPosition((Array)v2.coord);
            Point3D p3 = TransformPosition((Array)v3.coord);
            CheckExist(p1);
            CheckExist(p2);
            CheckExist(p3);            
        }

        /// <summary>
        /// Vertices 1.2341 and 1.2344 with equal Y and Z both round to 1.234 and share a key, so
        /// only the first is added. The stored point keeps its unrounded coordinates, and the
        /// return value is the matching index.
        /// </summary>
        private int CheckExist(Point3D p)
        {
            double x = Math.Round(p.X, 3);
            double y = Math.Round(p.Y, 3);
            double z = Math.Round(p.Z, 3);
            string key = x.ToString() + ";" + y.ToString() + ";" + z.ToString();
            if (mDictionary.ContainsKey(key)) return mDictionary[key];
            listPoints.Add(p);
            mDictionary.Add(key, mDictionary.Count);
            return mDictionary.Count - 1;
        }

        private Point3D TransformPosition(Array position)
        {
            float[] vec = new float[3];
            // Only the first three entries of the COM coordinate array are used.
            Array.Copy(position, vec, 3);
            if (IsTransform)
            {
                // Points are treated as row vectors with translation in entries 12 to 14: an
                // identity matrix with entry 12 set to 5 maps (1,2,3) to (6,2,3).
                double x1 = vec[0] * this.TransformMatrix[0] + vec[1] * this.TransformMatrix[4] + vec[2] * this.TransformMatrix[8] + this.TransformMatrix[12];
                double y1 = vec[0] * this.TransformMatrix[1] + vec[1] * this.TransformMatrix[5] + vec[2] * this.TransformMatrix[9] + this.TransformMatrix[13];
                double z1 = vec[0] * this.TransformMatrix[2] + vec[1] * this.TransformMatrix[6] + vec[2] * this.TransformMatrix[10] + this.TransformMatrix[14];
                return new Point3D(x1, y1, z1);
            }
            else
            {
                return new Point3D(vec[0], vec[1], vec[2]);
            }
           
        }

        /// <summary>
        /// Lines and points are only logged, and snap points are ignored, so none of them
        /// contribute to Points or the box.
        /// </summary>
        public void Line(InwSimpleVertex v1, InwSimpleVertex v2)
        {
            CrLog.WriteLine("Skip line");
        }

        public void Point(InwSimpleVertex v1)
        {
            CrLog.WriteLine("Skip point");
        }

        public void SnapPoint(InwSimpleVertex v1)
        {

        }

        public double[] TransformMatrix = new double[16];
        public bool IsTransform = false;

        public Point3D[] GetMinimumBox()
        {
            if (minBox != null) return minBox;
            Point3D[] localBox = new Point3D[8];
            if (Points.Length != 0)
            {
                // The call receives the vertex count, which is the array length divided by three,
                // together with the flat coordinate array, and returns a pointer to the box data.
                IntPtr boxPointer = MinimumBox.GetMinimumBoxFromPoints(Points.Length / 3, Points, 4);

                // Twenty-four doubles are copied back: eight corners of three coordinates each.
                double[] box = new double[24];
                Marshal.Copy(boxPointer, box, 0, 24);
                for (int index = 0; index < 8; index++)
                {
                    localBox[index] = new Point3D(box[index * 3], box[index * 3 + 1], box[index * 3 + 2]);
                }
            }
           
            // Triangles collected with IsTransform are already in world space.
            minBox = IsTransform ? localBox : TransformBox(localBox);
            return minBox;
        }

        /// <summary>
        /// Transform local box to global space
        /// </summary>
        /// <param name="localBox"></param>
        /// <returns></returns>
        private Point3D[] TransformBox(Point3D[] localBox)
        {
            Point3D p0 = this.TransformPosition(localBox[0]);
            Point3D p1 = this.TransformPosition(localBox[1]);
            Point3D p2 = this.TransformPosition(localBox[2]);
            Point3D p3 = this.TransformPosition(localBox[3]);
            Point3D p4 = this.TransformPosition(localBox[4]);
            Point3D p5 = this.TransformPosition(localBox[5]);
            Point3D p6 = this.TransformPosition(localBox[6]);
            Point3D p7 = this.TransformPosition(localBox[7]);
            Point3D[] box = new Point3D[] { p0, p1, p2, p3, p4, p5, p6, p7 };
            return box;
        }

        /// <summary>
        /// Same mapping as the array overload but on double coordinates; here it moves box corners
        /// from local into world space.
        /// </summary>
        private Point3D TransformPosition(Point3D position)
        {
            double x1 = position.X * this.TransformMatrix[0] + position.Y * this.TransformMatrix[4] + position.Z * this.TransformMatrix[8] + this.TransformMatrix[12];
            double y1 = position.X * this.TransformMatrix[1] + position.Y * this.TransformMatrix[5] + position.Z * this.TransformMatrix[9] + this.TransformMatrix[13];
            double z1 = position.X * this.TransformMatrix[2] + position.Y * this.TransformMatrix[6] + position.Z * this.TransformMatrix[10] + this.TransformMatrix[14];
            return new Point3D(x1, y1, z1);
        }

        /// <summary>
        /// Expands the fragment's min and max corners into all eight corners of the axis-aligned
        /// box: min, max, then the six mixed combinations. The corners are transformed with
        /// TransformMatrix whatever IsTransform holds. The result replaces minBox, so later
        /// GetMinimumBox calls return this box.
        /// </summary>
        public void GetMinimumBoxFromFragmentWithRotate(InwLBox3f localBox)
        {
            Point3D min = new Point3D(localBox.min_pos.data1, localBox.min_pos.data2, localBox.min_pos.data3);
            Point3D max = new Point3D(localBox.max_pos.data1, localBox.max_pos.data2, localBox.max_pos.data3);
            Point3D[] box = new Point3D[8];
            box[0] = min;
            box[1] = max;
            box[2] = new Point3D(min.X, min.Y, max.Z);
            box[3] = new Point3D(min.X, max.Y, min.Z);
            box[4] = new Point3D(max.X, min.Y, min.Z);
            box[5] = new Point3D(min.X, max.Y, max.Z);
            box[6] = new Point3D(max.X, min.Y, max.Z);
            box[7] = new Point3D(max.X, max.Y, min.Z);
            minBox = TransformBox(box);
        }
    }
}
