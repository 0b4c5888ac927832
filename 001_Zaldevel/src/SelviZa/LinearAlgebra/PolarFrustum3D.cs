using System;
using System.Collections.Generic;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A scanner's field of view: the points whose polar coordinates (horizontal angle, vertical
    /// angle in radians, range) lie in the box [polarMin, polarMax] of the scanner frame, placed
    /// in the world by rotation and translation. With yUp the scanner's up axis is Y, else Z.
    /// </summary>
    public class PolarFrustum3D
    {
        private const int ArcSegments = 8;
        private readonly Point3D mMin;
        private readonly Point3D mMax;
        private readonly Point3D mTranslation;
        private readonly Quaternion mRotation;
        private readonly bool mYUp;

        public PolarFrustum3D(Point3D polarMin, Point3D polarMax, Point3D translation, Quaternion rotation, bool yUp)
        {
            mMin = polarMin;
            mMax = polarMax;
            mTranslation = translation;
            mRotation = rotation;
            mYUp = yUp;
        }

        /// <summary>
        /// World position of the polar coordinates (h, v, range).
        /// </summary>
        private Point3D ToWorld(double h, double v, double range)
        {
            double horizontal = range * Math.Cos(v);
            double up = range * Math.Sin(v);
            Vector3D local = mYUp
                ? new Vector3D(horizontal * Math.Cos(h), up, -horizontal * Math.Sin(h))
                : new Vector3D(horizontal * Math.Cos(h), horizontal * Math.Sin(h), up);
            return mTranslation + mRotation * local;
        }

        /// <summary>
        /// The outline at one range: a closed polyline along the four borders of the angle range.
        /// </summary>
        private Point3D[] Outline(double range)
        {
            List<Point3D> points = new List<Point3D>();
            for (int i = 0; i < ArcSegments; i++)
                points.Add(ToWorld(mMin.X + (mMax.X - mMin.X) * i / ArcSegments, mMin.Y, range));
            for (int i = 0; i < ArcSegments; i++)
                points.Add(ToWorld(mMax.X, mMin.Y + (mMax.Y - mMin.Y) * i / ArcSegments, range));
            for (int i = 0; i < ArcSegments; i++)
                points.Add(ToWorld(mMax.X - (mMax.X - mMin.X) * i / ArcSegments, mMax.Y, range));
            for (int i = 0; i <= ArcSegments; i++)
                points.Add(ToWorld(mMin.X, mMax.Y - (mMax.Y - mMin.Y) * i / ArcSegments, range));
            return points.ToArray();
        }

        /// <summary>
        /// The polylines that draw the frustum: the far outline, the near outline when the near
        /// range is above zero, and the four corner edges from the near range (the scanner when
        /// it is zero) to the far range.
        /// </summary>
        public IList<Point3D[]> DumpPoint()
        {
            List<Point3D[]> lines = new List<Point3D[]>();
            lines.Add(Outline(mMax.Z));
            if (mMin.Z > 0)
                lines.Add(Outline(mMin.Z));
            foreach (double h in new[] { mMin.X, mMax.X })
                foreach (double v in new[] { mMin.Y, mMax.Y })
                    lines.Add(new[] { ToWorld(h, v, mMin.Z), ToWorld(h, v, mMax.Z) });
            return lines;
        }
    }
}
