using System;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api;
using SelviZa.CloudWorx;
using Xunit;

namespace Zaldevel.Tests
{
    /// <summary>
    /// The point-cloud commands of CloudworxHandle, run on the demo scan (a 10 x 10 m floor of
    /// 441 points at z = 0, a wall of 147 at x = 10, a column of 84 around (5, 5)).
    /// </summary>
    public class EngineTests
    {
        [Fact]
        public void DemoImportThenBoxQueryReturnsThePointsInside()
        {
            CloudworxHandle h = Host.ImportDemo();
            Assert.NotEqual(0, CwApi.ViewIsActive());
            Assert.True(h.IsOpenCloudWorxProj());
            var column = h.QueryPointsByBox(new PNT3D(4.6, 4.6, 0.1), new PNT3D(5.4, 5.4, 3.1), 1000);
            Assert.Equal(12 * 6, column.Count);
            Assert.All(column, p => Assert.InRange(p.z, 0.1, 3.1));
            Assert.Empty(h.QueryPointsByBox(new PNT3D(20, 20, 20), new PNT3D(30, 30, 30), 1000));
            Assert.Equal(10, h.QueryPointsByBox(new PNT3D(-1, -1, -1), new PNT3D(11, 11, 11), 10).Count);
        }

        [Fact]
        public void EachClippingKindRemovesTheRightPointsFromTheDrawnBatches()
        {
            CloudworxHandle h = Host.ImportDemo();
            Host.TopView();
            Assert.Equal(672, Host.Drawn().Count);

            // slice: a slab 0.2 thick around z = 1 keeps the wall and column rings at z = 1
            h.ApplyClipping(new PNT3D(0, 0, 0.9), new PNT3D(0, 0, 1.1), new PNT3D(0, 0, 1));
            Assert.Equal(21 + 12, Host.Drawn().Count);
            h.MoveActiveSlice(true);
            Assert.All(Host.Drawn(), p => Assert.InRange(p.Z, 1.09, 1.31));
            h.ResetClipping();
            Assert.Equal(672, Host.Drawn().Count);

            // section: the side the normal points to is hidden
            h.ApplyClippingByHalfSpace(new PNT3D(0, 0, 0.25), new PNT3D(0, 0, 1));
            Assert.Equal(441 + 21 + 12, Host.Drawn().Count);
            h.ResetClipping();

            // limit box: only the column and the floor under it stay
            h.ApplyClippingByBox(new PNT3D(4.5, 4.5, -1), new PNT3D(5.5, 5.5, 5));
            Assert.Equal(84 + 9, Host.Drawn().Count);
            Assert.NotEmpty(ScanWorldService.LimitBoxLines);
            h.ResetClipping();
            Assert.Empty(ScanWorldService.LimitBoxLines);

            // fence, screen y up: 24 px a metre around the centre (5, 5), a 2.4 m square
            h.ApplyClippingByRectangle(320 - 29, 240 - 29, 320 + 29, 240 + 29, true);
            Assert.Equal(672 - 25 - 84, Host.Drawn().Count);
            h.ResetClipping();
            h.ApplyClippingByRectangle(320 - 29, 240 - 29, 320 + 29, 240 + 29, false);
            Assert.Equal(25 + 84, Host.Drawn().Count);
            h.ResetClipping();
        }

        [Fact]
        public void ProjectsGoThroughThePluginsLoaderToTheViewAndTheMeasurePick()
        {
            // the demo import is drawn through the loader's render callback
            Host.ImportDemo();
            Host.TopView();
            Assert.Equal(672, Host.Drawn().Count);
            Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            doc.Tool.Value = Tool.MeasurePointToPoint;
            try
            {
                // the pixel of (5, 5, 0), and empty space, where the screen point is unprojected
                Point3D hit = NavisHost.MainWindow.MeasurePick(Host.View.View, 321, 241);
                Assert.Equal(new[] { 5.0, 5.0, 0.0 }, new[] { hit.X, hit.Y, hit.Z });
                Point3D miss = NavisHost.MainWindow.MeasurePick(Host.View.View, 10, 470);
                Assert.True(miss.X < 0 && miss.Y < 0);
            }
            finally { doc.Tool.Value = Tool.Select; }

            // saved as a new project, the model reopened from it draws the same points
            string project = Path.GetTempFileName() + StaticUtility.Extension;
            Environment.SetEnvironmentVariable("CW_SELECT_FILE", project);
            try { PluginTests.Run("SaveAs"); }
            finally { Environment.SetEnvironmentVariable("CW_SELECT_FILE", null); }
            Assert.Equal(project, doc.Models.Last().FileName);
            Assert.Equal(672, Host.Drawn().Count);

            // opened as a model, a project reaches the licence, which refuses; the next idle closes it
            PluginTests.Run("Close");
            int models = doc.Models.Count;
            Assert.Contains("licence refused", Host.NativeOutput(() => doc.MergeFile(project)));
            Assert.Equal(models + 1, doc.Models.Count);
            System.Windows.Forms.Application.RaiseIdle(EventArgs.Empty);
            Assert.Equal(models, doc.Models.Count);
            Assert.Equal(0, CwApi.ViewIsActive());
        }
    }
}
