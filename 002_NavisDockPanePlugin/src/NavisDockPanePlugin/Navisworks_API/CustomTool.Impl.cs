using System;
using SelviZa.CloudWorx;

namespace NavisDockPanePlugin.Navisworks_API
{
    /// <summary>
    /// Clipping plane a slice or section tool is set to.
    /// </summary>
    public enum Plan
    {
        XPlane,
        YPlane,
        ZPlane,
    }

    abstract partial class CustomTool
    {
        private partial class Impl
        {
            /// <summary>
            /// Finds the host's render view under its main window and keeps its handle.
            /// </summary>
            public void RefreshViewHandle()
            {
                mViewHandle = Zaldevel.WindowsHandle.EnumAllWindows(Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle, "NavisWorksRenderWindow");
            }
        }

        /// <summary>
        /// The preview square around origin for the current clipping tool.
        /// </summary>
        public static CornerPoints GetCornerPoints(PNT3D origin)
        {
            CloudworxBridge.mHandle.GetCornerPoint(origin, out PNT3D[] points);
            return new CornerPoints { p0 = points[0], p1 = points[1], p2 = points[2], p3 = points[3] };
        }
    }
}
