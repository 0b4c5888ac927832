/*
 * Hides the point cloud inside or outside a rectangle drawn with two clicks. It acts only while
 * the shared handle's mouse tool is HIDE_OUTSIDE or HIDE_INSIDE. The first click anchors a corner,
 * later moves track the opposite corner and request redraws, and the overlay draws the rectangle
 * between the two corners. The second click sends both corners to the handle, and Reset clears the
 * state for the next rectangle.
 */
using System;
using System.Linq;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using Zaldevel;
using SelviZa.CloudWorx;

namespace NavisDockPanePlugin.Navisworks_API
{
    [Plugin("ClippingHideInOut", "ADSK")]
    class ClippingHideInOutSide : CustomTool
    {
        /// <summary>
        /// First corner in screen pixels, with y from the top; -1 until the first click.
        /// </summary>
        private int mLastX, mLastY;
        /// <summary>
        /// Opposite corner for the preview; set by the first click and then by each move.
        /// </summary>
        private int mMoveX, mMoveY;

        public ClippingHideInOutSide()
        {
            mLastX = -1;
            mLastY = -1;
            mMoveX = -1;
            mMoveY = -1;
        }

        public override bool MouseDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if ((x <= view.Width) && (y <= view.Height))
            {
                if ((CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_OUTSIDE) || (CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_INSIDE))
                {
                    if ((mLastX == -1 && mLastY == -1))
                    {
                        // The move point starts at the anchor, so the preview is a zero-size
                        // rectangle until the mouse moves.
                        mLastX = x;
                        mLastY = y;
                        mMoveX = x;
                        mMoveY = y;

                    }
                    else
                    {
                        // Both y values are turned into heights from the bottom before the call:
                        // in a 600-high view, clicks at y=100 and y=400 become 500 and 200.
                        y = view.Height - y;
                        mLastY = view.Height - mLastY;
                        // Any tool other than HIDE_OUTSIDE, which here can only be HIDE_INSIDE,
                        // hides the inside.
                        bool hideInside = CloudworxBridge.mHandle.CurrentMouseTool != Zaldevel.MouseToolFlag.HIDE_OUTSIDE;
                        CloudworxBridge.mHandle.ApplyClippingByRectangle(mLastX, mLastY, x, y, hideInside);
                        // Clears both corners so the next click starts a new rectangle; the base
                        // Reset may also put the handle back in selection mode.
                        Reset();

                    }
                    
                }
                return true;
            }
            return true;
        }
        public virtual void OverlayRenderModel(Autodesk.Navisworks.Api.View view, Autodesk.Navisworks.Api.Graphics graphics)
        {
            if ((CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_OUTSIDE) || (CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_INSIDE))
            {
                // mMoveX is -1 until the first click anchors the rectangle.
                if (mMoveX != -1)
                {
                    // Taking the min and max of the corners lets the rectangle be dragged in any
                    // direction: corners (300,50) and (100,200) give min (100,50) and max
                    // (300,200).
                    Point2D min = new Point2D(Math.Min(mLastX, mMoveX), Math.Min(mLastY, mMoveY));
                    Point2D max = new Point2D(Math.Max(mLastX, mMoveX), Math.Max(mLastY, mMoveY));
                    graphics.BeginWindowContext();
                    graphics.Rectangle(min, max, false);
                    graphics.EndWindowContext();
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
                // The view window gets focus on every move inside it, before the mode is checked.
                FocusOnView();
                if ((CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_OUTSIDE) || (CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_INSIDE))
                {
                    // Moves are ignored until a first corner exists.
                    if (this.mLastX != -1)
                    {
                        mMoveX = x;

                        mMoveY = y;

                        view.RequestDelayedRedraw(ViewRedrawRequests.All);
                    }
                }
                return true;
            }
            return true;
        }
        public override void Reset()
        {
            mLastX = -1;
            mLastY = -1;
            
            mMoveX = -1;
            mMoveY = -1;
            base.Reset();
            
        }
        protected override void InitializeToolFlag()
        {
            // The flag follows whichever hide mode is active when the tool is built. Every other
            // mode maps to HIDE_INSIDE.
            if (CloudworxBridge.mHandle.CurrentMouseTool == Zaldevel.MouseToolFlag.HIDE_OUTSIDE)
                mMouseToolFlag = (int)Zaldevel.MouseToolFlag.HIDE_OUTSIDE;
            else
                mMouseToolFlag = (int)Zaldevel.MouseToolFlag.HIDE_INSIDE;
        }
    }
}
