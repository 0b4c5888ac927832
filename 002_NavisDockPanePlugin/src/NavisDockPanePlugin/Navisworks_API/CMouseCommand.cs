/*
 * Tracks a point-cloud point under the cursor and marks it in the view. Each mouse move or click
 * inside the view asks the shared handle for a point near the cursor, stores it with the screen
 * position, and requests a redraw. The overlay pass then draws a red circle at that position and,
 * if an override turns it on, a small cube at the point in model space. mLastX of -1 means there
 * is no valid point, and Reset also puts the handle back in selection mode.
 */
using System;
using System.Linq;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using SelviZa.CloudWorx;

namespace NavisDockPanePlugin.Navisworks_API {
    [Plugin("SmartPickTool", "ADSK")]
    class CMouseCommand : ToolPlugin {
        /// <summary>
        /// Last point returned by the handle; it is replaced on every move or click, including by a
        /// failed pick.
        /// </summary>
        protected PNT3D mPickPoint;
        protected int mAperture;
        /// <summary>
        /// Screen position of the last valid pick, with y measured from the top; -1 when there is
        /// none.
        /// </summary>
        protected int mLastX, mLastY;

        public CMouseCommand()
        {
            mAperture = 5;
            mLastX = -1;
            mLastY = -1;
        }

        public override bool MouseDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {

                // The handle takes y from the bottom, so a click at y=100 in a 600-high view is
                // picked at 500.
                y = view.Height - y;
                mPickPoint = CloudworxBridge.mHandle.PickPoint(x, y, mAperture, false);
                if (mPickPoint.IsValid())
                {
                    mLastX = x;

                    // Flips y back so the circle is drawn at the clicked position: 600 - 500 =
                    // 100.
                    mLastY = view.Height - y;
                    view.RequestDelayedRedraw(ViewRedrawRequests.All);
                    return true;
                }
                else
                {
                    // Only mLastX is reset, because HasPoint and the overlay test just that field.
                    mLastX = -1;
                    return false;
                }
            }
            return false;
        }

        public virtual void OverlayRenderModel(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            if (mLastX != -1 && mPickPoint.IsValid())
            {
                if (this.ShowCircle())
                {
                    graphics.Color(Autodesk.Navisworks.Api.Color.Red, 0.7);
                    graphics.BeginWindowContext();
                    graphics.Circle(new Autodesk.Navisworks.Api.Point2D(mLastX, mLastY), 5.0, false);
                    graphics.EndWindowContext();
                }

                if (this.ShowCube())
                {
                    PNT3D adjusted = CloudworxBridge.mHandle.ToCadUnit(ref mPickPoint);
                    // A cube of side 0.2 centred on the converted point: its corner sits 0.1 below
                    // the point on each axis, and it has sides of 0.2 along x, y and z.
                    Autodesk.Navisworks.Api.Point3D corner = new Autodesk.Navisworks.Api.Point3D(adjusted.x - 0.1, adjusted.y - 0.1, adjusted.z - 0.1);
                    Autodesk.Navisworks.Api.Vector3D xSide = new Autodesk.Navisworks.Api.Vector3D(0.2, 0, 0);
                    Autodesk.Navisworks.Api.Vector3D ySide = new Autodesk.Navisworks.Api.Vector3D(0, 0.2, 0);
                    Autodesk.Navisworks.Api.Vector3D zSide = new Autodesk.Navisworks.Api.Vector3D(0, 0, 0.2);
                    graphics.BeginModelContext();
                    graphics.Cuboid(corner, xSide, ySide, zSide, true);
                    graphics.EndModelContext();
                }
            }
        }

        public override void OverlayRender(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            // The drawing is done in the virtual OverlayRenderModel so that a derived tool can
            // replace it.
            this.OverlayRenderModel(view, graphics);
        }


        public override bool MouseMove(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {
                // Only the y sent to the handle is flipped; the stored mLastY stays measured from
                // the top.
                mPickPoint = CloudworxBridge.mHandle.PickPoint(x, view.Height - y, mAperture, false);
                if (mPickPoint.IsValid())
                {
                    mLastX = x;
                    mLastY = y;
                    view.RequestDelayedRedraw(ViewRedrawRequests.All);
                    return true;
                }
                else
                {
                    mLastX = -1;
                    return false;
                }
            }
            return false;
        }

        public override Autodesk.Navisworks.Api.Cursor GetCursor(Autodesk.Navisworks.Api.View view, KeyModifiers modifier)
        {
            return Cursor.Cross;
        }
        /// <summary>
        /// Overlay switches for derived tools; by default the circle is drawn and the cube is not.
        /// </summary>
        public virtual bool ShowCircle() { return true; }
        public virtual bool ShowText() { return false; }
        public virtual bool ShowCube() { return false; }

        public void Reset()
        {
            // Clears the handle's mode as well as this tool's point and position.
            CloudworxBridge.mHandle.CurrentMouseTool = Zaldevel.MouseToolFlag.NONE;
            CloudworxBridge.mHandle.SetSelectMode();
            mPickPoint = new PNT3D();
            mLastX = -1;
            mLastY = -1;
        }

        public bool HasPoint()
        {
            return mLastX != -1;
        }

        public PNT3D GetPickPoint()
        {
            return mPickPoint;
        }
    }

}
