/*
 * Maps each ribbon command name to an action on the CloudWorx handle and answers the ribbon's
 * enable and check queries. ExecuteCommand and CanExecuteCommand both fetch the handle through
 * Handle, so the first query of either kind creates the bridge if no file has been opened. A
 * command is enabled when it is in the table and either the handle's view is active or the name is
 * in WithoutDocument. Four toggles also report their checked state from the handle's getters.
 * Clipping tools pass through StartTool so the controller's tool state follows the new tool.
 */
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Plugins;
using NavisDockPanePlugin.Navisworks_API;
using Zaldevel;

/// <summary>
/// The ribbon's command handler: each command calls one of CloudworxHandle's commands, and the
/// command states come from its getters.
/// </summary>
[PluginAttribute("CloudWorxRibbon", "ADSK")]
internal class CloudWorxRibbon : CommandHandlerPlugin
{
    /// <summary>
    /// The keys are the command ids the ribbon sends; a name missing here is never enabled, and
    /// ExecuteCommand returns -1 for it.
    /// </summary>
    static readonly Dictionary<string, Action<CloudworxHandle>> Commands = new Dictionary<string, Action<CloudworxHandle>>
    {
        // project
        ["Open"] = h => h.OpenProject(),
        ["Save"] = h => h.SaveProject(),
        ["SaveAs"] = h => h.SaveAsProject(),
        ["Close"] = h => h.CloseProject(),
        ["ImportDemo"] = h => h.ImportDemoFile(),
        ["ImportJetStream"] = h => h.ImportJetStream(),
        ["ImportGeoCloud"] = h => h.ImportGeoCloud(),
        ["ImportPtx"] = h => h.ImportPtx(),
        ["ImportReg"] = h => h.ImportReg(),
        ["ImportLgs"] = h => h.ImportLgs(),
        ["ImportCyEnt"] = h => h.ImportCyEnt(),
        ["ImportMultiStation"] = h => h.ImportMultiStation(),
        // dialogs
        ["ClippingManager"] = h => h.ShowClippingManager(),
        ["ColorMap"] = h => h.ShowColorMapping(),
        ["Preferences"] = h => h.ShowPreferencesForm(),
        ["SnapHide"] = h => h.LaunchSnapHide(),
        ["PointSources"] = h => h.ShowPointSourceInfo(),
        ["ScanWorldExplorer"] = h => h.ShowScanWorldExplorerForm(),
        ["Database"] = h => h.ShowCycloneDB(),
        ["ChangeServer"] = h => h.ChangeJetServer(),
        ["SmartPickView"] = h => h.ShowSmartPickView(),
        ["PointInfo"] = h => h.ShowPointInfoForm(),
        ["About"] = h => h.LaunchAboutDialog(),
        ["DefectReport"] = h => h.DefectReport(),
        ["Help"] = h => h.CwHelp(),
        // clipping
        ["LimitBox"] = StartTool(h => h.DefineLimitBox()),
        ["HideOutside"] = StartTool(h => h.HideOutSide()),
        ["HideInside"] = StartTool(h => h.HideInSide()),
        ["SliceX"] = StartTool(h => h.SliceClipping(MouseToolFlag.SLICE_XAXIS)),
        ["SliceY"] = StartTool(h => h.SliceClipping(MouseToolFlag.SLICE_YAXIS)),
        ["SliceZ"] = StartTool(h => h.SliceClipping(MouseToolFlag.SLICE_ZAXIS)),
        ["SectionXRight"] = StartTool(h => h.SectionClipping(MouseToolFlag.SECTION_X_RIGH)),
        ["SectionXLeft"] = StartTool(h => h.SectionClipping(MouseToolFlag.SECTION_X_LEFT)),
        ["SectionYFront"] = StartTool(h => h.SectionClipping(MouseToolFlag.SECTION_Y_FRONT)),
        ["SectionYBack"] = StartTool(h => h.SectionClipping(MouseToolFlag.SECTION_Y_BACK)),
        ["SectionZTop"] = StartTool(h => h.SectionClipping(MouseToolFlag.SECTION_Z_TOP)),
        ["SectionZBottom"] = StartTool(h => h.SectionClipping(MouseToolFlag.SECTION_Z_BOTTOM)),
        ["SliceForward"] = h => h.MoveActiveSlice(true),
        ["SliceBack"] = h => h.MoveActiveSlice(false),
        ["ResetClipping"] = h => h.ResetClipping(),
        ["Inflate"] = h => h.InflateBox(),
        ["Deflate"] = h => h.DeflateBox(),
        // display
        ["PointVisibility"] = h => h.TogglePointVisibility(),
        ["PointSnap"] = h => h.TogglePointSnap(),
        ["Silhouette"] = h => h.TogglePointSilhouette(),
        ["DensityLow"] = h => h.SetDensityLevel(DensityMode.Low),
        ["DensityMedium"] = h => h.SetDensityLevel(DensityMode.Medium),
        ["DensityHigh"] = h => h.SetDensityLevel(DensityMode.High),
        ["DensityFull"] = h => h.SetDensityLevel(DensityMode.Full),
        ["ColorRgb"] = h => h.ColorMode(Colormodeltype.rgb),
        ["ColorIntensity"] = h => h.ColorMode(Colormodeltype.intensity),
        ["CameraOff"] = h => h.CameraOff(),
        ["PointSnapTool"] = h => h.EnablePointSnap(),
        // TruSpace and key plan
        ["TruSpaceOpen"] = h => h.OpenTruSpace(),
        ["TruSpaceClose"] = h => h.CloseTruSpace(),
        ["KeyPlanOpen"] = h => h.OpenKeyPlan(),
        ["KeyPlanClose"] = h => h.CloseKeyPlan(),
        ["TruSpaceSync"] = h => h.SyncToggle(),
        ["TruSpaceShowHide"] = h => h.ShowHideTruspace(),
        // the Interference Check pane and the Information form of the selected items
        ["InterferenceCheck"] = h => h.ShowClashTool(),
        ["Information"] = h => StaticUtility.ShowObjectProperty(),
    };

    /// <summary>
    /// A clipping tool started from the ribbon starts with no picks: the controller resets the
    /// tool that ran before and initializes the one started.
    /// </summary>
    static Action<CloudworxHandle> StartTool(Action<CloudworxHandle> start) => h =>
    {
        // start runs first, so CurrentMouseTool below is whatever the handle reports after it.
        start(h);
        // Sending NONE before the new flag resets the previous tool, even when the same tool is
        // started twice in a row.
        Controller.Global.UpdateTool((int)MouseToolFlag.NONE);
        Controller.Global.UpdateTool((int)h.CurrentMouseTool);
    };

    /// <summary>
    /// The commands that need no open point-cloud document.
    /// </summary>
    static readonly HashSet<string> WithoutDocument = new HashSet<string>
    {
        "Open", "ImportDemo", "ImportJetStream", "ImportGeoCloud", "ImportPtx", "ImportReg", "ImportLgs", "ImportCyEnt",
        "ImportMultiStation", "Database", "ChangeServer", "About", "DefectReport", "Help", "InterferenceCheck", "Information",
    };

    /// <summary>
    /// The handle is the one the point-cloud loader creates; a command given before any file was
    /// opened creates it the same way.
    /// </summary>
    static unsafe CloudworxHandle Handle
    {
        get
        {
            // Both command entry points go through this getter, so a plain state query by the
            // ribbon can be what creates the bridge.
            if (CloudworxBridge.mHandle == null) Module1.CreateCloudWorxBridge(null);
            return CloudworxBridge.mHandle;
        }
    }

    public override int ExecuteCommand(string name, params string[] parameters)
    {
        // An unknown name returns -1 before Handle is read, so it creates nothing.
        if (!Commands.TryGetValue(name, out Action<CloudworxHandle> command)) return -1;
        // No active-view check is made here: keeping document-only commands from running relies on
        // CanExecuteCommand disabling them.
        command(Handle);
        return 0;
    }

    public override CommandState CanExecuteCommand(string name)
    {
        CloudworxHandle h = Handle;
        bool active = h.ViewIsActive();
        // For example, with no active view "Save" is in Commands but not in WithoutDocument and
        // comes out disabled, while "Open" stays enabled.
        CommandState state = new CommandState(Commands.ContainsKey(name) && (active || WithoutDocument.Contains(name)));
        switch (name)
        {
            // Without an active view these three show unchecked whatever the handle's stored flag,
            // because active is tested first.
            case "PointVisibility": state.IsChecked = active && h.GetPcVisible(); break;
            case "PointSnap": state.IsChecked = active && h.GetPcPickable(); break;
            // GetPcSilhouette returns a number, and any nonzero value counts as on.
            case "Silhouette": state.IsChecked = active && h.GetPcSilhouette() != 0; break;
            // This check is not gated by active, although the button itself stays disabled without
            // a view because the name is not in WithoutDocument.
            case "TruSpaceShowHide": state.IsChecked = h.GetTruSpaceVisible(); break;
        }
        // Names outside the switch keep the CommandState's default IsChecked.
        return state;
    }
}
