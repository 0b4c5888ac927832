using System.Collections.Generic;
using System.Linq;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

namespace Zaldevel
{
    /// <summary>
    /// Keeps the limit boxes on show, the engine's and the tool's preview, and writes their 12
    /// edges each, as point pairs, into ScanWorldService.LimitBoxLines for the overlay.
    /// </summary>
    public class LimitBoxEditService
    {
        private static readonly List<Point3D[]> mBoxes = new List<Point3D[]>();
        private static Point3D[] mPreview;

        /// <summary>
        /// Shows or hides the box with opposite corners corner1 and corner2 whose edges run along
        /// the axes turned by rotation: the engine's boxes, each shown and hidden by its corners.
        /// </summary>
        public void OnLimitBoxShow(Point3D corner1, Point3D corner2, Quaternion rotation, bool show)
        {
            Point3D[] corners = Corners(corner1, corner2, rotation);
            mBoxes.RemoveAll(b => b[0].DistanceTo(corners[0]) < 1e-9 && b[7].DistanceTo(corners[7]) < 1e-9);
            if (show) mBoxes.Add(corners);
            Update();
        }

        private static Point3D[] Corners(Point3D corner1, Point3D corner2, Quaternion rotation)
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
            return corners;
        }

        /// <summary>
        /// The tool's preview, the axis-aligned box between two points: one box that each show
        /// replaces and each hide clears.
        /// </summary>
        public void OnLimitBoxShow(PNT3D corner1, PNT3D corner2, bool show)
        {
            mPreview = show ? Corners(CloudworxHandle.ToPoint3D(corner1), CloudworxHandle.ToPoint3D(corner2), new Quaternion()) : null;
            Update();
        }

        public void OnLimitBoxHideAll()
        {
            mBoxes.Clear();
            Update();
        }

        private static void Update()
        {
            List<Point3D> lines = new List<Point3D>();
            foreach (Point3D[] c in mBoxes.Concat(new[] { mPreview }).Where(b => b != null))
                for (int i = 0; i < 8; i++)
                    for (int k = 0; k < 3; k++)
                        if ((i & (1 << k)) == 0)
                        {
                            lines.Add(c[i]);
                            lines.Add(c[i | (1 << k)]);
                        }
            ScanWorldService.LimitBoxLines = lines;
        }
    }
}
