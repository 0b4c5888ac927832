/*
 * Holds the static handle that all tools call; building an instance resets it to null.
 */
using Autodesk.Navisworks.Api.Plugins;

namespace NavisDockPanePlugin.Navisworks_API
{
    internal class CloudworxBridge
    {
        public static Zaldevel.CloudworxHandle mHandle;

        public CloudworxBridge()
        {
            mHandle = null;
        }
    }
}
