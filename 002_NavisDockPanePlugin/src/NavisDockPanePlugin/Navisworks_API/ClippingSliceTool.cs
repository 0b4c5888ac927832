using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using Zaldevel;
using SelviZa.CloudWorx;

namespace NavisDockPanePlugin.Navisworks_API
{
    /// <summary>
    /// A slice keeps the points between two parallel planes. The first click fixes one plane and
    /// the second click applies the clip.
    /// </summary>
    [Plugin("ClippingSlice", "ADSK")]
    class ClippingSliceTool : CustomTool
    {
        public static Autodesk.Navisworks.Api.Vector3D XAxis;
        public static Autodesk.Navisworks.Api.Vector3D YAxis;
        public static Autodesk.Navisworks.Api.Vector3D Normal;

        public ClippingSliceTool()
        {
            a_peature = 5;

            ClippingSliceTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
            ClippingSliceTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
            ClippingSliceTool.Normal = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
            mPickPoints = new List<PNT3D>();
        }

        public override bool MouseDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {

                int aperture = a_peature;
                int yexp = view.Height - y;
                PNT3D p = CloudworxBridge.mHandle.PickPoint(x, yexp, aperture, false);

                if (p.IsValid())
                {
                    mPickPoints.Add(p);
                    int count = mPickPoints.Count;
                    // Clipping happens on the second valid pick, and Reset clears the list, so it
                    // never holds more than two points.
                    if (count >= 2)
                    {
                        PNT3D pnt1, pnt2, normal;
                        normal = CustomTool.GetClippingNormal();

                        // The order of the two points is passed through unchanged, with the first
                        // click as pnt1.
                        pnt2 = mPickPoints[1] ;
                        pnt1 = mPickPoints[0];
                        CloudworxBridge.mHandle.ApplyClipping(pnt1, pnt2, normal);
                        Reset();

                    }
                    
                }
                return true;
            }
            GC.KeepAlive(this);
            return true;
        }
        public virtual void OverlayRenderModel(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            PNT3D point3D;
            string pattern = "SLICE";
            // The preview is drawn only after the cursor has unprojected a valid point. Slices use
            // a viewSize of 0, so they draw flat outlines only.
            if ((CloudworxBridge.mHandle.CurrentMouseTool.ToString().StartsWith(pattern) && mPoint.IsValid()))
            {
                ClippingSectionTool.DrawingRectangle(view, graphics, mPoint, 0.0);
                if (mPickPoints.Count > 0)
                {
                    // The fixed first plane is drawn next to the moving one so the user can see
                    // the slab that the second click will keep.
                    point3D = mPickPoints[0];
                    ClippingSectionTool.DrawingRectangle(view, graphics, point3D, 0.0);
                }
            }
            GC.KeepAlive(this);
        }

        public override void OverlayRender(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            this.OverlayRenderModel(view, graphics);
        }



        public override bool MouseMove(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {
                FocusOnView();
                PNT3D point3D;
                string pattern = "SLICE";
                    if (CloudworxBridge.mHandle.CurrentMouseTool.ToString().StartsWith(pattern))
                    {
                        int yexp = view.Height-y;
                        point3D = CloudworxBridge.mHandle.UnProjectPoint(x, yexp);
                        mPoint = point3D;
                        view.RequestDelayedRedraw(ViewRedrawRequests.All);
                    }
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
                return true;
        }
        private void DrawingRectangle(View view, Graphics graphics, Point3D origin)
        {
            ClippingSliceTool.Normal = CustomTool.ClippingNormal;
            PNT3D originPoint = new PNT3D(origin.X, origin.Y, origin.Z);
            CustomTool.CornerPoints cornerPoints = CustomTool.GetCornerPoints(originPoint);
            Point3D p = cornerPoints.p0.ToNavis3D();
            ProjectionResult q = view.ProjectPoint(p, false, false);
            double v2 = q.Y;
            Point2D v3 = new Point2D(q.X, v2);
            p = cornerPoints.p1.ToNavis3D();
            ProjectionResult projectionResult = view.ProjectPoint(p, false, false);
            double v4 = projectionResult.Y;
            Point2D v5 = new Point2D(projectionResult.X, v4);
            p = cornerPoints.p2.ToNavis3D();
            ProjectionResult projectionResult2 = view.ProjectPoint(p, false, false);
            double v6 = projectionResult2.Y;
            Point2D v7 = new Point2D(projectionResult2.X, v6);
            p = cornerPoints.p3.ToNavis3D();
            ProjectionResult projectionResult3 = view.ProjectPoint(p, false, false);
            double v8 = projectionResult3.Y;
            Point2D v9 = new Point2D(projectionResult3.X, v8);
            graphics.BeginWindowContext();
            graphics.Line(v3, v5);
            graphics.Line(v5, v7);
            graphics.Line(v7, v9);
            graphics.Line(v9, v3);
            graphics.EndWindowContext();
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// This uses the same plan-to-axis mapping as ClippingSectionTool.SetPlan, with YPlane
        /// giving ZSLICE and XPlane giving YSLICE. Any other value keeps XSLICE.
        /// </summary>
        public static void SetPlan(Plan plan)
        {
            Zaldevel.MouseToolFlag mouseToolFlag = Zaldevel.MouseToolFlag.SLICE_XAXIS;
            if (plan == Plan.YPlane)
            {
                ClippingSliceTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
                ClippingSliceTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
                ClippingSliceTool.Normal = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
                mouseToolFlag = Zaldevel.MouseToolFlag.SLICE_ZAXIS;
            }
            else if (plan == Plan.XPlane)
            {
                ClippingSliceTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
                ClippingSliceTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
                ClippingSliceTool.Normal = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
                mouseToolFlag = Zaldevel.MouseToolFlag.SLICE_YAXIS;
            }
            else
            {
                if (plan == Plan.ZPlane)
                {
                    ClippingSliceTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
                    ClippingSliceTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
                    ClippingSliceTool.Normal = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
                    mouseToolFlag = Zaldevel.MouseToolFlag.SLICE_XAXIS;
                }
            }
            if (Controller.Global != null)
            {
                Controller.Global.UpdateTool((int)mouseToolFlag);
            }
        }
        protected override void InitializeToolFlag()
        {
            mMouseToolFlag = (int)Zaldevel.MouseToolFlag.SLICE_XAXIS;
        }
    }
}
