/*
 * Builds a clipping limit box from three mouse clicks while the active mouse tool is LIMIT_BOX,
 * previewing the box during mouse moves and applying it through CloudworxBridge.mHandle once
 * enough points exist. MouseDown collects valid picked points into mPickPoints, MouseMove uses
 * them to constrain the preview corner, and Reset hides the preview and clears cursor state. Both
 * mouse handlers flip y to a bottom-origin coordinate before picking.
 */
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Zaldevel;
using SelviZa.CloudWorx;
using NavisDockPanePlugin.Navisworks_API;

[PluginAttribute("ClippingLimitBox", "ADSK")]
internal class ClippingLimitBox : CustomTool
{
    private int mLastX;
    private int mLastY;
    private int mMoveX;
    private int mMoveY;
    private int mX;
    private int mY;

    public ClippingLimitBox()
    {
        this.mPickPoints = new List<PNT3D>();
        this.mLastX = -1;
        this.mLastY = -1;
    }

    /// <summary>
    /// Example: clicks picking (0,0,0), (5,3,0) and (9,9,2) give the box from (0,0,0) to (5,3,2),
    /// because the third click only supplies the height. Invalid picks are not stored, so the click
    /// count only grows on valid points.
    /// </summary>
    public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
    {
        PNT3D pt;
        if (x > view.Width || y > view.Height)
        {
            return true;
        }

        if (CloudworxBridge.mHandle.CurrentMouseTool == MouseToolFlag.LIMIT_BOX)
        {
            this.mLastX = x;
            // The stored and picked y are measured from the bottom of the view (Height - y).
            this.mLastY = view.Height - y;
            y = view.Height - y;
            pt = this.GetPoint(x, y, false);
            if (Module1.IsValid(pt))
            {
                this.mPickPoints.Add(pt);
                if (this.mPickPoints.Count >= 3)
                {
                    PNT3D corner = new PNT3D(this.mPickPoints[1].x, this.mPickPoints[1].y, this.mPickPoints[2].z);
                    CloudworxBridge.mHandle.ApplyClippingByBox(this.mPickPoints[0], corner);
                    this.Reset();
                }
            }
        }

        return true;
    }

    public virtual void OverlayRenderModel(View view, Graphics graphics)
    {
    }

    public override void OverlayRender(View view, Graphics graphics)
    {
        // Draws nothing by default; derived classes supply the overlay through OverlayRenderModel.
        OverlayRenderModel(view, graphics);
    }

    public override bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset)
    {
        if (x > view.Width || y > view.Height)
        {
            return true;
        }

        this.FocusOnView();
        y = view.Height - y;
        // No points yet: the point under the cursor is picked with mAperture.
        if (this.mPickPoints.Count == 0)
        {
            CloudworxBridge.mHandle.PickPoint(x, y, this.mAperture, false);
        }

        if (CloudworxBridge.mHandle.CurrentMouseTool == MouseToolFlag.LIMIT_BOX &&
            this.mPickPoints.Count >= 1)
        {
            this.mPoint = this.GetPoint(x, y, false);
            if (Module1.IsValid(this.mPoint))
            {
                // Two points fix the footprint, so only z follows the cursor; with one point the
                // preview stays at the first point's height as a flat rectangle.
                if (this.mPickPoints.Count == 2)
                {
                    this.mPoint = new PNT3D(this.mPickPoints[1].x, this.mPickPoints[1].y, this.mPoint.z);
                }
                else
                {
                    this.mPoint.z = this.mPickPoints[0].z;
                }

                CloudworxBridge.mHandle.ShowLimitBox(this.mPickPoints[0], this.mPoint, true);
                view.RequestDelayedRedraw(ViewRedrawRequests.Overlay);
            }
        }

        return true;
    }

    public override void Reset()
    {
        // The preview is hidden by passing false; the corners passed are the last preview point.
        CloudworxBridge.mHandle.ShowLimitBox(this.mPoint, this.mPoint, false);
        this.mLastX = -1;
        this.mLastY = -1;
        this.mMoveX = -1;
        this.mMoveY = -1;
        base.Reset();
    }

    protected override void InitializeToolFlag()
    {
        // This flag is the value Controller and the CurrentMouseTool checks compare against.
        this.mMouseToolFlag = (int)MouseToolFlag.LIMIT_BOX;
    }
}
