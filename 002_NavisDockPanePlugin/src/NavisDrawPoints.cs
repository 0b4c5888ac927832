/*
 * Forwards point and bitmap drawing requests to a Navisworks render context through Module1,
 * counting how many points have been sent since construction.
 */
using System;
using Zaldevel;
using SelviZa.CloudWorx;

internal class NavisDrawPoints : Zaldevel.IDrawPoints
{
    public unsafe LcNwcRenderContext* mpContext;
    public int mTotalPoints;
    public static unsafe float* _ChunkFloatPoints = null;
    public static int _ChunkSize = 5000;

    public unsafe NavisDrawPoints(LcNwcRenderContext* context)
    {
        this.mpContext = context;
        this.mTotalPoints = 0;
    }

    public int GetPointCount()
    {
        return this.mTotalPoints;
    }

    public virtual unsafe void DrawFloatPoints(int fill, IntPtr ptrPoints, IntPtr ptrColors)
    {
        float* points = (float*)ptrPoints.ToPointer();
        byte* colors = (byte*)ptrColors.ToPointer();
        // The handle passed to the render call is the first 8 bytes stored at mpContext. The count
        // grows by fill, the number of points in this batch.
        Module1.LiNwcRenderContextDrawPoints((LcNwcRenderContext__Handle*)*(long*)this.mpContext, fill, points, colors);
        this.mTotalPoints = this.mTotalPoints + fill;
    }

    public virtual unsafe void DrawBitmap(int bmpWidth, int bmpHeight, IntPtr bmpData, IntPtr zData)
    {
        byte* bitmapData = (byte*)bmpData.ToPointer();
        float* z = (float*)zData.ToPointer();
        // The image is anchored at half its size, so a 640x480 bitmap uses (320,240) alongside its
        // depth data.
        Module1.LiNwcRenderContextDrawImage((LcNwcRenderContext__Handle*)*(long*)this.mpContext, bmpWidth / 2, bmpHeight / 2, bmpWidth, bmpHeight, bitmapData, z);
    }
}
