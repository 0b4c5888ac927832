/*
 * Keeps a static registry of scanner frustums and draws them, together with highlighted points and
 * limit-box lines, as an overlay on each redraw. Add stores a frustum under FovEntity.Name,
 * replacing any entry with the same name. Remove and RemoveAll hide the Navisworks node with that
 * name and drop the entry. OverlayRenderModel draws everything inside one model context. The two
 * align methods edit a copy of the current viewpoint and push it back through the global handle.
 */
using Autodesk.Navisworks.Api;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Quaternion = SelviZa.LinearAlgebra.Quaternion;

namespace Zaldevel
{
    public class ScanWorldService
    {
        // CrScan.dll에서 호출되는 넘들.
        public static IList<Point3D> LimitBoxLines;

        // CrViewer.dll에서만 사용됨.
        public static void OnAlignToScanner(Point3D origin, Quaternion quaternion, double fov)
        {
            // Each access below goes through the global handle, so nothing is done before that
            // handle exists.
            if (StaticUtility.GlobalCWorxHnd == null) return;
            // Passing false returns a copy that can be edited and then applied with SetView.
            Viewpoint v = StaticUtility.GlobalCWorxHnd.GetCurrentViewPoint(false);
            // The quaternion's vector part is passed as x, y, z and its scalar part is passed
            // last, as w.
            v.Rotation = new Rotation3D(quaternion.Uvw.X, quaternion.Uvw.Y, quaternion.Uvw.Z, quaternion.Scalar);
            v.Position = new Autodesk.Navisworks.Api.Point3D(origin.X, origin.Y, origin.Z);
            v.Projection = ViewpointProjection.Perspective;
            StaticUtility.GlobalCWorxHnd.SetView(v);
            StaticUtility.GlobalCWorxHnd.SyncCamera(0,0); // 카메라의 변경값을 리셋시키기 위함.
        }
        /// <summary>
        /// 여전히 CrViewer.dll에서만 호출됨.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="up"></param>
        public static void OnAlignView(Point3D direction, Point3D up)
        {
            if (StaticUtility.GlobalCWorxHnd == null) return;
            StaticUtility.GlobalCWorxHnd.CameraOff(); // 카메라를 사용하지 않음으로 바꾼다. 이상한 현상이 발견되어짐. 스캔으로 뷰 할 때 뷰가 이상해짐.
            Viewpoint v = StaticUtility.GlobalCWorxHnd.GetCurrentViewPoint(false);
            v.Projection = ViewpointProjection.Orthographic; // 뷰를 해당 Vector로 움직 일때 perspective와 ortho와 처리가 달라서 반드시 뷰를 움직일 때는 ortho로 변경 시켜 줘야만 됨.
            v.AlignUp(new Autodesk.Navisworks.Api.Vector3D(up.X, up.Y, up.Z)); // 원버전 2146
            v.AlignDirection(new Autodesk.Navisworks.Api.Vector3D(direction.X, direction.Y, direction.Z)); // 원버전 125
            StaticUtility.GlobalCWorxHnd.SetView(v);
            // ZoomAll runs after the new orientation is applied, so the whole model is fitted from
            // the new direction.
            StaticUtility.GlobalCWorxHnd.NWApplication.ZoomAll();
        }

        /// <summary>
        /// Returns false when the name contains "Cyrax" together with "2500" or "2400", or contains
        /// both "HDS" and "2500". For example, "Cyrax 2500" gives false, while "Cyrax 6000" or an
        /// unrelated name gives true. The name must not be null.
        /// </summary>
        static bool IsDefaultScannerUpVecZAxis(string name)
        {
            // 2500, 2400 
            if (!(!name.Contains("Cyrax") || (!name.Contains("2500") && !name.Contains("2400"))) || name.Contains("HDS") && name.Contains("2500"))
                return false;

            return true;
        }

        // 모델을 clear 시킬 때(다른 모델을 로딩할 때 현재 로딩한 모델을 clear해 줌.) 호출됨.
        public static void RemoveAll()
        {
            // The global handle is used without a null check here. Clearing happens after the loop
            // because a dictionary cannot change while it is being enumerated.
            foreach (var pair in nodes)
            {
                StaticUtility.GlobalCWorxHnd.NWApplication.VisibleByNodeName(pair.Key, false);
            }
            nodes.Clear();
        }

        /// <summary>
        /// Keyed by FovEntity.Name, so two entities with the same rounded values share one entry.
        /// </summary>
        private static IDictionary<string, PolarFrustum3D> nodes = new Dictionary<string, PolarFrustum3D>();

        // 스캐너 위치에 그려질 피라미드를 등록함.
        public static void Add(FovEntity fov)
        {
            // Assigning through the indexer overwrites an existing key instead of throwing.
            nodes[fov.Name()] = fov.GetFrustum();
        }


        public static void Remove(FovEntity fov)
        {
            StaticUtility.GlobalCWorxHnd.NWApplication.VisibleByNodeName(fov.Name(), false);
            // Removing a key that is absent just returns false, so removing twice does no harm.
            nodes.Remove(fov.Name());
        }

        // 피라미드 그려줌. 화면 업데이트 때 불리는 부분.
        public static void OverlayRenderModel(View view, Graphics graphics)
        {
            if (nodes == null) return;
            // OverlayRenderClashPoints dereferences the handle, so drawing stops here when the
            // handle is absent.
            if (StaticUtility.GlobalCWorxHnd == null) return;
            graphics.BeginModelContext();
            OverlayRenderClashPoints(view, graphics);
            foreach (var pair in nodes)
            {
                PolarFrustum3D frustum = pair.Value;
                if (frustum != null)
                {
                    graphics.LineWidth(1);
                    graphics.Color(Autodesk.Navisworks.Api.Color.Green, 0.5); // 네비스웍스에서 카메라를 그릴 때 사용했던 칼라.
                    // Each array is drawn as its own open polyline, point by point.
                    IList<Point3D[]> listPt = frustum.DumpPoint();
                    for (int n = 0; n < listPt.Count; ++n)
                    {
                        Point3D[] pt = listPt[n];
                        Point3DList polyline = new Point3DList();
                        for (int i = 0; i < pt.Length; i++)
                        {
                            Autodesk.Navisworks.Api.Point3D p = new Autodesk.Navisworks.Api.Point3D(pt[i].X, pt[i].Y, pt[i].Z);
                            polyline.Add(p);
                        }
                        graphics.Polyline3D(polyline);
                    }
                }
            }
            OverlayRenderLimitBox(view, graphics);
            graphics.EndModelContext();
        }
        public static void OverlayRenderLimitBox(View view, Graphics graphics)
        {
            graphics.LineWidth(1);
            // Limit-box lines are drawn in opaque yellow, unlike the frustums, which use
            // half-transparent green.
            graphics.Color(Autodesk.Navisworks.Api.Color.FromByteRGB(255, 255, 0), 1);
            if (LimitBoxLines != null)
            {
                // The list is read in pairs, (0,1), (2,3) and so on, with each pair forming one
                // segment, so it must hold an even count.
                for (int i = 0; i < LimitBoxLines.Count; i += 2)
                {
                    Autodesk.Navisworks.Api.Point3D p0 = new Autodesk.Navisworks.Api.Point3D(LimitBoxLines[i].X, LimitBoxLines[i].Y, LimitBoxLines[i].Z);
                    Autodesk.Navisworks.Api.Point3D p1 = new Autodesk.Navisworks.Api.Point3D(LimitBoxLines[i + 1].X, LimitBoxLines[i + 1].Y, LimitBoxLines[i + 1].Z);
                    graphics.Line(p0, p1);
                }
            }
        }
        // 스캔 후 나온 포인터의 Overlay
        public static void OverlayRenderClashPoints(View view, Graphics graphics)
        {
            IList<Point3D> Hilits = StaticUtility.GlobalCWorxHnd.HilitPoints; // 포인트 클라우드 hilite된 3차원 벡터를 담고 있음.
            System.Drawing.Color c = StaticUtility.GlobalCWorxHnd.mHighLightOption.PointColor;
            graphics.LineWidth(5);
            // Byte channels are scaled to 0–1, and alpha becomes the opacity. For example, A=128
            // gives about 0.502.
            graphics.Color(new Autodesk.Navisworks.Api.Color(c.R / 255.0, c.G / 255.0, c.B / 255.0), c.A / 255.0);
            double r = 0.005;
            // The 0.005 m tick length is converted to document units by dividing by the
            // metres-per-unit scale. In a millimetre document the scale is 0.001, so r becomes 5.
            NavisworksApplication.ToCad(ref r);
            if (Hilits != null)
            {
                for (int i = 0; i < Hilits.Count; i++)
                {
                    Autodesk.Navisworks.Api.Point3D center = new Autodesk.Navisworks.Api.Point3D(Hilits[i].X, Hilits[i].Y, Hilits[i].Z);
                    // Point 1: Center, Point 2: Center Plus Up Vector
                    Autodesk.Navisworks.Api.Point3D end = new Autodesk.Navisworks.Api.Point3D(Hilits[i].X, Hilits[i].Y, Hilits[i].Z + r);
                    graphics.Point(center);
                    // When enabled, each point gets a short vertical tick of length r above it.
                    if (StaticUtility.GlobalCWorxHnd.mHighLightOption.IsDrawLine)
                    {
                        graphics.Line(center, end);
                    }
                }
            }
        }
    }
}
