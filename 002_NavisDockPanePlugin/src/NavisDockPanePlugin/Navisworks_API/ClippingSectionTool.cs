/*
 * Clips away one side of a plane that passes through a clicked point. While the handle's mouse
 * tool is one of the SECTION modes, mouse moves unproject the cursor into mPoint. The overlay then
 * draws the plane's outline there, plus four edges pushed along the normal, as a box preview. A
 * click picks a point and passes it to the handle together with the normal from
 * CustomTool.GetClippingNormal, then resets the tool. SetPlan chooses the axes, normal and mode
 * for a plane and sends the mode to the global controller; the slice tool also uses the static
 * DrawingRectangle and ConvertPoints.
 */
using System;
using System.Linq;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using Zaldevel;
using SelviZa.CloudWorx;

namespace NavisDockPanePlugin.Navisworks_API
{
    [Plugin("ClippingSection", "ADSK")]
    internal class ClippingSectionTool : CustomTool
    {
        private Plan mClippingPlan;

        
        /// <summary>
        /// Static axes shared by every instance; the constructor and SetPlan overwrite them.
        /// </summary>
        public static Vector3D XAxis;
        public static Vector3D YAxis;
        public static Vector3D Normal;

        public ClippingSectionTool()
        {
            mAperture = 5;
            // Building a tool resets the shared axes to an X normal, with Y and Z as the in-plane
            // axes.
            ClippingSectionTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
            ClippingSectionTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
            ClippingSectionTool.Normal = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
        }

        public override bool MouseDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {
                // The handle measures y from the bottom of the view, so y is flipped.
                PNT3D p = CloudworxBridge.mHandle.PickPoint(x, view.Height - y, mAperture, false);
                // A failed pick changes nothing and leaves the tool active.
                if (p.IsValid())
                {
                    PNT3D normal = CustomTool.GetClippingNormal();

                    // Clips at the picked point against the normal for the handle's current mode,
                    // for example (0,0,-1) for SECTION_Z_BOTTOM.
                    CloudworxBridge.mHandle.ApplyClippingByHalfSpace(p, normal);
                    Reset();

                }
                
                return true;
            }
            return true;
        }
        public virtual void OverlayRenderModel(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            // Every section tool draws a preview here: all their names start with "SECTION".
            if (CloudworxBridge.mHandle.CurrentMouseTool.ToString().StartsWith("SECTION"))
            {
                // A viewSize of 0.25 makes the preview depth a quarter of an outline edge.
                DrawingRectangle(view, graphics, mPoint, 0.25);
            }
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

                if (CloudworxBridge.mHandle.CurrentMouseTool.ToString().StartsWith("SECTION"))
                {
                    // The cursor is unprojected rather than picked, and the result feeds the
                    // overlay preview.
                    mPoint = CloudworxBridge.mHandle.UnProjectPoint(x, view.Height - y);
                    view.RequestDelayedRedraw(ViewRedrawRequests.All);
                }
                
                return true;
            }
            return true;
        }
        public static void DrawingRectangle(Autodesk.Navisworks.Api.View view, Graphics graphics, PNT3D origin, double viewSize)
        {
            // The normal is recomputed from the handle's current mode on each draw and replaces
            // whatever SetPlan stored.
            ClippingSectionTool.Normal = CustomTool.ClippingNormal;
            CornerPoints cornerPoints = CustomTool.GetCornerPoints(origin);
            Point3D first = cornerPoints.p0.ToNavis3D();
            Point3D second = cornerPoints.p1.ToNavis3D();
            // The depth scales with the outline: an edge p0-p1 of length 4 with viewSize 0.25
            // gives a depth of 1, and a viewSize of 0 gives 0.
            double depth = (first - second).Length * viewSize;
            Point3D p0 = cornerPoints.p0.ToNavis3D();
            // Each corner is projected to window coordinates twice: once as it is (v) and once
            // after moving it by depth along the normal (w).
            Point2D v0 = ConvertPoints(view, cornerPoints.p0.ToNavis3D());
            p0 = p0 + ClippingSectionTool.Normal * depth;
            Point2D w0 = ConvertPoints(view, p0);
            Point3D p1 = cornerPoints.p1.ToNavis3D();
            Point2D v1 = ConvertPoints(view, p1);
            p1 = p1 + ClippingSectionTool.Normal * depth;
            Point2D w1 = ConvertPoints(view, p1);
            Point3D p2 = cornerPoints.p2.ToNavis3D();
            Point2D v2 = ConvertPoints(view, p2);
            p2 = p2 + ClippingSectionTool.Normal * depth;
            Point2D w2 = ConvertPoints(view, p2);
            Point3D p3 = cornerPoints.p3.ToNavis3D();
            Point2D v3 = ConvertPoints(view, p3);
            p3 = p3 + ClippingSectionTool.Normal * depth;
            Point2D w3 = ConvertPoints(view, p3);
            graphics.BeginWindowContext();
            graphics.Line(v0, v1);
            graphics.Line(v1, v2);
            graphics.Line(v2, v3);
            graphics.Line(v3, v0);
            // The depth edges are drawn only for a non-zero viewSize; the slice tool passes 0 to
            // get the outline alone.
            if (viewSize != 0.0)
            {
                graphics.Line(v0, w0);
                graphics.Line(v1, w1);
                graphics.Line(v2, w2);
                graphics.Line(v3, w3);
            }
            graphics.EndWindowContext();
        }

        public static Point2D ConvertPoints(Autodesk.Navisworks.Api.View view, Point3D cornerPoint)
        {
            // Only the X and Y of the projection result are kept.
            ProjectionResult result = view.ProjectPoint(cornerPoint, false, false);
            return new Point2D(result.X, result.Y);
        }

        public static void SetPlan(Plan p, bool isPositive)
        {
            // The sign flips the normal for the negative side: ZPlane with isPositive false gives
            // a normal of (-1,0,0) and SECTION_X_LEFT.
            int sign = isPositive ? 1 : -1;

            // For a plan value other than the three checked, the axes stay as they were and
            // SECTION_X_RIGH is sent.
            Zaldevel.MouseToolFlag mouseToolFlag = Zaldevel.MouseToolFlag.SECTION_X_RIGH;
            // YPlane selects a Z normal with the SECTION_Z modes, XPlane a Y normal with the
            // SECTION_Y modes, and ZPlane an X normal.
            if (p == Plan.YPlane)
            {
                ClippingSectionTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
                ClippingSectionTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
                ClippingSectionTool.Normal = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0) * sign;
                mouseToolFlag = (isPositive ? Zaldevel.MouseToolFlag.SECTION_Z_TOP : Zaldevel.MouseToolFlag.SECTION_Z_BOTTOM);
            }
            else if (p == Plan.XPlane)
            {
                ClippingSectionTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
                ClippingSectionTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
                ClippingSectionTool.Normal = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0) * sign;
                mouseToolFlag = (isPositive ? Zaldevel.MouseToolFlag.SECTION_Y_FRONT : Zaldevel.MouseToolFlag.SECTION_Y_BACK);
            }
            else
            {
                if (p == Plan.ZPlane)
                {
                    ClippingSectionTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
                    ClippingSectionTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
                    ClippingSectionTool.Normal = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0) * sign;
                    mouseToolFlag = (isPositive ? Zaldevel.MouseToolFlag.SECTION_X_RIGH : Zaldevel.MouseToolFlag.SECTION_X_LEFT);
                }
            }
            // The mode is sent to the controller only when one exists.
            if (Controller.Global != null)
            {
                Controller.Global.UpdateTool((int)mouseToolFlag);
            }
        }
        protected override void InitializeToolFlag()
        {
            // A newly built section tool starts in the +X section mode.
            mMouseToolFlag = (int) Zaldevel.MouseToolFlag.SECTION_X_RIGH;
        }
    }
}
