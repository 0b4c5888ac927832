/*
 * Hosts a ClashCheckControl in a Navisworks dock pane for interference checks and forwards pane
 * lifecycle events to it. CreateHWndPane builds the control inside the host's parent window,
 * DestroyHWndPane clears the control's changed items before the native window is destroyed, and
 * OnVisibleChanged passes visibility changes down.
 */
using Autodesk.Navisworks.Api.Plugins;
using System.Windows.Forms;
using MCDockPane;

namespace Zaldevel
{
    [PluginAttribute("Zaldevel.IntraClashDetective", "ADSK", DisplayName = "Interference Check", ToolTip = "Point Cloud Interference Check for CloudWorx")]
    [DockPanePluginAttribute(100, 100)]
    internal class IntraClashDetective : DockPanePlugin, IClashControlInterface
    {
        public ClashCheckControl ClashControl;

        public IntraClashDetective()
        {
        }

        public override unsafe IWin32Window CreateHWndPane(IWin32Window parent)
        {
            this.ClashControl = new ClashCheckControl();
            // The control's handle is created before reparenting so that the returned wrapper has
            // a real window handle.
            this.ClashControl.CreateControl();
            // Fill docking makes the control follow the pane's size.
            this.ClashControl.Parent = Control.FromHandle(parent.Handle);
            this.ClashControl.Dock = DockStyle.Fill;
            this.ClashControl.Invalidate();
            return new Win32WindowWrapper((HWND__*)this.ClashControl.Handle.ToPointer());
        }

        public override unsafe void DestroyHWndPane(IWin32Window pane)
        {
            if (this.ClashControl != null)
            {
                // Changed items are reset while the control still exists, before its window is
                // destroyed.
                this.ClashControl.ResetChangedItem();
            }
            Module1.DestroyWindow((HWND__*)pane.Handle.ToPointer());
            base.DestroyHWndPane(pane);
        }

        public override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            if (this.ClashControl != null)
            {
                this.ClashControl.OnVisibleChanged();
            }
        }

        public virtual ClashCheckControl GetControl()
        {
            // Exposes the hosted control through IClashControlInterface; it is null until
            // CreateHWndPane has run.
            return this.ClashControl;
        }
    }
}
