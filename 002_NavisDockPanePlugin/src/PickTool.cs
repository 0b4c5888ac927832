/*
 * Sends the point picked by the base mouse command to CloudworxBridge on each successful click,
 * then resets so the next click starts fresh.
 */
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

    public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
    {
        bool flag = base.MouseDown(view, modifiers, button, x, y, timeOffset);
        if (flag)
        {
            CloudworxBridge.mHandle.AddPickPoint(this.mPickPoint.x, this.mPickPoint.y, this.mPickPoint.z);
            this.Reset();
        }

        return flag;
    }
}
