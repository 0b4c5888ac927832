using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using NavisDockPanePlugin.Navisworks_API;

/// <summary>
/// Draws the point-cloud overlays (scanner frustums, limit box, clash points) over the view.
/// </summary>
[PluginAttribute("CloudWorxRender", "ADSK")]
internal class CloudWorxRender : RenderPlugin
{
    public override void OverlayRender(View view, Graphics graphics)
    {
        if (CloudworxBridge.mHandle != null)
            CloudworxBridge.mHandle.OverlayRenderModel(view, graphics);
    }
}
