using System.Collections.Generic;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

namespace Zaldevel
{
    /// <summary>
    /// Keeps the limit box on show, one box that each show replaces and each hide clears, and
    /// writes its 12 edges, as point pairs, into ScanWorldService.LimitBoxLines for the overlay.
    /// </summary>
    public class LimitBoxEditService
    {
        private static Point3D[] mBox;

        /// <summary>
        /// Shows or hides the box with opposite corners corner1 and corner2 whose edges run along
        /// the axes turned by rotation.
        /// </summary>
        public void OnLimitBoxShow(Point3D corner1, Point3D corner2, Quaternion rotation, bool show)
        {
            Quaternion inverse = new Quaternion(-rotation.A, -rotation.B, -rotation.C, rotation.D);
            Vector3D d = inverse * (corner2 - corner1);
            Vector3D[] axes = { rotation * new Vector3D(d.X, 0, 0), rotation * new Vector3D(0, d.Y, 0), rotation * new Vector3D(0, 0, d.Z) };
            Point3D[] corners = new Point3D[8];
            for (int i = 0; i < 8; i++)
            {
                Point3D c = corner1;
                for (int k = 0; k < 3; k++)
                    if ((i & (1 << k)) != 0) c = c + axes[k];
                corners[i] = c;
            }
            mBox = show ? corners : null;
            Update();
        }

        /// <summary>
        /// The axis-aligned box between two points.
        /// </summary>
        public void OnLimitBoxShow(PNT3D corner1, PNT3D corner2, bool show)
        {
            OnLimitBoxShow(CloudworxHandle.ToPoint3D(corner1), CloudworxHandle.ToPoint3D(corner2), new Quaternion(), show);
        }

        public void OnLimitBoxHideAll()
        {
            mBox = null;
            Update();
        }

        private static void Update()
        {
            List<Point3D> lines = new List<Point3D>();
            for (int i = 0; mBox != null && i < 8; i++)
                for (int k = 0; k < 3; k++)
                    if ((i & (1 << k)) == 0)
                    {
                        lines.Add(mBox[i]);
                        lines.Add(mBox[i | (1 << k)]);
                    }
            ScanWorldService.LimitBoxLines = lines;
        }
    }
}
