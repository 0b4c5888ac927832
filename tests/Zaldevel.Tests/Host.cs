using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Controls;
using SelviZa.CloudWorx;

namespace Zaldevel.Tests
{
    /// <summary>
    /// The host program's main window with the plug-in loaded as the host loads it, so point-cloud
    /// files go through the plug-in's loader; the handle is the one its bridge holds.
    /// </summary>
    static class Host
    {
        static NavisHost.MainWindow sWindow;
        public static ViewControl View;

        public static CloudworxHandle Handle
        {
            get
            {
                if (sWindow == null)
                {
                    // a 640 x 480 render view beside the panes
                    sWindow = new NavisHost.MainWindow { ClientSize = new System.Drawing.Size(640 + 420, 480) };
                    View = sWindow.ViewCtl;
                    IntPtr created = sWindow.Handle;
                    created = View.Handle;
                    sWindow.LoadPlugins(typeof(CloudWorxRibbon).Assembly.Location);
                }
                // a command given before any file was opened creates the bridge, as the ribbon does
                unsafe { if (NavisDockPanePlugin.Navisworks_API.CloudworxBridge.mHandle == null) Module1.CreateCloudWorxBridge(null); }
                return NavisDockPanePlugin.Navisworks_API.CloudworxBridge.mHandle;
            }
        }

        /// <summary>
        /// Imports the demo scan into a fresh engine document; what a previous test changed is
        /// saved first so that closing it asks nothing.
        /// </summary>
        public static CloudworxHandle ImportDemo()
        {
            CloudworxHandle h = Handle;
            if (CwApi.ViewIsActive() != 0)
                CwApi.SaveProject(Path.GetTempFileName());
            h.ImportDemoFile();
            return Handle;
        }

        /// <summary>
        /// A top view looking down -Z at (5, 5), 20 m high, synced to the engine at 640 x 480.
        /// </summary>
        public static void TopView(bool orthographic = true)
        {
            Viewpoint v = Handle.GetCurrentViewPoint(false);
            v.Projection = orthographic ? ViewpointProjection.Orthographic : ViewpointProjection.Perspective;
            v.LookAt(new Point3D(5, 5, 50), new Point3D(5, 5, 0), new Vector3D(0, 1, 0));
            v.HeightField = orthographic ? 20 : 0.4;
            v.NearPlaneDistance = 1;
            v.FarPlaneDistance = 100;
            Handle.SetView(v);
            Handle.SyncCamera(640, 480);
        }

        /// <summary>
        /// What the native side prints on standard output while action runs.
        /// </summary>
        public static string NativeOutput(Action action)
        {
            string file = Path.GetTempFileName();
            int saved = dup(1);
            int fd = open(file, 1);
            fflush(IntPtr.Zero);
            dup2(fd, 1);
            try { action(); }
            finally
            {
                fflush(IntPtr.Zero);
                dup2(saved, 1);
                close(fd);
                close(saved);
            }
            return File.ReadAllText(file);
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int fflush(IntPtr stream);

        /// <summary>
        /// The points the loaded scenes draw into the view through the loader's render callback.
        /// </summary>
        public static List<Point3D> Drawn() => ViewControl.PointSource(View.View).Select(p => p.Key).ToList();
    }
}
