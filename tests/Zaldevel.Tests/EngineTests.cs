using System.Linq;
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
            Assert.All(Host.Drawn(), p => Assert.InRange(p[2], 1.09, 1.31));
            h.ResetClipping();
            Assert.Equal(672, Host.Drawn().Count);

            // section: the side the normal points to is hidden
            h.AppyClippingByHalfSpace(new PNT3D(0, 0, 0.25), new PNT3D(0, 0, 1));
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
        public void PickNearAProjectedPointReturnsItAndEmptySpaceReturnsNone()
        {
            CloudworxHandle h = Host.ImportDemo();
            Host.TopView();
            // a pixel off the centre (5, 5); the column is 7 px away
            PNT3D hit = h.PickPoint(321, 239, 5, false);
            Assert.Equal(new[] { 5.0, 5.0, 0.0 }, new[] { hit.x, hit.y, hit.z });
            // far outside the cloud: the screen point is unprojected instead
            PNT3D miss = h.PickPoint(10, 10, 5, false);
            Assert.True(miss.x < 0 && miss.y < 0);
        }

        [Fact]
        public void OpeningAProjectIsRefusedByTheLicence()
        {
            CloudworxHandle h = Host.ImportDemo();
            string project = System.IO.Path.GetTempFileName() + StaticUtility.Extension;
            CwApi.SaveProject(project);
            h.ResetClipping();
            CwApi.SaveProject(project);
            // the open document is closed, then the licence refuses the new one
            h.CloseProject();
            Assert.True(h.OpenProject(project));
            Assert.Equal(0, CwApi.ViewIsActive());
            Assert.True(h.mbRequestClose);
            Assert.Equal(0, CloudWorxUtils.LoadLicense());
        }
    }
}
