using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Controls;
using SelviZa.CloudWorx;

namespace Zaldevel.Tests
{
    /// <summary>
    /// The host stand-in's main window with its render view, and the one CloudworxHandle created
    /// beside it, as the plug-in's bridge creates it.
    /// </summary>
    static class Host
    {
        static Form sForm;
        static CloudworxHandle sHandle;
        public static ViewControl View;

        public static CloudworxHandle Handle
        {
            get
            {
                if (sHandle == null)
                {
                    sForm = new Form { Width = 700, Height = 560 };
                    View = new ViewControl { Location = new System.Drawing.Point(0, 0), Size = new System.Drawing.Size(640, 480) };
                    sForm.Controls.Add(View);
                    sForm.CreateControl();
                    IntPtr created = sForm.Handle;
                    created = View.Handle;
                    Autodesk.Navisworks.Api.Application.Gui.MainWindow = sForm;
                    // a shown dock pane gets a parent window in the main window
                    Autodesk.Navisworks.Api.Plugins.DockPanePlugin.PaneHost = plugin =>
                    {
                        Panel pane = new Panel { Size = new System.Drawing.Size(300, 300) };
                        sForm.Controls.Add(pane);
                        pane.CreateControl();
                        return pane;
                    };
                    // A point-cloud project merged into the document becomes a model of its own.
                    Document.ExternalLoader = (doc, file) => Document.NewModel(file);
                    // the plug-in registered with the host, and its bridge's handle
                    Autodesk.Navisworks.Api.Application.Plugins.AddAssembly(typeof(CloudWorxRibbon).Assembly);
                    unsafe { Module1.CreateCloudWorxBridge(null); }
                    sHandle = NavisDockPanePlugin.Navisworks_API.CloudworxBridge.mHandle;
                }
                return sHandle;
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
            return h;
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
        /// Records the points CloudworxHandle.DrawPoints hands out.
        /// </summary>
        public class Recorder : IDrawPoints
        {
            public readonly List<float[]> Points = new List<float[]>();
            public void DrawFloatPoints(int fill, IntPtr ptrPoints, IntPtr ptrColors)
            {
                float[] xyz = new float[3 * fill];
                Marshal.Copy(ptrPoints, xyz, 0, xyz.Length);
                for (int i = 0; i < fill; i++) Points.Add(new[] { xyz[3 * i], xyz[3 * i + 1], xyz[3 * i + 2] });
            }
            public void DrawBitmap(int bmpWidth, int bmpHeight, IntPtr bmpData, IntPtr zData) { }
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

        public static List<float[]> Drawn()
        {
            Recorder r = new Recorder();
            Handle.DrawPoints(r);
            return r.Points;
        }
    }
}
