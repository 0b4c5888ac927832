/*
 * Serves as the abstract base for the clipping tools and holds what they share. Its constructor
 * creates the holder for the view's window handle and runs Initialize. Initialize clears the
 * picks, sets the aperture, asks the derived tool for its mode flag, and makes this tool the
 * global controller's current tool. GetClippingNormal turns the handle's current mouse tool into
 * the axis normal that drawing and clipping use. Escape and Reset put the handle back in selection
 * mode, and FocusOnView gives the view window keyboard focus.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using Zaldevel;
using SelviZa.CloudWorx;
using NavisDockPanePlugin.Navisworks_API;

namespace NavisDockPanePlugin.Navisworks_API
{
    [Plugin("CustomTool", "ADSK")]
    abstract partial class CustomTool : ToolPlugin
    {
        private partial class Impl
        {
            /// <summary>
            /// Window handle of the view; zero until RefreshViewHandle sets it.
            /// </summary>
            public IntPtr mViewHandle;
            public Impl()
            {
                mViewHandle = IntPtr.Zero;
            }
        }
        Impl mpImpl;
        protected PNT3D mPoint;
        protected int mAperture;
        /// <summary>
        /// Points picked so far; the slice tool uses the first two.
        /// </summary>
        protected List<PNT3D> mPickPoints;
        /// <summary>
        /// Mode number set by the derived tool in InitializeToolFlag; ToolFlag reads it.
        /// </summary>
        protected int mMouseToolFlag;
        public static Autodesk.Navisworks.Api.Vector3D ClippingNormal
        {
            get
            {
                PNT3D normal = GetClippingNormal();
                // The same normal as a Navisworks vector, for example (0,-1,0) when the mode is
                // SECTION_Y_BACK.
                return new Autodesk.Navisworks.Api.Vector3D(normal.x, normal.y, normal.z);
            }
        }
        public int ToolFlag
        {
            get { return mMouseToolFlag; }
        }
        
        /// <summary>
        /// Runs inside the base constructor, before the derived constructor body, so an override
        /// cannot rely on fields that body sets.
        /// </summary>
        protected abstract void InitializeToolFlag();

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        public CustomTool()
        {
            mpImpl = new Impl();
            Initialize();
        }

        public class CornerPoints {
            public PNT3D p0;
            public PNT3D p1;
            public PNT3D p2;
            public PNT3D p3;
        }

        public void Initialize()
        {
            mPickPoints = new List<PNT3D>();
            mAperture = 5;
            mPoint = new PNT3D();
            InitializeToolFlag();
            // Each new tool registers itself as the controller's current tool; Controller.Global
            // must be non-null at this point.
            Controller.Global.CurrentTool = this;
            mpImpl.mViewHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Maps the handle's current mouse tool to an axis normal. Any tool that is not a slice or
        /// section, NONE included, falls back to +X.
        /// </summary>
        public static PNT3D GetClippingNormal()
        {
            PNT3D normal, Y, Z;
            PNT3D X = new PNT3D(1, 0, 0);
            Y = new PNT3D(0, 1, 0);
            Z = new PNT3D(0, 0, 1);
            switch (CloudworxBridge.mHandle.CurrentMouseTool)
            {
                case Zaldevel.MouseToolFlag.SLICE_XAXIS:
                case Zaldevel.MouseToolFlag.SECTION_X_RIGH:
                default:
                    normal = X;
                    break;
                case Zaldevel.MouseToolFlag.SLICE_YAXIS:
                case Zaldevel.MouseToolFlag.SECTION_Y_FRONT:
                    normal = Y;
                    break;
                case Zaldevel.MouseToolFlag.SLICE_ZAXIS:
                case Zaldevel.MouseToolFlag.SECTION_Z_TOP:
                    normal = Z;
                    break;
                case Zaldevel.MouseToolFlag.SECTION_X_LEFT:
                    normal = -X;
                    break;
                case Zaldevel.MouseToolFlag.SECTION_Y_BACK:
                    normal = -Y;
                    break;
                case Zaldevel.MouseToolFlag.SECTION_Z_BOTTOM:
                    normal = -Z;
                    break;
            }
            return normal;
        }

        public override Autodesk.Navisworks.Api.Cursor GetCursor(Autodesk.Navisworks.Api.View view, KeyModifiers modifier)
        {
            return Cursor.Cross;
        }

        

        public override bool KeyDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifier, ushort key, double timeOffset)
        {
            // Escape cancels the tool and goes back to selection before the base handler runs.
            if (key == (ushort)System.Windows.Forms.Keys.Escape)
            {
                CloudworxBridge.mHandle.CurrentMouseTool = Zaldevel.MouseToolFlag.NONE;
                CloudworxBridge.mHandle.SetSelectMode();
                Reset();
            }
            return base.KeyDown(view, modifier, key, timeOffset);
        }

        public virtual void Reset()
        {
            
            // While the controller is updating to a nonzero tool, the handle's mode is kept;
            // otherwise the handle goes back to NONE and selection mode.
            if ((!Controller.Global.Updating || Controller.Global.CurrentToolFlag == 0))
            {
                CloudworxBridge.mHandle.CurrentMouseTool = Zaldevel.MouseToolFlag.NONE;
                CloudworxBridge.mHandle.SetSelectMode();
            }
            // The point and picks are cleared in every case.
            mPoint = new PNT3D();
            mPickPoints.Clear();

        }

        protected virtual PNT3D GetPoint(int x, int y, bool isPick)
        {
            // x and y go to the handle unchanged, with no flip of y.
            return CloudworxBridge.mHandle.PickPoint(x, y, mAperture, false);
        }

        protected void FocusOnView()
        {
            // Uses the cached handle, or refreshes it once when it is zero; if it is still zero,
            // nothing gets focus.
            if (mpImpl != null)
            {
                if (mpImpl.mViewHandle != IntPtr.Zero)
                {
                    SetFocus(mpImpl.mViewHandle);
                }
                else
                {
                    mpImpl.RefreshViewHandle();
                    if (mpImpl.mViewHandle != IntPtr.Zero)
                    {
                        SetFocus(mpImpl.mViewHandle);
                    }
                }
            }
        }    
    }

}
