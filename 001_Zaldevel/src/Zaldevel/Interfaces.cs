using System;

namespace Zaldevel
{
    /// <summary>
    /// Receives the point batches CloudworxHandle.DrawPoints produces.
    /// </summary>
    public interface IDrawPoints
    {
        void DrawFloatPoints(int fill, IntPtr ptrPoints, IntPtr ptrColors);
        void DrawBitmap(int bmpWidth, int bmpHeight, IntPtr bmpData, IntPtr zData);
    }

    /// <summary>
    /// Implemented by the Interference Check pane to hand out its control.
    /// </summary>
    public interface IClashControlInterface
    {
        ClashCheckControl GetControl();
    }

    /// <summary>
    /// A unit of clash work made of several tasks, finished when the last one is done.
    /// </summary>
    public interface ITasks
    {
        int GetTaskCount();
        void OnFinish();
    }

    /// <summary>
    /// Progress and cancel channel of a long run.
    /// </summary>
    public interface IProgressUpdater
    {
        bool IsCancel();
    }

    /// <summary>
    /// The clash algorithm run for one task on the worker thread.
    /// </summary>
    interface ILongRun
    {
        void RunAlgorithm(ClashTask task, IProgressUpdater updater);
    }
}
