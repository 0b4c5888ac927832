// Stand-in for the Navisworks .NET API (Autodesk.Navisworks.Api.Plugins): the plug-in registry
// filled from [Plugin] attributes, and the plug-in base classes the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Autodesk.Navisworks.Api.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public string Name { get; }
        public string DeveloperId { get; }
        public string DisplayName { get; set; }
        public string ToolTip { get; set; }
        public PluginAttribute(string name, string developerId) { Name = name; DeveloperId = developerId; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DockPanePluginAttribute : Attribute
    {
        public int PreferredWidth { get; }
        public int PreferredHeight { get; }
        public DockPanePluginAttribute(int preferredWidth, int preferredHeight) { PreferredWidth = preferredWidth; PreferredHeight = preferredHeight; }
    }

    public abstract class Plugin
    {
        public string Id { get; internal set; }
        public PluginRecord PluginRecord { get; internal set; }
    }

    public abstract class ToolPlugin : Plugin
    {
        public virtual bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset) => false;
        public virtual bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset) => false;
        public virtual bool KeyDown(View view, KeyModifiers modifier, ushort key, double timeOffset) => false;
        public virtual void OverlayRender(View view, Graphics graphics) { }
        public virtual Cursor GetCursor(View view, KeyModifiers modifier) => Cursor.Default;
    }

    public abstract class RenderPlugin : Plugin
    {
        public virtual void OverlayRender(View view, Graphics graphics) { }
    }

    /// <summary>
    /// A pane the host shows and hides; the host gives the parent window through PaneHost and
    /// shows or hides it through PaneVisibility.
    /// </summary>
    public abstract class DockPanePlugin : Plugin
    {
        public static Func<DockPanePlugin, IWin32Window> PaneHost;
        public static Action<DockPanePlugin, bool> PaneVisibility;
        private IWin32Window mPane;
        private bool mVisible;

        public virtual IWin32Window CreateHWndPane(IWin32Window parent) => null;
        public virtual void DestroyHWndPane(IWin32Window pane) { }
        public virtual void OnVisibleChanged() { }

        public bool Visible
        {
            get => mVisible;
            set
            {
                if (value == mVisible) return;
                mVisible = value;
                // If PaneHost is not set, no pane is ever created in this stub, unlike Navisworks,
                // which creates the pane itself when the plug-in is shown.
                if (value && mPane == null && PaneHost != null)
                    mPane = CreateHWndPane(PaneHost(this));
                PaneVisibility?.Invoke(this, value);
                OnVisibleChanged();
            }
        }

        /// <summary>
        /// The host destroys the pane when it closes.
        /// </summary>
        public void DestroyPane()
        {
            if (mPane != null) DestroyHWndPane(mPane);
            mPane = null;
        }
    }

    public class PluginRecord
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string DisplayName { get; internal set; }
        public Type PluginType { get; internal set; }
        public bool IsEnabled { get; internal set; } = true;
        public Plugin LoadedPlugin { get; private set; }

        public Plugin LoadPlugin()
        {
            if (LoadedPlugin == null)
            {
                Plugin plugin = (Plugin)Activator.CreateInstance(PluginType, true);
                plugin.Id = Id;
                plugin.PluginRecord = this;
                LoadedPlugin = plugin;
            }
            return LoadedPlugin;
        }
    }

    public class ToolPluginRecord : PluginRecord
    {
        public new ToolPlugin LoadPlugin() => (ToolPlugin)base.LoadPlugin();
    }

    public class DockPanePluginRecord : PluginRecord { }
    public class RenderPluginRecord : PluginRecord { }
    public class CommandHandlerPluginRecord : PluginRecord { }

    public class PluginsCollection : IEnumerable<PluginRecord>
    {
        private readonly List<PluginRecord> mRecords = new List<PluginRecord>();

        public PluginRecord FindPlugin(string pluginId) => mRecords.FirstOrDefault(r => r.Id == pluginId);

        /// <summary>
        /// Registers every concrete class of the assembly that carries a [Plugin] attribute, as
        /// "Name.DeveloperId".
        /// </summary>
        public void AddAssembly(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                PluginAttribute attr = type.GetCustomAttribute<PluginAttribute>(false);
                if (attr == null || type.IsAbstract || !typeof(Plugin).IsAssignableFrom(type)) continue;
                PluginRecord record = typeof(ToolPlugin).IsAssignableFrom(type) ? new ToolPluginRecord()
                    : typeof(DockPanePlugin).IsAssignableFrom(type) ? new DockPanePluginRecord()
                    : typeof(RenderPlugin).IsAssignableFrom(type) ? new RenderPluginRecord()
                    : typeof(CommandHandlerPlugin).IsAssignableFrom(type) ? new CommandHandlerPluginRecord()
                    : new PluginRecord();
                record.Id = attr.Name + "." + attr.DeveloperId;
                record.Name = attr.Name;
                record.DisplayName = attr.DisplayName ?? attr.Name;
                record.PluginType = type;
                if (FindPlugin(record.Id) == null) mRecords.Add(record);
            }
        }

        public IEnumerable<RenderPlugin> LoadedRenderPlugins() =>
            mRecords.OfType<RenderPluginRecord>().Select(r => (RenderPlugin)r.LoadPlugin());

        public IEnumerator<PluginRecord> GetEnumerator() => mRecords.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class CommandHandlerPlugin : Plugin
    {
        public abstract int ExecuteCommand(string name, params string[] parameters);
        public virtual CommandState CanExecuteCommand(string name) => new CommandState(true);
    }

    public class CommandState
    {
        public bool IsEnabled { get; set; }
        public bool IsChecked { get; set; }
        public bool IsVisible { get; set; } = true;
        public CommandState(bool isEnabled) { IsEnabled = isEnabled; }
    }
}
