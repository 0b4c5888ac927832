/*
 * Adapts native window handles to WinForms' IWin32Window and declares a dock pane plugin that
 * creates no pane window of its own but destroys whatever handle it is given.
 */
using System;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;

namespace MCDockPane
{
    internal unsafe class Win32WindowWrapper : IWin32Window
    {
        private HWND__* m_Win32Window;

        public Win32WindowWrapper(HWND__* win)
        {
            this.m_Win32Window = win;
        }

        public virtual IntPtr Handle {
            get => new IntPtr(this.m_Win32Window);
        }

        /// <summary>
        /// Lets a wrapper be passed wherever a raw HWND__ pointer is expected.
        /// </summary>
        public static implicit operator HWND__*(Win32WindowWrapper wrap)
        {
            return wrap.m_Win32Window;
        }
    }
}

namespace MCDockPane
{
    [PluginAttribute("MCDockPane.VeltaFen", "ADSK", DisplayName = "PointCloud Tool", ToolTip = "PointCloud Tool for CloudWorx")]
    [DockPanePluginAttribute(100, 100)]
    public class VeltaFen : DockPanePlugin
    {
        public override IWin32Window CreateHWndPane(IWin32Window parent)
        {
            // Returns null, so the host receives no pane window from this plugin.
            return null;
        }

        public override unsafe void DestroyHWndPane(IWin32Window pane)
        {
            Module1.DestroyWindow((HWND__*)pane.Handle.ToPointer());
        }
    }
}
