/*
 * Drives the Interference Check pane through its own buttons, grids and check boxes, the way a
 * user would. Pane() imports the demo scan, merges a three-box OBJ model once per process and
 * keeps it in the static sModel, then opens a new pane with every test deleted. RunTest selects
 * boxes by name, sets the threshold, adds and runs a test, waits for the worker, and reads the
 * results back from ExportText. Dispose undoes the highlights and colours the pane applied, so the
 * next test starts from an unmarked model.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Xunit;

namespace Zaldevel.Tests
{
    /// <summary>
    /// The Interference Check pane on the demo scan with a model of three boxes: one round the
    /// lower column (x, y 4..6, z 0..2.2), one far away, one ending 1 cm before the wall at x = 10.
    /// </summary>
    public class ClashTests : IDisposable
    {
        /// <summary>
        /// Shared by all tests and merged again only when it is null or has been disposed, so the
        /// boxes normally keep their model across tests.
        /// </summary>
        static Model sModel;
        ClashCheckControl mPane;

        /// <summary>
        /// The pane is closed after each test, and what it showed is undone.
        /// </summary>
        public void Dispose()
        {
            // The pane still has to exist when it resets its changes, so this call comes before
            // Dispose.
            mPane?.ResetChangedItem();
            mPane?.Dispose();
        }

        ClashCheckControl Pane(out Document doc)
        {
            // Every test gets a new engine document, but the host model with the boxes is reused
            // while it stays alive.
            Host.ImportDemo();
            doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            if (sModel == null || sModel.IsDisposed)
            {
                string obj = Path.GetTempFileName() + ".obj";
                // The order Column, Far, NearWall matters: later asserts take Children.First() to
                // be the column.
                File.WriteAllText(obj, Box("Column", 4, 4, 0, 6, 6, 2.2) + Box("Far", 20, 20, 0, 21, 21, 1) + Box("NearWall", 8, 2, 1, 9.99, 4, 2));
                doc.MergeFile(obj);
                // The merged file is the last model in the document.
                sModel = doc.Models.Last();
            }
            // It is also stored in mPane so that Dispose can clean it up whether the test passes
            // or fails.
            ClashCheckControl pane = mPane = new ClashCheckControl();
            pane.CreateControl();
            // ExportText and LoadClash are static, so tests can outlive a pane; deleting them all
            // gives each test an empty list.
            Press(pane, LSTR.DeleteAll);
            return pane;
        }

        /// <summary>
        /// Counts the vertices written so far, because OBJ face indices count across the whole file
        /// and each box's faces must point at its own eight vertices.
        /// </summary>
        static int sVertex;
        /// <summary>
        /// Vertex i takes its corner from its bits: bit 0 picks x1 over x0, bit 1 picks y1 and bit
        /// 2 picks z1, so i = 5 (binary 101) is (x1, y0, z1). The 36 face indices form 12
        /// triangles, two per side. Indices get +1 because OBJ counts from 1. For the second box
        /// sVertex is 8, so the face 0 1 3 is written as "f 9 10 12".
        /// </summary>
        static string Box(string name, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            string s = "o " + name + "\n";
            for (int i = 0; i < 8; i++)
                s += FormattableString.Invariant($"v {((i & 1) != 0 ? x1 : x0)} {((i & 2) != 0 ? y1 : y0)} {((i & 4) != 0 ? z1 : z0)}\n");
            int[] faces = { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5, 0, 4, 5, 0, 5, 1, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3 };
            for (int f = 0; f < faces.Length; f += 3)
                s += $"f {sVertex + faces[f] + 1} {sVertex + faces[f + 1] + 1} {sVertex + faces[f + 2] + 1}\n";
            sVertex += 8;
            return s;
        }

        static void Press(Control pane, string text)
        {
            Func<Control, Button> find = null;
            // Buttons directly inside c are checked first. After that the search goes depth-first
            // through the child controls and returns the first match.
            find = c => c.Controls.OfType<Button>().FirstOrDefault(b => b.Text == text) ?? c.Controls.Cast<Control>().Select(find).FirstOrDefault(b => b != null);
            find(pane).PerformClick();
        }

        /// <summary>
        /// Only the merged model's top-level items are matched by display name; names with no
        /// matching item select nothing.
        /// </summary>
        static void Select(Document doc, params string[] names) =>
            doc.CurrentSelection.CopyFrom(sModel.RootItem.Children.Where(i => names.Contains(i.DisplayName)));

        static string[] RunTest(ClashCheckControl pane, Document doc, decimal threshold, params string[] names)
        {
            Select(doc, names);
            // The threshold is the first NumericUpDown in the pane's first FlowLayoutPanel.
            pane.Controls.OfType<FlowLayoutPanel>().First().Controls.OfType<NumericUpDown>().First().Value = threshold;
            Press(pane, LSTR.AddTest);
            Press(pane, LSTR.Run);
            // Polls for at most 500 × 10 ms, that is five seconds, before the assert below fails.
            for (int i = 0; i < 500 && pane.IsRunning(); i++) Thread.Sleep(10);
            Assert.False(pane.IsRunning());
            // the worker hands the refresh of the grids to the pane's thread
            System.Windows.Forms.Application.DoEvents();
            // Lines are split on CRLF and the header line is skipped. Each remaining line is one
            // result, tab-separated: test name, clash name, point count, status.
            return ClashCheckControl.ExportText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
        }

        [Fact]
        public void RunFindsThePointsOfEachCrossingItemAndNoneElsewhere()
        {
            ClashCheckControl pane = Pane(out Document doc);
            string[] results = RunTest(pane, doc, 0.01M, "Column", "Far");
            // Far touches no scan points, so the only result belongs to the column.
            string line = Assert.Single(results);
            string[] f = line.Split('\t');
            Assert.Equal("Test01", f[0]);
            Assert.Equal("Clash001", f[1]);
            // the column up to z = 2 and the floor under the box
            Assert.Equal(12 * 5 + 25, int.Parse(f[2]));
            Assert.Equal("New", f[3]);

            // choosing the result highlights its points and colours the item
            DataGridView resultGrid = pane.Controls.OfType<DataGridView>().First(g => g.Dock == DockStyle.Fill);
            resultGrid.CurrentCell = resultGrid.Rows[0].Cells[0];
            pane.ApplyCurrentSettingForCurrentClash();
            // 85 is the same 12 × 5 + 25 points as the result's count.
            Assert.Equal(85, Host.Handle.HilitPoints.Count);
            Assert.NotNull(sModel.RootItem.Children.First().OverrideColor);
            // Hiding the pane removes both the highlight points and the colour override.
            pane.OnVisibleChanged();
            Assert.Empty(Host.Handle.HilitPoints);
            Assert.Null(sModel.RootItem.Children.First().OverrideColor);

            // an empty selection adds no test
            doc.CurrentSelection.Clear();
            // The list is emptied first, so if the add with no selection did nothing, the export
            // is only the header.
            Press(pane, LSTR.DeleteAll);
            Press(pane, LSTR.AddTest);
            Assert.Equal(ClashTest.GetHeader(), ClashCheckControl.ExportText());
        }

        [Theory]
        [InlineData(0.02, 5 * 3)]
        [InlineData(0.005, 0)]
        public void ThresholdDecidesWhetherNearPointsClash(double threshold, int expected)
        {
            ClashCheckControl pane = Pane(out Document doc);
            // NearWall ends at x = 9.99, 1 cm from the wall. With a 2 cm threshold the wall points
            // at y 2, 2.5 … 4 (5 values) and z 1, 1.5, 2 (3 values) clash, giving 15. With 0.5 cm
            // nothing clashes and the result list is empty.
            string[] results = RunTest(pane, doc, (decimal)threshold, "NearWall");
            // the wall points at y 2..4, z 1..2 are 1 cm from the box
            Assert.Equal(expected, results.Length == 0 ? 0 : int.Parse(results[0].Split('\t')[2]));
        }

        [Fact]
        public void TestsSurviveSaveAndLoadAndExport()
        {
            ClashCheckControl pane = Pane(out Document doc);
            RunTest(pane, doc, 0.01M, "Column");
            string exported = ClashCheckControl.ExportText();
            // The project gets the plug-in's own extension from StaticUtility.
            string project = Path.GetTempFileName() + StaticUtility.Extension;
            pane.SaveClash(project);
            Press(pane, LSTR.DeleteAll);
            // After DeleteAll, loading the saved project must bring back exactly the same exported
            // text.
            ClashCheckControl.LoadClash(project);
            Assert.Equal(exported, ClashCheckControl.ExportText());

            string file = Path.GetTempFileName();
            // CW_SELECT_FILE supplies the path that the Export button's file choice returns. It is
            // cleared in finally so later tests do not get the same path.
            Environment.SetEnvironmentVariable("CW_SELECT_FILE", file);
            try { Press(pane, LSTR.Export); }
            finally { Environment.SetEnvironmentVariable("CW_SELECT_FILE", null); }
            Assert.Equal(exported, File.ReadAllText(file));
            // Clears the tests so nothing carries over through the static store.
            Press(pane, LSTR.DeleteAll);
        }

        static DataGridView Grid(Control pane, DockStyle dock) => pane.Controls.OfType<DataGridView>().First(g => g.Dock == dock);

        [Fact]
        public void AResultsStatusIsChosenInItsCell()
        {
            ClashCheckControl pane = Pane(out Document doc);
            RunTest(pane, doc, 0.01M, "Column");
            DataGridView results = Grid(pane, DockStyle.Fill);
            results.CurrentCell = results.Rows[0].Cells[LSTR.Status];
            // BeginEdit(true) opens the status cell's combo box as its editing control.
            Assert.True(results.BeginEdit(true));
            ((ComboBox)results.EditingControl).SelectedItem = LSTR.Active;
            Assert.True(results.EndEdit());
            // The second export line is the first result, and its fourth field is the status.
            Assert.Equal(LSTR.Active, ClashCheckControl.ExportText().Split('\n')[1].Split('\t')[3]);
            // the test's counts follow: no new result, one active
            DataGridViewRow test = Grid(pane, DockStyle.Top).Rows[0];
            Assert.Equal(new object[] { 0, 1 }, new[] { test.Cells[LSTR.New].Value, test.Cells[LSTR.Active].Value });
        }

        [Fact]
        public void UpdateHighlightsTheCurrentClashWithTheCheckedSetting()
        {
            ClashCheckControl pane = Pane(out Document doc);
            RunTest(pane, doc, 0.01M, "Column");
            DataGridView results = Grid(pane, DockStyle.Fill);
            results.CurrentCell = results.Rows[0].Cells[0];
            // Searches for check boxes two levels below the pane's direct children and picks one
            // by its text.
            Func<string, CheckBox> option = text => pane.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).SelectMany(c => c.Controls.OfType<CheckBox>()).First(b => b.Text == text);
            ModelItem column = sModel.RootItem.Children.First();

            // Chained assignment: both options are checked before Update.
            option(LSTR.HideOthers).Checked = option(LSTR.Transparent).Checked = true;
            Press(pane, LSTR.Update);
            Assert.Equal(new[] { column }, sModel.RootItem.Children.Where(i => !i.IsHidden));
            Assert.Equal(0.5, column.OverrideTransparency);

            option(LSTR.HideOthers).Checked = option(LSTR.Transparent).Checked = false;
            Press(pane, LSTR.Update);
            // After unchecking both and updating again, no item in the whole document stays hidden
            // and the column's transparency is back to 0.
            Assert.DoesNotContain(doc.AllItems, i => i.IsHidden);
            Assert.Equal(0, column.OverrideTransparency);
        }
    }
}
