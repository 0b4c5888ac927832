/*
 * Collects a triangle mesh from Navisworks COM primitive callbacks. Each Triangle call transforms
 * its three vertex coordinates by TransformMatrix, merges repeated positions into one entry of
 * Points through a text-keyed map, and appends three indices to Faces, so Faces.Count / 3 is the
 * triangle count. Line, point and snap-point callbacks add nothing. TransformMatrix must be filled
 * before primitives arrive.
 */
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Navisworks.Api.Interop.ComApi;
using SelviZa.LinearAlgebra;
using NaviTransform = Autodesk.Navisworks.Api.Transform3D;
using Point3D = SelviZa.LinearAlgebra.Point3D;

namespace Zaldevel
{
    internal class DumpTriangle : InwSimplePrimitivesCB, IDisposable
    {
        public List<Point3D> Points;
        public List<int> Faces;
        /// <summary>
        /// Read as a 4x4 matrix with the translation in entries 12 to 14; a new instance holds
        /// zeros, which would send every vertex to (0,0,0).
        /// </summary>
        public double[] TransformMatrix;

        Dictionary<string, int> mPointIndexMap;

        public DumpTriangle()
        {
            Points = new List<Point3D>();
            Faces = new List<int>();
            mPointIndexMap = new Dictionary<string, int>();
            TransformMatrix = new double[16];
        }

        public void Line(InwSimpleVertex v1, InwSimpleVertex v2)
        {

        }

        public void Point(InwSimpleVertex v1)
        {

        }

        public void SnapPoint(InwSimpleVertex v1)
        {
            
        }

        public void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3)
        {
            Point3D p1 = TransformPosition((Array)v1.coord);
            Point3D p2 = TransformPosition((Array)v2.coord);
            Point3D p3 = TransformPosition((Array)v3.coord);

            Faces.Add(CheckExist(p1));
            Faces.Add(CheckExist(p2));
            Faces.Add(CheckExist(p3));
        }


        /// <summary>
        /// Returns the index of p in Points, adding it when its key is new; p is first passed by
        /// reference to NavisworksApplication.FromCad, so both the key and the stored point use the
        /// value after that call.
        /// </summary>
        public int CheckExist(Point3D p)
        {
             NavisworksApplication.FromCad(ref p);

            int idx = 0;
            // The key joins the text of the coordinates with a separator, so distinct points never
            // share one index, and vertices that differ only by rounding stay separate.
            string key = p.X.ToString() + ";" + p.Y.ToString() + ";" + p.Z.ToString();
            if (!mPointIndexMap.TryGetValue(key, out idx))
            {
                idx = Points.Count;
                Points.Add(p);
                mPointIndexMap.Add(key, idx);
            }
            return idx;
        }

        /// <summary>
        /// Only the first three array entries are read; entries 3, 7, 11 and 15 of the matrix are
        /// never used, so no perspective division occurs. An identity layout with 5 in entry 12
        /// turns (1,2,3) into (6,2,3).
        /// </summary>
        private Point3D TransformPosition(Array position)
        {
            float[] p = new float[3];

            Array.Copy(position, p, 3);

            double x = p[0] * TransformMatrix[0] + p[1] * TransformMatrix[4] + p[2] * TransformMatrix[8] + TransformMatrix[12];
            double y = p[0] * TransformMatrix[1] + p[1] * TransformMatrix[5] + p[2] * TransformMatrix[9] + TransformMatrix[13];
            double z = p[0] * TransformMatrix[2] + p[1] * TransformMatrix[6] + p[2] * TransformMatrix[10] + TransformMatrix[14];

            return new Point3D(x, y, z);
        }

        /// <summary>
        /// Faces is replaced by a new empty list, whereas Points and the index map become null.
        /// </summary>
        public void Dispose()
        {
            if (Points != null)
            {
                Points.Clear();
                Points = null;
            }
            if (Faces != null)
            {
                Faces.Clear();
                Faces = new List<int>();
            }
            if (mPointIndexMap != null)
            {
                mPointIndexMap.Clear();
                mPointIndexMap = null;
            }
        }
    }
}
