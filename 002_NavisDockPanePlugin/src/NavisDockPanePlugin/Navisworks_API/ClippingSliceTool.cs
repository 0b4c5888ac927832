/*
 * Clips the point cloud using two clicked points and an axis normal. While the handle's mouse tool
 * is a SLICE mode, mouse moves unproject the cursor into mPoint. The overlay then draws the plane
 * outline there, and also at the first picked point once there is one. Each valid click is added
 * to mPickPoints; the second sends both points and the normal to the handle, and Reset clears the
 * list. SetPlan chooses the axes and SLICE mode for a plane and sends the mode to the global
 * controller, and the outline drawing comes from ClippingSectionTool.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using Zaldevel;
using SelviZa.CloudWorx;

namespace NavisDockPanePlugin.Navisworks_API
{
    [Plugin("ClippingSlice", "ADSK")]
    class ClippingSliceTool : CustomTool
    {
        /// <summary>
        /// Static axes shared by every slice tool and kept apart from the section tool's axes.
        /// </summary>
        public static Autodesk.Navisworks.Api.Vector3D XAxis;
        public static Autodesk.Navisworks.Api.Vector3D YAxis;
        public static Autodesk.Navisworks.Api.Vector3D Normal;

        public ClippingSliceTool()
        {
            mAperture = 5;

            // Building a tool resets the shared axes to an X normal, with Y and Z as the in-plane
            // axes.
            ClippingSliceTool.XAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 1.0, 0.0);
            ClippingSliceTool.YAxis = new Autodesk.Navisworks.Api.Vector3D(0.0, 0.0, 1.0);
            ClippingSliceTool.Normal = new Autodesk.Navisworks.Api.Vector3D(1.0, 0.0, 0.0);
            // Replaces the list the base constructor created, so each tool starts with no picks.
            mPickPoints = new List<PNT3D>();
        }

        public override bool MouseDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {
                // The handle measures y from the bottom of the view, so y is flipped.
                PNT3D p = CloudworxBridge.mHandle.PickPoint(x, view.Height - y, mAperture, false);

                if (p.IsValid())
                {
                    // Only valid picks are stored, so a miss does not count as one of the two
                    // clicks.
                    mPickPoints.Add(p);
                    // The second valid click completes the slice.
                    if (mPickPoints.Count >= 2)
                    {
                        // The order of the two points is passed through unchanged, with the first
                        // click first.
                        CloudworxBridge.mHandle.ApplyClipping(mPickPoints[0], mPickPoints[1], CustomTool.GetClippingNormal());
                        Reset();

                    }
                    
                }
                return true;
            }
            return true;
        }
        public virtual void OverlayRenderModel(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            if (CloudworxBridge.mHandle.CurrentMouseTool.ToString().StartsWith("SLICE") && mPoint.IsValid())
            {
                // A viewSize of 0 draws the outline only, with no depth edges.
                ClippingSectionTool.DrawingRectangle(view, graphics, mPoint, 0.0);
                if (mPickPoints.Count > 0)
                {
                    // After the first click, that plane is drawn too, so both planes show while
                    // the second point is placed.
                    ClippingSectionTool.DrawingRectangle(view, graphics, mPickPoints[0], 0.0);
                }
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
                if (CloudworxBridge.mHandle.CurrentMouseTool.ToString().StartsWith("SLICE"))
                {
                    // This is only the hover point for the preview; clicks still go through
                    // PickPoint.
                    mPoint = CloudworxBridge.mHandle.UnProjectPoint(x, view.Height - y);
                    view.RequestDelayedRedraw(ViewRedrawRequests.All);
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Draws the plane outline for a Navisworks point: it converts the point to PNT3D, gets the
        /// corners from CustomTool and draws the four projected edges.
        /// </summary>
        private void DrawingRectangle(View view, Graphics graphics, Point3D origin)
        {
            ClippingSliceTool.Normal = CustomTool.ClippingNormal;
            PNT3D originPoint = new PNT3D(origin.X, origin.Y, origin.Z);
            CustomTool.CornerPoints cornerPoints = CustomTool.GetCornerPoints(originPoint);
            Point2D s0 = ClippingSectionTool.ConvertPoints(view, cornerPoints.p0.ToNavis3D());
            Point2D s1 = ClippingSectionTool.ConvertPoints(view, cornerPoints.p1.ToNavis3D());
            Point2D s2 = ClippingSectionTool.ConvertPoints(view, cornerPoints.p2.ToNavis3D());
            Point2D s3 = ClippingSectionTool.ConvertPoints(view, cornerPoints.p3.ToNavis3D());
            graphics.BeginWindowContext();
            graphics.Line(s0, s1);
            graphics.Line(s1, s2);
            graphics.Line(s2, s3);
            graphics.Line(s3, s0);
            graphics.EndWindowContext();
        }
        
        /// <summary>
        /// Uses the same plane mapping as ClippingSectionTool.SetPlan, but with no sign. YPlane
        /// gives a Z normal and SLICE_ZAXIS, and XPlane gives a Y normal and SLICE_YAXIS. ZPlane
        /// gives an X normal; any other value leaves the axes as they were, and both send
        /// SLICE_XAXIS.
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
            // The mode is sent to the controller only when one exists.
            if (Controller.Global != null)
            {
                Controller.Global.UpdateTool((int)mouseToolFlag);
            }
        }
        protected override void InitializeToolFlag()
        {
            // A newly built slice tool starts on the X-axis slice.
            mMouseToolFlag = (int)Zaldevel.MouseToolFlag.SLICE_XAXIS;
        }
    }
}
