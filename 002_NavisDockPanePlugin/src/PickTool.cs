using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Zaldevel;
using SelviZa.CloudWorx;
using NavisDockPanePlugin.Navisworks_API;

[PluginAttribute("PickingTool", "ADSK")]
internal class PickTool : CMouseCommand
{
    public PickTool()
    {
    }

    /// <summary>
    /// The pick point is forwarded only when the base handler reports success, and state is reset
    /// after each pick.
    /// </summary>
    public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
    {
        bool flag = base.MouseDown(view, modifiers, button, x, y, timeOffset);
        if (flag)
        {
            PNT3D pnt3D = this.mPickPoint;
            double z = pnt3D.z;
            PNT3D nt3D = this.mPickPoint;
            double num = nt3D.y;
            PNT3D pnt3D1 = this.mPickPoint;
            // Coordinates are passed to AddPickPoint in x, y, z order.
            CloudworxBridge.mHandle.AddPickPoint(pnt3D1.x, num, z);
            this.Reset();
        }

        return flag;
    }
}
