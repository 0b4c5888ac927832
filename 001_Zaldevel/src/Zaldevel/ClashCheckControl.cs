/*
 * A WinForms pane for clash tests between host model items and the point cloud. Buttons make tests
 * from the host selection, run, reset, delete and export them. A run builds one mesh per item on
 * the UI thread, then queues one ClashTask per mesh on mProcessor. RunAlgorithm collects the cloud
 * points inside or near each mesh and posts a grid refresh through BeginInvoke. The tests live in
 * static sTests, which SaveClash and LoadClash write to and read from a tab-separated ".clash"
 * file beside the project. Choosing a result highlights it, and ResetChangedItem undoes that
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using SelviZa.CbcIO;
using SelviZa.CloudWorx;
using Point3D = SelviZa.LinearAlgebra.Point3D;

namespace Zaldevel
{
	/// <summary>
	/// The Interference Check pane: clash tests between selected model items and the point cloud,
	/// run on a worker thread, their results, and their display options.
	/// </summary>
	public partial class ClashCheckControl : UserControl, ILongRun, IProgressUpdater
	{
		/// <summary>
		/// The tests of the open project, shared by every pane instance.
		/// </summary>
		static readonly List<ClashTest> sTests = new List<ClashTest>();
		/// <summary>
		/// The last pane constructed. The static LoadClash refreshes this pane.
		/// </summary>
		static ClashCheckControl sActive;

		/// <summary>
		/// Given this pane twice, as the ILongRun and the IProgressUpdater it implements. IsRunning
		/// reports its IsBusy.
		/// </summary>
		private readonly ClashProcessor mProcessor;
		/// <summary>
		/// Items whose colour, transparency or visibility were overridden for the current clash.
		/// ResetChangedItem resets them and clears the list.
		/// </summary>
		private readonly List<ModelItem> mChangedItems = new List<ModelItem>();
		/// <summary>
		/// Returned by IsCancel. Set when the pane is hidden, and cleared at each RunTest.
		/// </summary>
		private bool mCancel;
		/// <summary>
		/// Copied from the test in RunTest and read by RunAlgorithm on the worker thread.
		/// </summary>
		private double mThreshold;
		/// <summary>
		/// Threshold for new tests, from 0 to 10 in steps of 0.005. AddTest copies it into each
		/// test.
		/// </summary>
		private readonly NumericUpDown mThresholdBox = new NumericUpDown { DecimalPlaces = 3, Increment = 0.005M, Maximum = 10, Value = 0.01M, Width = 70 };
		private readonly DataGridView mTestGrid = NewGrid();
		private readonly DataGridView mResultGrid = NewGrid();
		private readonly CheckBox mHideOthers = NewOption(LSTR.HideOthers), mTransparent = NewOption(LSTR.Transparent),
			mZoomTo = NewOption(LSTR.ZoomToObj), mModelColor = NewOption(LSTR.ThreeDItem), mBold = NewOption(LSTR.Bold);
		/// <summary>
		/// Remembers whether HideOther ran, so ResetChangedItem calls UnHideOther only then.
		/// </summary>
		private bool mHidOthers;

		public ClashCheckControl()
		{
			mProcessor = new ClashProcessor(this, this);
			// made now: made by the first cell edit, it would re-bind the grids in the middle of it
			BindingContext = new BindingContext();
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			AddButton(buttons, LSTR.AddTest, (s, e) => AddTest());
			AddButton(buttons, LSTR.Run, (s, e) => RunTest(SelectedTest));
			AddButton(buttons, LSTR.UpdateAll, (s, e) => sTests.ForEach(RunTest));
			AddButton(buttons, LSTR.Delete, (s, e) => { ResetChangedItem(); sTests.Remove(SelectedTest); RefreshTests(); });
			AddButton(buttons, LSTR.DeleteAll, (s, e) => { ResetChangedItem(); sTests.Clear(); RefreshTests(); });
			AddButton(buttons, LSTR.ResetAll, (s, e) => { ResetChangedItem(); sTests.ForEach(t => t.Init()); RefreshTests(); });
			AddButton(buttons, LSTR.Export, (s, e) => Export());
			buttons.Controls.Add(new Label { Text = LSTR.Threshold, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
			buttons.Controls.Add(mThresholdBox);

			foreach (string column in new[] { LSTR.Name, LSTR.Status, LSTR.Clashes, LSTR.New, LSTR.Active, LSTR.Reviewed, LSTR.Approved, LSTR.Resolved, "Last Run" })
				mTestGrid.Columns.Add(column, column);
			mTestGrid.Dock = DockStyle.Top;
			mTestGrid.Height = 120;
			mTestGrid.SelectionChanged += (s, e) => RefreshResults();

			// The result columns follow ClashTest's header minus its first field. RefreshResults
			// fills each row from the result's ToString split on tabs, so both must give the same
			// fields in the same order.
			foreach (string column in ClashTest.GetHeader().Trim().Split('\t').Skip(1))
			{
				if (column == LSTR.Status)
				{
					DataGridViewComboBoxColumn status = new DataGridViewComboBoxColumn { Name = column, HeaderText = column };
					status.Items.AddRange(LSTR.New, LSTR.Active, LSTR.Reviewed, LSTR.Approved, LSTR.Resolved, LSTR.Missing);
					mResultGrid.Columns.Add(status);
				}
				else
					mResultGrid.Columns.Add(column, column);
			}
			mResultGrid.Dock = DockStyle.Fill;
			mResultGrid.ReadOnly = false;
			// Only Status and Comments can be edited, and ResultEdited writes them back to the
			// result.
			foreach (DataGridViewColumn column in mResultGrid.Columns) column.ReadOnly = column.Name != LSTR.Status && column.Name != LSTR.Comments;
			// Moving to another result re-applies the highlight to the newly current one.
			mResultGrid.SelectionChanged += (s, e) => ApplyCurrentSettingForCurrentClash();
			mResultGrid.CellValueChanged += ResultEdited;

			// the highlight setting: each check box writes its option, Update highlights the
			// current clash again with it
			HighLightOption option = StaticUtility.GlobalCWorxHnd?.mHighLightOption ?? default(HighLightOption);
			mHideOthers.Checked = option.IsHideOther;
			mTransparent.Checked = option.IsTransparent;
			mZoomTo.Checked = option.IsZoomTo;
			mModelColor.Checked = option.IsModelColor;
			mBold.Checked = option.IsDrawLine;
			FlowLayoutPanel setting = new FlowLayoutPanel { Dock = DockStyle.Fill };
			setting.Controls.Add(new Label { Text = LSTR.Isolation + ":", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
			setting.Controls.AddRange(new Control[] { mHideOthers, mTransparent, mZoomTo, mModelColor });
			setting.Controls.Add(new Label { Text = LSTR.PointCloud + ":", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
			setting.Controls.Add(mBold);
			AddButton(setting, LSTR.Update, (s, e) => new ClashTasks(new OneTask(this)).UpdateCount());
			foreach (CheckBox box in new[] { mHideOthers, mTransparent, mZoomTo, mModelColor, mBold })
				box.CheckedChanged += (s, e) => WriteSetting();
			GroupBox group = new GroupBox { Text = LSTR.Setting, Dock = DockStyle.Bottom, Height = 100 };
			group.Controls.Add(setting);

			// WinForms docks the last-added control first. The buttons therefore take the top,
			// then the test grid and the label below them, the group takes the bottom, and the
			// result grid fills what is left.
			Controls.Add(mResultGrid);
			Controls.Add(group);
			Controls.Add(new Label { Text = LSTR.Results, Dock = DockStyle.Top, Height = 18 });
			Controls.Add(mTestGrid);
			Controls.Add(buttons);
			sActive = this;
			RefreshTests();
		}

		static DataGridView NewGrid() => new DataGridView
		{
			AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
			SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
		};

		static CheckBox NewOption(string text) => new CheckBox { Text = text, AutoSize = true };

		/// <summary>
		/// The check boxes into the highlight option of the current handle.
		/// </summary>
		void WriteSetting()
		{
			CloudworxHandle handle = StaticUtility.GlobalCWorxHnd;
			if (handle == null) return;
			handle.mHighLightOption.IsHideOther = mHideOthers.Checked;
			handle.mHighLightOption.IsTransparent = mTransparent.Checked;
			handle.mHighLightOption.IsZoomTo = mZoomTo.Checked;
			handle.mHighLightOption.IsModelColor = mModelColor.Checked;
			handle.mHighLightOption.IsDrawLine = mBold.Checked;
		}

		static void AddButton(Control parent, string text, EventHandler click)
		{
			Button button = new Button { Text = text, AutoSize = true };
			button.Click += click;
			parent.Controls.Add(button);
		}

		/// <summary>
		/// The Tag set in RefreshTests or RefreshResults. It is null when no row is current.
		/// </summary>
		ClashTest SelectedTest => mTestGrid.CurrentRow?.Tag as ClashTest;
		ClashCheckResult SelectedResult => mResultGrid.CurrentRow?.Tag as ClashCheckResult;

		/// <summary>
		/// A new test of the host's current selection and the threshold; none for an empty
		/// selection.
		/// </summary>
		public void AddTest()
		{
			// A missing handle or selection gives null, which is handled like an empty list.
			List<ModelItem> items = StaticUtility.GlobalCWorxHnd?.NWApplication.GetCurrentSelection()?.ToList();
			if (items == null || items.Count == 0) return;
			ClashTest test = new ClashTest
			{
				Name = LSTR.Test + (sTests.Count + 1).ToString("D2"),
				Select = items,
				SelectModelItemIds = items.Select(ToObjectId).ToList(),
				Threshold = (double)mThresholdBox.Value
			};
			sTests.Add(test);
			RefreshTests();
			// Making the new row current fills the result grid through SelectionChanged.
			mTestGrid.CurrentCell = mTestGrid.Rows[mTestGrid.Rows.Count - 1].Cells[0];
		}

		/// <summary>
		/// Builds each selected item's mesh and queues one clash task per mesh.
		/// </summary>
		void RunTest(ClashTest test)
		{
			if (test == null || test.Select == null || StaticUtility.GlobalCWorxHnd == null) return;
			mCancel = false;
			mThreshold = test.Threshold;
			// Meshes are built here on the UI thread, inside the AutoBusyFlag scope. Only the
			// clash search is queued to the worker.
			using (new AutoBusyFlag(this))
			{
				test.ListMesh = new List<Mesh>();
				// Items disposed since the test was made are skipped.
				foreach (ModelItem item in test.Select.Where(i => !i.IsDisposed))
				{
					CyGuiTask guiTask = new CyGuiTask(item, this, this);
					guiTask.RunGuiTask();
					test.ListMesh.Add(guiTask.mesh);
				}
			}
			test.SetLastRun();
			ClashTasks tasks = new ClashTasks(test);
			// With no mesh, no task is queued, so the test is finished here.
			if (test.ListMesh.Count == 0) test.OnFinish();
			// This test's grid row, handed to every task. It is null if the test has no row.
			DataGridViewRow row = mTestGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == test);
			foreach (Mesh mesh in test.ListMesh)
				mProcessor.AddJob(new ClashTask(tasks, row, test, true, mesh));
			RefreshTests();
		}

		/// <summary>
		/// Worker thread: the cloud points inside the mesh or within the threshold of its surface
		/// become one result of the task's test.
		/// </summary>
		void ILongRun.RunAlgorithm(ClashTask task, IProgressUpdater updater)
		{
			// Runs on the worker thread, so the only UI work here goes through BeginInvoke.
			Mesh mesh = task._Mesh;
			mesh.CalculateBox(updater);
			List<Point3D> hits = new List<Point3D>();
			HashSet<Point3D> seen = new HashSet<Point3D>();
			// The cloud is queried once per fragment box. A point returned by several boxes is
			// tested only once, because seen.Add returns false for a repeat.
			foreach (Point3D[] cadBox in mesh.mFragBox)
			{
				if (updater.IsCancel()) break;
				// Copies the corners, so converting them with FromCad leaves the mesh's own boxes
				// in CAD units.
				Point3D[] box = cadBox.ToArray();
				for (int i = 0; i < box.Length; i++) NavisworksApplication.FromCad(ref box[i]);
				IList<Point3D> points = StaticUtility.GlobalCWorxHnd.QueryPointsByBox(box, mThreshold);
				// A null answer from the query counts as no points.
				if (points == null) continue;
				foreach (Point3D p in points)
					if (seen.Add(p) && mesh.IsInSide(p, mThreshold)) hits.Add(p);
			}
			// A mesh with no hit adds no result.
			if (hits.Count > 0)
				task.ClashData.AddResult(new ClashCheckResult(mesh._item, hits) { ClashedObjId = ToObjectId(mesh._item) });
			// Only the call whose Done returns true refreshes, and only while the pane has a
			// window handle, which BeginInvoke needs.
			if (task.Done() && task.UpdateUI && IsHandleCreated)
				BeginInvoke((MethodInvoker)RefreshTests);
		}

		public bool IsCancel() => mCancel;

		public bool IsRunning() => mProcessor.IsBusy;

		/// <summary>
		/// Highlights the chosen result's points and applies the display options to its item.
		/// </summary>
		public void ApplyCurrentSettingForCurrentClash()
		{
			ClashCheckResult result = SelectedResult;
			CloudworxHandle handle = StaticUtility.GlobalCWorxHnd;
			// Does nothing without a result or handle, or while the pane is being disposed.
			if (result == null || handle == null || Disposing || IsDisposed) return;
			// Undoes the previous clash's overrides and points first, so highlights do not pile
			// up.
			ResetChangedItem();
			// Passes a copy, so the handle's list and the result's Points stay separate.
			if (result.Points != null) handle.AddRangeHilightPoint(new List<Point3D>(result.Points));
			ModelItem item = result.ModelItem;
			if (item != null && !item.IsDisposed)
			{
				HighLightOption option = handle.mHighLightOption;
				mChangedItems.Add(item);
				if (option.IsModelColor) handle.NWApplication.OverrideColor(item, option.ModelColor);
				if (option.IsTransparent) handle.NWApplication.OverrideTransparent(item, option.TransparentValue);
				if (option.IsHideOther) handle.NWApplication.HideOther(new ModelItemCollection { item });
				mHidOthers = option.IsHideOther;
				if (option.IsZoomTo) handle.NWApplication.ZoomTo(item);
			}
			// One view update after all the overrides.
			handle.UpdateView();
		}

		/// <summary>
		/// Undoes the display options and drops the highlight points.
		/// </summary>
		public void ResetChangedItem()
		{
			CloudworxHandle handle = StaticUtility.GlobalCWorxHnd;
			if (handle == null) return;
			if (mHidOthers) handle.NWApplication.UnHideOther();
			mHidOthers = false;
			foreach (ModelItem item in mChangedItems) handle.NWApplication.ResetItem(item);
			mChangedItems.Clear();
			handle.ClearHilightPoints();
			handle.UpdateView();
		}

		public new void OnVisibleChanged()
		{
			// Hiding the pane raises the cancel flag and undoes the highlight. Showing it again
			// clears the flag.
			mCancel = !Visible;
			ResetChangedItem();
		}

		void ResultEdited(object sender, DataGridViewCellEventArgs e)
		{
			// Header-row events, whose index is -1, and rows without a result are ignored.
			if (e.RowIndex < 0 || !(mResultGrid.Rows[e.RowIndex].Tag is ClashCheckResult result)) return;
			string column = mResultGrid.Columns[e.ColumnIndex].Name;
			object value = mResultGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			if (column == LSTR.Status)
			{
				result.ResultStatusFromString(value as string);
				// Approval stamps the current time and the Windows user name. Other statuses leave
				// earlier stamps as they are.
				if (result.eStatus == ClashResultStatus.Approved)
				{
					result.Approved = DateTime.Now;
					result.ApprovedBy = Environment.UserName;
				}
			}
			else if (column == LSTR.Comments)
				result.Description = value as string ?? "";
			// the test's counts follow the edit
			if (SelectedTest != null) mTestGrid.CurrentRow.SetValues(TestRow(SelectedTest));
		}

		void RefreshTests()
		{
			if (Disposing || IsDisposed) return;
			// Read before Rows.Clear, since clearing changes the current row. The test is matched
			// again by reference below.
			ClashTest selected = SelectedTest;
			mTestGrid.Rows.Clear();
			foreach (ClashTest t in sTests)
			{
				int row = mTestGrid.Rows.Add(TestRow(t));
				mTestGrid.Rows[row].Tag = t;
				if (t == selected) mTestGrid.CurrentCell = mTestGrid.Rows[row].Cells[0];
			}
			RefreshResults();
		}

		static object[] TestRow(ClashTest t)
		{
			int clashes = 0, n = 0, active = 0, reviewed = 0, approved = 0, resolved = 0;
			// The counts come back through the ref parameters, each starting from zero.
			t.GetStatus(ref clashes, ref n, ref active, ref reviewed, ref approved, ref resolved);
			return new object[] { t.Name, t.eStatus, clashes, n, active, reviewed, approved, resolved, t.LastRunTime() };
		}

		void RefreshResults()
		{
			if (Disposing || IsDisposed) return;
			mResultGrid.Rows.Clear();
			ClashTest test = SelectedTest;
			if (test == null) return;
			foreach (ClashCheckResult r in test.GetResult())
			{
				int row = mResultGrid.Rows.Add(r.ToString().Split('\t'));
				mResultGrid.Rows[row].Tag = r;
			}
		}

		/// <summary>
		/// Every result of every test as tab-separated text.
		/// </summary>
		internal static string ExportText()
		{
			string text = ClashTest.GetHeader();
			// Each test appends its own lines to text after the header.
			foreach (ClashTest t in sTests) t.Export(ref text);
			return text;
		}

		void Export()
		{
			string path = "";
			// Writes only when SelectFile returns 0 and a path was given.
			if (CwUtil.SelectFile(LSTR.Export, string.Format(LSTR.FilterAllFilesFmt, "Text", "txt"), "txt", ref path, true, false) == 0 && path.Length > 0)
				File.WriteAllText(path, ExportText());
		}

		static ModelItemObjectId ToObjectId(ModelItem item)
		{
			// The item's index among its model's root and descendants, or -1 if it is absent.
			// Together with the file name and display name, it lets FromObjectId find the item
			// again.
			int index = item.Model.RootItem.DescendantsAndSelf.ToList().IndexOf(item);
			return new ModelItemObjectId(item.Model.FileName, index, item.DisplayName);
		}

		static ModelItem FromObjectId(ModelItemObjectId id)
		{
			Model model = Autodesk.Navisworks.Api.Application.ActiveDocument.Models.FirstOrDefault(m => m.FileName == id.FileName);
			if (model == null) return null;
			List<ModelItem> items = model.RootItem.DescendantsAndSelf.ToList();
			// Trusts the index only if the name there still matches. Otherwise it falls back to
			// the first item with that display name, or null.
			if (id.ObjectIndex >= 0 && id.ObjectIndex < items.Count && items[id.ObjectIndex].DisplayName == id.Name) return items[id.ObjectIndex];
			return items.FirstOrDefault(i => i.DisplayName == id.Name);
		}

		/// <summary>
		/// The item's box in the units of the cloud queries.
		/// </summary>
		public static CYBBOX GetBBoxFromItem(ModelItem item)
		{
			BoundingBox3D box = item.BoundingBox();
			CYBBOX result;
			// Each coordinate goes through FromCad into the units the cloud queries use.
			result.minCorner = new PNT3D(NavisworksApplication.FromCad(box.Min.X), NavisworksApplication.FromCad(box.Min.Y), NavisworksApplication.FromCad(box.Min.Z));
			result.maxCorner = new PNT3D(NavisworksApplication.FromCad(box.Max.X), NavisworksApplication.FromCad(box.Max.Y), NavisworksApplication.FromCad(box.Max.Z));
			return result;
		}

		static string ClashFile(string projectFile) => projectFile + ".clash";
		/// <summary>
		/// Tabs and line breaks would split fields or records in the .clash file, so they become
		/// spaces.
		/// </summary>
		static string Escape(string s) => (s ?? "").Replace('\t', ' ').Replace("\r", " ").Replace("\n", " ");
		/// <summary>
		/// "R" under the invariant culture round-trips each double and never writes a decimal
		/// comma, which would clash with the "," and ";" in point lists.
		/// </summary>
		static string Num(double d) => d.ToString("R", CultureInfo.InvariantCulture);

		/// <summary>
		/// Writes the tests, their items and results to a plain file beside the project file.
		/// </summary>
		public void SaveClash(string projectFile)
		{
			List<string> lines = new List<string>();
			foreach (ClashTest t in sTests)
			{
				// Each test line is followed by its item and result lines. LoadClash attaches
				// those lines to the last test line read.
				lines.Add(string.Join("\t", "test", Escape(t.Name), Num(t.Threshold), t.eStatus, t.lastRun.Ticks));
				foreach (ModelItemObjectId id in t.SelectModelItemIds ?? new List<ModelItemObjectId>())
					lines.Add(string.Join("\t", "item", Escape(id.FileName), id.ObjectIndex, Escape(id.Name)));
				foreach (ClashCheckResult r in t.GetResult())
				{
					ModelItemObjectId id = r.ClashedObjId;
					string points = string.Join(";", (r.Points ?? new List<Point3D>()).Select(p => Num(p.X) + "," + Num(p.Y) + "," + Num(p.Z)));
					// Fields 1 to 10 are the ones LoadClash reads back. Fields 7 to 9 hold the
					// object id, or an empty file name and -1 when there is none. Field 10 holds
					// the points as "x,y,z;x,y,z".
					lines.Add(string.Join("\t", "result", Escape(r.Name), r.eStatus, r.Found.Ticks, Escape(r.ApprovedBy), r.Approved.Ticks,
						Escape(r.Description), Escape(id?.FileName), id?.ObjectIndex ?? -1, Escape(id?.Name), points));
				}
			}
			File.WriteAllLines(ClashFile(projectFile), lines);
		}

		/// <summary>
		/// Reads the tests saved beside the project file and finds their items in the open
		/// document; no file means no tests.
		/// </summary>
		public static void LoadClash(string projectFile)
		{
			// Replaces the tests instead of merging them.
			sTests.Clear();
			string file = ClashFile(projectFile);
			if (File.Exists(file))
			{
				ClashTest test = null;
				foreach (string line in File.ReadAllLines(file))
				{
					string[] f = line.Split('\t');
					// Item and result lines before the first test line are dropped, because test
					// is still null.
					if (f[0] == "test")
					{
						test = new ClashTest { Name = f[1], Threshold = double.Parse(f[2], CultureInfo.InvariantCulture), SelectModelItemIds = new List<ModelItemObjectId>(), Select = new List<ModelItem>() };
						test.eStatus = (ClashStatus)Enum.Parse(typeof(ClashStatus), f[3]);
						test.lastRun = new DateTime(long.Parse(f[4]));
						sTests.Add(test);
					}
					else if (f[0] == "item" && test != null)
					{
						ModelItemObjectId id = new ModelItemObjectId(f[1], int.Parse(f[2]), f[3]);
						test.SelectModelItemIds.Add(id);
						ModelItem item = FromObjectId(id);
						// Items missing from the open document keep their id but stay out of
						// Select, so a run skips them.
						if (item != null) test.Select.Add(item);
					}
					else if (f[0] == "result" && test != null)
					{
						// An empty file name marks a result saved without an object id.
						ModelItemObjectId id = f[7].Length > 0 ? new ModelItemObjectId(f[7], int.Parse(f[8]), f[9]) : null;
						List<Point3D> points = f[10].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
							.Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
							.Select(v => new Point3D(v[0], v[1], v[2])).ToList();
						// An empty ApprovedBy comes back as null, not as an empty string.
						ClashCheckResult r = new ClashCheckResult(id == null ? null : FromObjectId(id), points)
						{
							Name = f[1], Found = new DateTime(long.Parse(f[3])), ApprovedBy = f[4].Length > 0 ? f[4] : null,
							Approved = new DateTime(long.Parse(f[5])), Description = f[6], ClashedObjId = id
						};
						r.eStatus = (ClashResultStatus)Enum.Parse(typeof(ClashResultStatus), f[2]);
						test.results.Add(r);
					}
				}
			}
			// Posted with BeginInvoke, so the grids are rebuilt on the active pane's UI thread.
			if (sActive != null && sActive.IsHandleCreated) sActive.BeginInvoke((MethodInvoker)sActive.RefreshTests);
		}
	}
}
