/*
 * Runs the plug-in's ribbon commands and mouse tools as the host would, then checks the drawn
 * points, the clip lines, the camera and what the native side prints. Run finds the ribbon plug-in
 * and executes a command by name: a dialog command returns 0 and an unknown name returns -1. Click
 * and Move turn world x, y on the floor into pixels of the top view set by Start. Pressing sets
 * the button the engine's next dialog answers with and captures the native output. The counts come
 * from the demo scan: 441 floor, 147 wall and 84 column points, 672 in all.
 */
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using SelviZa.CloudWorx;
using Xunit;

namespace Zaldevel.Tests
{
    /// <summary>
    /// The plug-in's tools and ribbon, driven as the host drives them, on the demo scan seen from
    /// the top view (24 px a metre, (5, 5) at the centre pixel (320, 240), y down).
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// The plug-in is found by its id and loaded before being cast to a command handler.
        /// </summary>
        internal static int Run(string command) =>
            ((CommandHandlerPlugin)Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("CloudWorxRibbon.ADSK").LoadPlugin()).ExecuteCommand(command);

        /// <summary>
        /// x = 5 maps to pixel 320, and each metre is 24 px. Screen y runs the other way, so y =
        /// 6.2 becomes 240 − 28.8 = 211.2, which the int cast cuts to 211.
        /// </summary>
        static void Click(double x, double y) => Host.View.SendMouseDown((int)(320 + 24 * (x - 5)), (int)(240 - 24 * (y - 5)));

        static void Move(double x, double y) => Host.View.SendMouseMove((int)(320 + 24 * (x - 5)), (int)(240 - 24 * (y - 5)));

        /// <summary>
        /// What the native side prints while action runs with the named button pressed in the
        /// engine's dialog that opens.
        /// </summary>
        static string Pressing(string button, System.Action action)
        {
            // The button is only set while the action runs and is cleared in finally, so later
            // dialogs do not pick it up.
            System.Environment.SetEnvironmentVariable("CW_DIALOG_BUTTON", button);
            try { return Host.NativeOutput(action); }
            finally { System.Environment.SetEnvironmentVariable("CW_DIALOG_BUTTON", null); }
        }

        /// <summary>
        /// Every tool test starts from a fresh demo document seen from the top view.
        /// </summary>
        static CloudworxHandle Start()
        {
            CloudworxHandle h = Host.ImportDemo();
            Host.TopView();
            return h;
        }

        [Fact]
        public void SliceToolKeepsTheSlabBetweenTwoClicks()
        {
            CloudworxHandle h = Start();
            // the pick of the Z slice is dropped when the X slice starts
            Run("SliceZ");
            // This click only starts the Z slice; the X slice started next must not finish with
            // it.
            Click(3, 5);
            Run("SliceX");
            Assert.Equal("ClippingSlice.ADSK", Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.CustomToolPluginId);
            Click(3, 5);
            Assert.Equal(672, Host.Drawn().Count);
            // The slab from x = 3 to x = 4 keeps three floor columns (x 3, 3.5, 4) of 21 points
            // each, 63 in all. The tool then goes back to NONE.
            Click(4, 5);
            Assert.Equal(3 * 21, Host.Drawn().Count);
            Assert.Equal(MouseToolFlag.NONE, h.CurrentMouseTool);
            h.ResetClipping();
        }

        [Fact]
        public void SectionToolHidesTheSideTheNormalPointsTo()
        {
            CloudworxHandle h = Start();
            Run("SectionZTop");
            Click(5.5, 5);
            // The floor's 441 points plus 21 wall and 12 column points stay.
            Assert.Equal(441 + 21 + 12, Host.Drawn().Count);
            h.ResetClipping();
            Run("SectionXLeft");
            Click(5.5, 5);
            // x below 5.5 is hidden: the floor columns from 5.5 on and the wall stay
            Assert.Equal(10 * 21 + 147, Host.Drawn().Count);
            h.ResetClipping();
            // from the scanner's eye the preview square around the origin lies behind it
            Run("TruSpaceOpen");
            Click(3, 3);
            Run("SectionXLeft");
            // Rendering into an off-screen 640 × 480 bitmap draws the overlay so its primitive
            // counts can be read.
            using (var bitmap = new System.Drawing.Bitmap(640, 480))
            using (var gdi = System.Drawing.Graphics.FromImage(bitmap))
                Host.View.Render(gdi);
            Assert.Equal(8, Host.View.LastOverlay["line2d"]);
            Run("TruSpaceClose");
        }

        [Fact]
        public void FenceToolHidesInsideOrOutsideAfterTwoClicks()
        {
            CloudworxHandle h = Start();
            Run("HideInside");
            Click(3.8, 6.2);
            Assert.Equal(672, Host.Drawn().Count);
            // The two corners span the 2.4 m square from 3.8 to 6.2. It holds 5 × 5 floor points
            // and the whole column, so hiding the inside removes 25 + 84 points.
            Click(6.2, 3.8);
            Assert.Equal(672 - 25 - 84, Host.Drawn().Count);
            h.ResetClipping();
            Run("HideOutside");
            Click(3.8, 6.2);
            Click(6.2, 3.8);
            Assert.Equal(25 + 84, Host.Drawn().Count);
            h.ResetClipping();
        }

        [Fact]
        public void LimitBoxToolKeepsTheBoxOfThreeClicks()
        {
            CloudworxHandle h = Start();
            // a corner picked before another host tool took over is dropped when the tool restarts
            Run("LimitBox");
            // Switching to orbit between clicks leaves a stale corner behind, and running LimitBox
            // again must drop it.
            Click(3, 3);
            Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value = Tool.NavigationOrbit;
            Run("LimitBox");
            Click(3, 3);
            Click(7, 7);
            Assert.Equal(672, Host.Drawn().Count);
            // the third click gives the height: the top of the column
            Click(5.3, 5);
            // x and y from 3 to 7 hold 9 × 9 = 81 floor points, and the column keeps all 84.
            Assert.Equal(81 + 84, Host.Drawn().Count);
            // the applied box stays drawn after the tool has hidden its preview
            Assert.Equal(24, ScanWorldService.LimitBoxLines.Count);
            h.ResetClipping();
            Assert.Empty(ScanWorldService.LimitBoxLines);
        }

        [Fact]
        public void LimitBoxPreviewIsOneBoxThatFollowsTheCursorUntilEscape()
        {
            Start();
            Run("LimitBox");
            Click(3, 3);
            Move(6, 6);
            // Two moves still leave a single box: the preview is replaced, not added to, and it
            // reaches the cursor's last position (7, 7).
            Move(7, 7);
            // the twelve edges of one box, as point pairs
            Assert.Equal(24, ScanWorldService.LimitBoxLines.Count);
            Assert.Contains(ScanWorldService.LimitBoxLines, p => p.X == 7 && p.Y == 7);
            // Key code 27 is Escape. It removes the preview.
            Host.View.SendKeyDown(27);
            Assert.Empty(ScanWorldService.LimitBoxLines);
        }

        [Fact]
        public void EscapeReturnsToSelect()
        {
            CloudworxHandle h = Start();
            Run("SectionYBack");
            Assert.Equal(MouseToolFlag.SECTION_Y_BACK, h.CurrentMouseTool);
            Host.View.SendKeyDown(27);
            Assert.Equal(MouseToolFlag.NONE, h.CurrentMouseTool);
            // After Escape a click clips nothing, so all 672 points stay drawn.
            Click(5, 5);
            Assert.Equal(672, Host.Drawn().Count);
        }

        [Fact]
        public void PickToolOpensThePointInfoOfThePickedPoint()
        {
            Start();
            // a pick tool the host has just made holds no pick
            Run("SmartPickView");
            // HasPoint is read on the host's current custom tool, cast to CMouseCommand.
            Assert.False(((NavisDockPanePlugin.Navisworks_API.CMouseCommand)Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.CustomTool).HasPoint());
            Run("PointInfo");
            Assert.Equal("PickingTool.ADSK", Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.CustomToolPluginId);
            // The pick at (5, 5) lands on the floor and opens the PointInfo dialog with that
            // point, printed to three decimals.
            string printed = Host.NativeOutput(() => Click(5, 5));
            Assert.Contains("[dialog] PointInfo hasPick=1 point=(5.000, 5.000, 0.000)", printed);
        }

        [Fact]
        public void ProjectCommands()
        {
            CloudworxHandle h = Start();
            Assert.NotEqual(0, CwApi.ViewIsActive());
            Assert.Equal(672, Host.Drawn().Count);
            // the imports from other sources need the licence, which refuses
            Assert.Contains("licence refused", Host.NativeOutput(() => Run("ImportJetStream")));
            Assert.Equal(-1, Run("NoSuchCommand"));
            // Closing ends the engine view and the project.
            Run("Close");
            Assert.Equal(0, CwApi.ViewIsActive());
            Assert.False(h.IsOpenCloudWorxProj());
        }

        [Fact]
        public void DialogCommandsPrintTheirDialogs()
        {
            Start();
            string printed = Host.NativeOutput(() =>
            {
                // The printed dialog name is not always the command's name: Database opens
                // DatabaseConfig, ChangeServer opens ManageConnections and PointSources opens
                // PointSourceManager.
                foreach (string command in new[] { "ClippingManager", "ColorMap", "Preferences", "PointSources", "ScanWorldExplorer", "Database", "ChangeServer", "About", "DefectReport" })
                    Assert.Equal(0, Run(command));
            });
            foreach (string dialog in new[] { "ClippingManager", "ColorMap", "Preferences", "PointSourceManager", "ScanWorldExplorer", "DatabaseConfig", "ManageConnections", "About", "DefectReport" })
                Assert.Contains("[dialog] " + dialog, printed);
        }

        [Fact]
        public void DisplayTogglesFlipWhatIsDrawnAndChecked()
        {
            CloudworxHandle h = Start();
            var ribbon = (CommandHandlerPlugin)Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("CloudWorxRibbon.ADSK").LoadPlugin();
            // PointSnap starts checked, and each Run flips it. Every toggle is run twice so the
            // test ends where it began.
            Assert.True(ribbon.CanExecuteCommand("PointSnap").IsChecked);
            Run("PointSnap");
            Assert.False(ribbon.CanExecuteCommand("PointSnap").IsChecked);
            Run("PointSnap");
            Run("Silhouette");
            Assert.True(ribbon.CanExecuteCommand("Silhouette").IsChecked);
            Run("Silhouette");
            Run("DensityMedium");
            // Medium density draws a third of the points, 672 / 3 = 224. Full density brings all
            // 672 back, and the intensity colouring keeps that count.
            Assert.Equal(672 / 3, Host.Drawn().Count);
            Run("DensityFull");
            Run("ColorIntensity");
            Assert.Equal(672, Host.Drawn().Count);
            Run("ColorRgb");
            Run("PointVisibility");
            Assert.False(ribbon.CanExecuteCommand("PointVisibility").IsChecked);
            // With visibility off nothing is drawn; the last Run turns it back on.
            Assert.Empty(Host.Drawn());
            Run("PointVisibility");
        }

        [Fact]
        public void TruSpaceAndKeyPlanCommands()
        {
            CloudworxHandle h = Start();
            var ribbon = (CommandHandlerPlugin)Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("CloudWorxRibbon.ADSK").LoadPlugin();
            Assert.Contains("[engine] key plan open", Host.NativeOutput(() => Run("KeyPlanOpen")));
            Run("TruSpaceOpen");
            // Opening TruSpace leaves the mouse tool waiting for a pick.
            Assert.Equal(MouseToolFlag.TRUSPACE_REOPEN, h.CurrentMouseTool);
            // the pick opens the panorama at the nearest scanner and moves the host camera there
            Assert.Contains("TruSpace open at scanner 0", Host.NativeOutput(() => Click(3, 3)));
            Assert.True(ribbon.CanExecuteCommand("TruSpaceShowHide").IsChecked);
            Viewpoint v = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value;
            // The demo's first scanner stands at (2, 2, 1.5), the nearest one to (3, 3), so the
            // camera moves to x = 2 at a height of 1.5.
            Assert.Equal(2, v.Position.X, 6);
            Assert.Equal(1.5, v.Position.Z, 6);
            Run("TruSpaceShowHide");
            Assert.False(ribbon.CanExecuteCommand("TruSpaceShowHide").IsChecked);
            Run("TruSpaceClose");
            Run("KeyPlanClose");
        }

        [Fact]
        public void InterferenceCheckCommandShowsAndHidesItsPane()
        {
            Start();
            PluginRecord record = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Zaldevel.IntraClashDetective.ADSK");
            Run("InterferenceCheck");
            // The same command shows the pane the first time and hides it the second.
            Assert.True(((DockPanePlugin)record.LoadedPlugin).Visible);
            Run("InterferenceCheck");
            Assert.False(((DockPanePlugin)record.LoadedPlugin).Visible);
        }

        [Fact]
        public void ClippingManagerAlignsTheViewAlongTheClipsNormal()
        {
            CloudworxHandle h = Start();
            Run("SectionZTop");
            Click(5.5, 5);
            // The dialog's button aligns the view with clip 0. The view becomes orthographic,
            // looking along the section's +Z normal.
            Assert.Contains("[dialog] pressed alignview 0", Pressing("alignview 0", () => Run("ClippingManager")));
            Viewpoint v = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value;
            Assert.Equal(ViewpointProjection.Orthographic, v.Projection);
            Assert.Equal(1, v.ViewDirection.Z, 9);
            h.ResetClipping();
        }

        [Fact]
        public void ScanWorldExplorerAlignsTheViewToTheChosenScanner()
        {
            Start();
            // Scanner 1 is the one at (8, 8, 1.5). Aligning to it gives a perspective view from
            // its position.
            Pressing("alignscanner 1", () => Run("ScanWorldExplorer"));
            Viewpoint v = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value;
            Assert.Equal(ViewpointProjection.Perspective, v.Projection);
            Assert.Equal(new[] { 8.0, 8, 1.5 }, new[] { v.Position.X, v.Position.Y, v.Position.Z });
        }

        [Fact]
        public void EachScannerShowsItsFrustumUntilTheExplorerHidesIt()
        {
            Start();
            System.Func<int> polylines = () =>
            {
                // A fresh Graphics counts the primitives it is given by kind. A kind that was
                // never drawn counts as 0.
                Graphics g = new Graphics(Host.View.View, null);
                ScanWorldService.OverlayRenderModel(Host.View.View, g);
                return g.Drawn.TryGetValue("polyline", out int n) ? n : 0;
            };
            // the demo's scanners at (2, 2, 1.5) and (8, 8, 1.5), five lines a frustum
            Assert.Equal(10, polylines());
            // Hiding scanner 0 leaves the five lines of the other scanner's frustum.
            Pressing("hidescan 0", () => Run("ScanWorldExplorer"));
            Assert.Equal(5, polylines());
        }

        [Fact]
        public void PointInfoPickCentreMakesALineAtTheNextPick()
        {
            CloudworxHandle h = Start();
            Run("PointInfo");
            // The pickcentre button is pressed in the PointInfo dialog that this click opens.
            Pressing("pickcentre", () => Click(5, 5));
            // the pick tool the button asked for starts on the next idle
            System.Windows.Forms.Application.RaiseIdle(System.EventArgs.Empty);
            Assert.Equal(MouseToolFlag.PICK_CENTER, h.CurrentMouseTool);
            // The next pick makes the engine print a line naming the picked point (4.5, 4.5, 0).
            Assert.Contains("[engine] line (4.500, 4.500, 0.000)", Host.NativeOutput(() => Click(4.5, 4.5)));
        }
    }
}
