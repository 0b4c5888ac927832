/*
 * A base mouse command whose only change is that ShowText returns true.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Zaldevel;
using SelviZa.CloudWorx;
using NavisDockPanePlugin.Navisworks_API;

[PluginAttribute("PointSnapTool", "ADSK")]
internal class PointSnapTool : CMouseCommand
{
    public PointSnapTool()
    {
    }

    public override bool ShowText()
    {
        return true;
    }
}
