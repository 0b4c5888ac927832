/*
 * Tests the library pieces under the commands: a host save also saving the point project, the
 * Information form following the selection, conversion between the document's units and an origin
 * offset, the limit box edge lines, the clipping normal for each mouse tool, native string lists,
 * and the mesh inside test. Several tests change shared state in the active document or the handle
 * (units, mouse tool, selection, merged models) and set it back, some in finally blocks. The
 * Point3D, Vector3D and Quaternion aliases pick the SelviZa.LinearAlgebra types over the host API
 * types with the same names.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Navisworks.Api;
using SelviZa.CloudWorx;
using Xunit;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Quaternion = SelviZa.LinearAlgebra.Quaternion;
using Vector3D = SelviZa.LinearAlgebra.Vector3D;

namespace Zaldevel.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void FileSavedAndSelectionHandlersRun()
        {
            CloudworxHandle h = Host.ImportDemo();
            Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            // a host save also saves the point project
            h.ApplyClippingByHalfSpace(new PNT3D(0, 0, 1), new PNT3D(0, 0, 1));
            Assert.NotEqual(0, CwApi.ContentChanged());
            doc.SaveFile(Path.GetTempFileName());
            Assert.Equal(0, CwApi.ContentChanged());
            h.ResetClipping();
            // The reset changes the content again, so the project is saved to leave nothing
            // pending for the next test.
            CwApi.SaveProject(Path.GetTempFileName());

            // the Information form the ribbon opens follows the selection
            PluginTests.Run("Information");
            // The ListBox is the first control of the form titled with LSTR.Information.
            var list = (System.Windows.Forms.ListBox)StaticUtility.FindForm(LSTR.Information).Controls[0];
            doc.CurrentSelection.CopyFrom(new[] { doc.Models[0].RootItem });
            Assert.Single(list.Items);
            // The form is closed and the selection cleared so later tests start without them.
            StaticUtility.FindForm(LSTR.Information).Close();
            doc.CurrentSelection.Clear();
        }

        [Fact]
        public void UnitsAndOriginOffsetConvertBothWays()
        {
            Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            // In millimetres FromCad divides by 1000 and ToCad multiplies by 1000: 5000 mm is 5 m
            // and back.
            doc.Units = Units.Millimeters;
            try
            {
                Assert.Equal(5, NavisworksApplication.FromCad(5000), 9);
                Assert.Equal(5000, NavisworksApplication.ToCad(5), 9);
                // points added to a highlight are converted once
                Host.Handle.AddRangeHilightPoint(new[] { new Point3D(1, 2, 3) });
                Host.Handle.AddRangeHilightPoint(new[] { new Point3D(4, 5, 6) });
                // Each point is converted to millimetres when it is added, so the first point
                // stays at 1000 instead of being scaled again to 1000000 by the second add.
                Assert.Equal(new[] { 1000.0, 4000 }, Host.Handle.HilitPoints.Select(p => p.X));
                Host.Handle.ClearHilightPoints();
            }
            finally { doc.Units = Units.Meters; }

            NavisworksApplication app = Host.Handle.NWApplication;
            CYBBOX far = new CYBBOX { minCorner = new PNT3D(2000, 100, 5), maxCorner = new PNT3D(3000, 500, 9) };
            // For this box far from the origin the transform takes an offset: as traced below, x
            // 2600 becomes 100, which is a shift of 2500 in x, while y and z stay the same.
            app.ResetTransform(far, 1);
            Assert.True(app._HasOffset);
            PNT3D p = new PNT3D(2600, 300, 7);
            app.ApplyTransform(ref p);
            Assert.Equal(new[] { 100.0, 300, 7 }, new[] { p.x, p.y, p.z });

            // the chunked float path reads from point startId on
            double[] source = { 2500, 1, 2, 2501, 3, 4, 2502, 5, 6 };
            float[] chunk = new float[6];
            GCHandle pin = GCHandle.Alloc(source, GCHandleType.Pinned);
            // Converts two points starting at point 1. So 2501, 3, 4 becomes 1, 3, 4 and 2502, 5,
            // 6 becomes 2, 5, 6, written as floats.
            try { app.ApplyTransform(2, 1, pin.AddrOfPinnedObject(), chunk); }
            finally { pin.Free(); }
            Assert.Equal(new float[] { 1, 3, 4, 2, 5, 6 }, chunk);

            // A box near the origin clears the offset.
            app.ResetTransform(new CYBBOX { maxCorner = new PNT3D(10, 10, 10) }, 1);
            Assert.False(app._HasOffset);
        }

        [Fact]
        public void LimitBoxLinesAreTheTwelveEdgesOfTheBoxOnShow()
        {
            LimitBoxEditService service = new LimitBoxEditService();
            // The twelve edges come as 24 endpoints, one pair per edge. In a 1 × 2 × 3 box each
            // edge's length matches exactly one of 1, 2 and 3.
            service.OnLimitBoxShow(new PNT3D(0, 0, 0), new PNT3D(1, 2, 3), true);
            Assert.Equal(24, ScanWorldService.LimitBoxLines.Count);
            for (int i = 0; i < 24; i += 2)
                Assert.Equal(1, new[] { 1.0, 2, 3 }.Count(d => Math.Abs((ScanWorldService.LimitBoxLines[i + 1] - ScanWorldService.LimitBoxLines[i]).Length - d) < 1e-9));

            // the engine's box, turned a quarter about Z, is drawn beside the preview: its edges run
            // along the turned axes
            Quaternion turn = new Quaternion(new Vector3D(0, 0, 1), Math.PI / 2);
            // The turned engine box adds its own 24 endpoints to the preview's 24. After the
            // quarter turn one corner lies at (-2, 0, 0).
            service.OnLimitBoxShow(new Point3D(0, 0, 0), new Point3D(-2, 1, 3), turn, true);
            Assert.Equal(48, ScanWorldService.LimitBoxLines.Count);
            Assert.Contains(ScanWorldService.LimitBoxLines, p => p.DistanceTo(new Point3D(-2, 0, 0)) < 1e-9);

            // the engine's hide-all leaves the preview, which only the tool hides
            service.OnLimitBoxHideAll();
            Assert.Equal(24, ScanWorldService.LimitBoxLines.Count);
            service.OnLimitBoxShow(new PNT3D(0, 0, 0), new PNT3D(0, 0, 0), false);
            Assert.Empty(ScanWorldService.LimitBoxLines);
        }

        [Theory]
        [InlineData(MouseToolFlag.SLICE_XAXIS, 1, 0, 0)]
        [InlineData(MouseToolFlag.SECTION_X_LEFT, -1, 0, 0)]
        [InlineData(MouseToolFlag.SECTION_Y_FRONT, 0, 1, 0)]
        [InlineData(MouseToolFlag.SECTION_Y_BACK, 0, -1, 0)]
        [InlineData(MouseToolFlag.SLICE_ZAXIS, 0, 0, 1)]
        [InlineData(MouseToolFlag.SECTION_Z_BOTTOM, 0, 0, -1)]
        [InlineData(MouseToolFlag.NONE, 0, 0, 1)]
        public void ClippingNormalFollowsTheToolAndTheCameraAxes(MouseToolFlag tool, double x, double y, double z)
        {
            CloudworxHandle h = Host.Handle;
            Host.TopView();
            // The top view looks down -Z. Each slice or section tool gives the normal along its
            // axis and side, and with no tool the normal is +Z. The tool is set back to NONE
            // before the asserts so a failure does not leave it set for other tests.
            h.NWApplication.CurrentMouseTool = tool;
            PNT3D n = h.GetClippingNormal();
            h.NWApplication.CurrentMouseTool = MouseToolFlag.NONE;
            Assert.Equal(x, n.x, 9);
            Assert.Equal(y, n.y, 9);
            Assert.Equal(z, n.z, 9);
        }

        [Fact]
        public void NativeStringListsKeepCharactersFromU8000Up()
        {
            // The Hangul syllables are above U+8000 and must come back unchanged. The second zero
            // ends the list.
            string text = "스캔 1\0B\0\0";
            IntPtr ptr = Marshal.StringToHGlobalUni(text);
            try
            {
                Assert.Equal(new[] { "스캔 1", "B" }, CwUtil.IntPtrToStringArray(ptr));
                string[] names = new string[2];
                // Both names fit in the two-slot array.
                Assert.Equal(2, CwUtil.IntPtrToStringArray(ptr, names));
                Assert.Equal("스캔 1", names[0]);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        [Fact]
        public void MeshTellsInsideFromOutsideOfAClosedBox()
        {
            // Reading Handle here creates the host window and plug-in before the merge.
            Host.Handle.ToString();
            string obj = Path.GetTempFileName() + ".obj";
            // Box is the 0..2 cube made of 12 triangles. Tri is one triangle at z = 4 that uses
            // vertices 9 to 11.
            File.WriteAllText(obj, "o Box\nv 0 0 0\nv 2 0 0\nv 2 2 0\nv 0 2 0\nv 0 0 2\nv 2 0 2\nv 2 2 2\nv 0 2 2\n" +
                "f 1 3 2\nf 1 4 3\nf 5 6 7\nf 5 7 8\nf 1 2 6\nf 1 6 5\nf 2 3 7\nf 2 7 6\nf 3 4 8\nf 3 8 7\nf 4 1 5\nf 4 5 8\n" +
                "o Tri\nv 1 23 4\nv 12 3 4\nv 0 0 4\nf 9 10 11\n");
            Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            doc.MergeFile(obj);
            Model model = doc.Models.Last();
            try
            {
                Mesh mesh = new Mesh(model.RootItem.Children.First(), null);
                // Both points lie inside the cube. The point at x = 3 is outside.
                Assert.True(mesh.IsInSide(new Point3D(0.5, 1.2, 0.7), 0.01));
                Assert.True(mesh.IsInSide(new Point3D(1.3, 0.7, 0.2), 0.01));
                Assert.False(mesh.IsInSide(new Point3D(3, 1, 1), 0.01));
                // x = 2.05 is 5 cm outside the face at x = 2: a 1 cm tolerance leaves it outside,
                // while 10 cm counts it as inside.
                Assert.False(mesh.IsInSide(new Point3D(2.05, 1.2, 0.7), 0.01));
                Assert.True(mesh.IsInSide(new Point3D(2.05, 1.2, 0.7), 0.1));
                // vertices whose coordinate texts join alike stay apart
                Assert.True(new Mesh(model.RootItem.Children.Last(), null).IsInSide(new Point3D(12, 3, 4), 0.01));
                // The triangle lies in the plane x = 0. A ray from x = -1 along +X meets it at (0,
                // 0.5, 0.5). From x = 1 the ray points away from it, and a ray along +Y runs
                // parallel to the plane.
                Assert.True(Mesh.RayIntersectsTriangle(new Point3D(-1, 0.5, 0.5), Vector3D.XAxis, new Point3D(0, 0, 0), new Point3D(0, 2, 0), new Point3D(0, 0, 2)));
                Assert.False(Mesh.RayIntersectsTriangle(new Point3D(1, 0.5, 0.5), Vector3D.XAxis, new Point3D(0, 0, 0), new Point3D(0, 2, 0), new Point3D(0, 0, 2)));
                Assert.False(Mesh.RayIntersectsTriangle(new Point3D(-1, 0.5, 0.5), Vector3D.YAxis, new Point3D(0, 0, 0), new Point3D(0, 2, 0), new Point3D(0, 0, 2)));
                mesh.CalculateBox(null);
                // One fragment box. Each corner's X and Z are 0 or 2, so they lie more than 0.99
                // from 1.
                Assert.Single(mesh.mFragBox);
                Assert.All(mesh.mFragBox[0], c => Assert.True(Math.Abs(c.X - 1) > 0.99 && Math.Abs(c.Z - 1) > 0.99));
            }
            finally { doc.RemoveModel(model); }
        }
    }
}
