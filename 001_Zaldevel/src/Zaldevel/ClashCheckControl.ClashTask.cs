/*
 * Holds the data and thread plumbing for clash tests that run one task per mesh. A ClashTest keeps
 * a test's results, status and meshes, guarded by lock(this). A ClashTask pairs one mesh with its
 * test and a shared ClashTasks countdown, and ClashProcessor passes each task to an ILongRun
 * algorithm on a worker thread. Done on a task decrements the countdown, and the ITasks gets
 * OnFinish when it reaches zero. CyGuiTask builds a Mesh on the control's UI thread while the
 * calling thread blocks until it is ready.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using SelviZa.CloudWorx;
using SelviZa.CbcIO;
using SelviZa.LinearAlgebra;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Reflection;
using SelviZa.Launcher.Services;
using Autodesk.Navisworks.Api.ComApi;


namespace Zaldevel
{
	class ClashTest : ITasks
	{
		public int iSelectType = 2;
		public int iClashType = 0;
		public string Name;
		public DateTime lastRun;
		public ClashStatus eStatus;
		public List<ModelItem> Select;
		public List<TreeNode> UiSelect;
		public List<ClashCheckResult> results;
		public IList<Mesh> ListMesh;
		public string ErrorMsg;
		public IList<ModelItemObjectId> SelectModelItemIds;
		public double Threshold;

		public ClashTest()
		{
			Select = null;
			UiSelect = null;
			Init();
		}

		/// <summary>
		/// Tallies results per status into a six-slot array indexed by the enum's value, then
		/// copies five slots out; clashes is the full result count, so it also includes any status
		/// not returned here.
		/// </summary>
		public void GetStatus(ref int clashes, ref int New, ref int Active, ref int Reviewed, ref int Approved,
			ref int Resolved)
		{
			int[] status = new int[6];
			this.GetCount(ref status);
			New = status[(int)ClashResultStatus.New];
			Active = status[(int)ClashResultStatus.Active];
			Reviewed = status[(int)ClashResultStatus.Reviewed];
			Approved = status[(int)ClashResultStatus.Approved];
			Resolved = status[(int)ClashResultStatus.Resolved];
			clashes = 0;
			if (results != null)
				clashes = results.Count;
		}

		/// <summary>
		/// Adds to the existing entries rather than resetting them, so the caller must pass a
		/// zeroed array; any status value at or beyond the array length throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void GetCount(ref int[] status)
		{
			lock (this)
			{
				if (results != null)
					foreach (ClashCheckResult rs in results)
					{
						int i = (int)rs.eStatus;
						status[i]++;
					}
			}
		}

		/// <summary>
		/// Stamps the time only on the change into Run, so repeated calls during one run keep the
		/// first start time.
		/// </summary>
		public void SetLastRun()
		{
			lock (this)
			{
				if (eStatus != ClashStatus.Run)
				{
					lastRun = DateTime.Now;
					eStatus = ClashStatus.Run;
				}
			}
		}

		public string LastRunTime()
		{
			lock (this)
			{
				// Init leaves lastRun at DateTime's default of year 1, which this year check
				// treats as never run.
				if (eStatus != ClashStatus.New && lastRun.Year >= 2000)
					return lastRun.ToString();
				return "None";
			}
		}

		public int GetTaskCount()
		{
			return ListMesh.Count;
		}


		/// <summary>
		/// Reached through ClashTasks.UpdateCount once the last mesh task of this test counts down.
		/// </summary>
		public void OnFinish()
		{
			eStatus = ClashStatus.Done;
		}

		/// <summary>
		/// The name comes from the count before adding: with 4 results the name is "Clash005". An
		/// item already present keeps its own name and status and takes the new points; its Found
		/// time and count change only when the point count differs, and only that case returns
		/// true. A result for an unseen item is kept only if its status is New.
		/// </summary>
		public bool AddResult(ClashCheckResult rs)
		{
			lock (this)
			{
				rs.Name = "Clash" + (results.Count + 1).ToString("D3");
				int idx = FindResult(rs);
				bool bUpdated = false;
				if (idx >= 0)
				{
					ClashCheckResult r = results[idx];
					r.Points = rs.Points;
					if (r.PointCount != rs.PointCount)
					{
						r.Found = rs.Found;
						bUpdated = true;
						if (rs.Points != null)
							r.PointCount = rs.Points.Count;
						else r.PointCount = 0;
					}
				}
				else if (rs.eStatus == ClashResultStatus.New)
				{
					bUpdated = true;
					results.Add(rs);
				}
				return bUpdated;
			}
		}

		/// <summary>
		/// Returns a copy of the list so callers can iterate while workers add results; the result
		/// objects themselves are shared.
		/// </summary>
		public IList<ClashCheckResult> GetResult()
		{
			lock (this)
			{
				List<ClashCheckResult> list = new List<ClashCheckResult>();
				if (results != null)
				{
					for (int i = 0; i < results.Count; i++) list.Add(results[i]);
				}
				return list;
			}
		}

		public void SetLastError(string msg)
		{
			lock (this)
			{
				ErrorMsg = msg;
			}
		}

		public void Init()
		{
			eStatus = ClashStatus.New;
			results = new List<ClashCheckResult>();
			ListMesh = new List<Mesh>();
			ErrorMsg = "";
			lastRun = new DateTime();
		}

		/// <summary>
		/// Matches on ModelItem with ==, returning the first index or -1. AddResult calls this
		/// while already holding the same lock, which works because Monitor locks are reentrant.
		/// </summary>
		public int FindResult(ClashCheckResult rs)
		{
			lock (this)
			{
				if (results != null)
					for (int i = 0; i < results.Count; i++)
					{
						if (results[i].ModelItem == rs.ModelItem)
						{
							return i;
						}
					}
			}
			return -1;
		}

		/// <summary>
		/// Appends one line per result, prefixed by the test name, in the column order of
		/// GetHeader.
		/// </summary>
		public void Export(ref string text)
		{
			if (results != null)
				for (int i = 0; i < results.Count; i++)
				{
					text = text + Name + "\t" + results[i].ToString();
					text = text + "\r\n";
				}
		}

		public static string GetHeader()
		{
			string str = "Test\tName\tPoints\tStatus\tFound\tApproved By\tApproved\tComments\r\n";
			return str;
		}
	}


	/// <summary>
	/// One clashing item with its points and review fields; the bounding box is read from the item
	/// at construction and stored as two vectors.
	/// </summary>
	class ClashCheckResult : IComparable<ClashCheckResult>
	{
		public int PointCount;
		public string Name;
		public ModelItem ModelItem;
		public IList<SelviZa.LinearAlgebra.Point3D> Points;
		public ClashResultStatus eStatus;
		public DateTime Found;
		public string ApprovedBy;
		public DateTime Approved;
		public string Description;
		public string Assigned;
		public ModelItemObjectId ClashedObjId;

		public SelviZa.LinearAlgebra.Vector3D _Min;
		public SelviZa.LinearAlgebra.Vector3D _Max;

		public ClashCheckResult(ModelItem pModelItem )
		{
			eStatus = ClashResultStatus.New;
			Found = DateTime.Now;
			ModelItem = pModelItem;
			PointCount = 0;
			Description = "";
			Assigned = "";
			Name = "";
			if (ModelItem != null && !ModelItem.IsDisposed )
			{
				var b = ClashCheckControl.GetBBoxFromItem(ModelItem);
				SetBoundingBox(ToPoint3D(b.minCorner), ToPoint3D(b.maxCorner));
			}
		}

		public ClashCheckResult(ModelItem pModelItem, IList<SelviZa.LinearAlgebra.Point3D> pPoints)
		{
			eStatus = ClashResultStatus.New;
			Found = DateTime.Now;
			ModelItem = pModelItem;
			Points = pPoints;
			PointCount = Points.Count;
			if (ModelItem != null && !ModelItem.IsDisposed)
			{
				var b = ClashCheckControl.GetBBoxFromItem(ModelItem);
				SetBoundingBox(ToPoint3D(b.minCorner), ToPoint3D(b.maxCorner));
			}
		}


		/// <summary>
		/// Sets eStatus as a side effect as well as returning it; unmatched or null strings fall
		/// back to New.
		/// </summary>
		public ClashResultStatus ResultStatusFromString(string str)
		{
			eStatus = ClashResultStatus.New;
			if (string.Compare(str, "New") == 0)
				eStatus = ClashResultStatus.New;
			else if (string.Compare(str, "Active") == 0)
				eStatus = ClashResultStatus.Active;
			else if (string.Compare(str, "Reviewed") == 0)
				eStatus = ClashResultStatus.Reviewed;
			else if (string.Compare(str, "Approved") == 0)
				eStatus = ClashResultStatus.Approved;
			else if (string.Compare(str, "Resolved") == 0)
				eStatus = ClashResultStatus.Resolved;
			return eStatus;
		}
		public int CompareTo(ClashCheckResult comparePart)
		{
			if (comparePart == null)
				return 1;
			else
			{
				// A result with no object id sorts before any result that has one.
				if (ClashedObjId == null) return comparePart.ClashedObjId == null ? 0 : -1;
				return ClashedObjId.CompareTo(comparePart.ClashedObjId);
			}
		}

		public void SetBoundingBox(SelviZa.LinearAlgebra.Vector3D min, SelviZa.LinearAlgebra.Vector3D max)
		{
			_Min = min;
			_Max = max;
		}

		/// <summary>
		/// Returns null for a zero-size box, where min equals max.
		/// </summary>
		public BoundingBox3D _Box
		{
			get
			{
				if ((_Max - _Min).Length == 0) return null;
				return new BoundingBox3D(new Autodesk.Navisworks.Api.Point3D(_Min.X, _Min.Y, _Min.Z), new Autodesk.Navisworks.Api.Point3D(_Max.X, _Max.Y, _Max.Z));
			}
		}

		public static SelviZa.LinearAlgebra.Vector3D ToPoint3D(SelviZa.CloudWorx.PNT3D p)
		{
			return new SelviZa.LinearAlgebra.Vector3D(p.x, p.y, p.z);
		}

		/// <summary>
		/// Prefers the live Points count over the stored PointCount, and leaves the column blank
		/// when it is zero. A null or disposed item reports Missing whatever its stored status, and
		/// the approval date is written only for Approved.
		/// </summary>
		public override string ToString()
		{
			string str = Name;
			int iCount = Points != null? Points.Count : PointCount;
			if (iCount > 0)
			{
				str = str + "\t" + iCount.ToString();
			}
			else
				str += "\t";
			ClashResultStatus eClashStatus = (ModelItem == null  || ModelItem.IsDisposed) ? ClashResultStatus.Missing : eStatus;
			str = str + "\t" + eClashStatus.ToString();
			str = str + "\t" + Found.ToString();
			if (ApprovedBy != null)
				str = str + "\t" + ApprovedBy;
			else
				str += "\t";
			if (eClashStatus == ClashResultStatus.Approved)
				str = str + "\t" + Approved.ToString();
			else
				str += "\t";
			str = str + "\t" + Description;
			return str;
		}
	}


	/// <summary>
	/// A failing algorithm call has its message stored on the test, and the task is still counted
	/// as done.
	/// </summary>
	class ClashProcessor : ThreadBase<ClashTask>
	{
		private ILongRun mpRun;
		private IProgressUpdater Updater;
		
		public ClashProcessor(ILongRun pRun, IProgressUpdater updater)
		{
			mpRun = pRun;
			Updater = updater;
		}

		public override void DoThreadJob(ClashTask buffer)
		{
			try
			{
				// Exceptions are kept as the test's error so one failing task does not stop the
				// worker thread, and the task still counts as done.
				mpRun.RunAlgorithm(buffer, Updater);
			}
			catch (System.Exception e)
			{
				buffer.ClashData.SetLastError(e.Message);
				buffer.Done();
			}
		}
	}


	/// <summary>
	/// Shared countdown for every mesh task of one test, starting at GetTaskCount. It locks the
	/// ITasks object itself, which for a ClashTest is the same monitor as its lock(this). With 3
	/// tasks, the third call to UpdateCount fires OnFinish and returns true; further calls go
	/// negative and never fire again.
	/// </summary>
	class ClashTasks
	{
		public ITasks ClashData;

		private int TaskCount;

		public ClashTasks(ITasks clashData)
		{
			ClashData = clashData;
			TaskCount = clashData.GetTaskCount();
		}

		public bool UpdateCount()
		{
			lock (ClashData)
			{
				TaskCount--;
				if (TaskCount == 0)
				{
					ClashData.OnFinish();
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Equality and hashing go by the mesh's model item, so two tasks for the same item compare
	/// equal, and a disposed item never equals anything and hashes to 0.
	/// </summary>
	class ClashTask
	{
		public DataGridViewRow DataRow;
		public ClashTest ClashData;
		public bool UpdateUI;
		public Mesh _Mesh;

		private ClashTasks Tasks;

		public ClashTask(ClashTasks tasks, DataGridViewRow row, ClashTest test, bool bUpdateUI, Mesh mesh)
		{
			_Mesh = mesh;
			Tasks = tasks;
			DataRow = row;
			ClashData = test;
			UpdateUI = bUpdateUI;
		}

		/// <summary>
		/// A task without a shared countdown stands alone and reports itself finished at once.
		/// </summary>
		public bool Done()
		{
			if (Tasks != null)
				return Tasks.UpdateCount();
			return true;
		}

		public override bool Equals(object obj)
		{
			if (_Mesh._item.IsDisposed) return false;
			ClashTask task = (ClashTask)obj;
			if (task._Mesh._item.IsDisposed) return false;
			return _Mesh._item.IsSameInstance(task._Mesh._item);
		}

		public override int GetHashCode()
		{
			return _Mesh._item.IsDisposed ? 0 : _Mesh._item.GetHashCode();
		}
	}

	public class CyGuiTask
	{
		public Mesh mesh;
		private ModelItem Item;
		private Control mControl;
		private IProgressUpdater mProgressUpdater;

		public AutoResetEvent autoEvent = new AutoResetEvent(false);

		public CyGuiTask(ModelItem item, Control c, IProgressUpdater progressUpdater)
		{
			mControl = c;
			Item = item;
			mProgressUpdater = progressUpdater;
		}

		public static void PumpMessage()
		{
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// From a worker thread this posts itself to the control's thread and blocks until the mesh
		/// is assigned. On the UI thread it pumps pending messages, builds the mesh, and signals
		/// the event.
		/// </summary>
		public void RunGuiTask()
		{
			if (mControl.InvokeRequired)
			{
				mControl.BeginInvoke(new TypeSyncCallParameter(RunGuiTask));
				autoEvent.WaitOne();
			}
			else
			{
				PumpMessage();
				mesh = new Mesh(Item, mProgressUpdater);
				autoEvent.Set();
			}
		}
	}

	/// <summary>
	/// Meant for a using block: the control shows the wait cursor until Dispose restores the
	/// default.
	/// </summary>
	class AutoBusyFlag : IDisposable
	{
		ClashCheckControl _ClashCheckControl;
		public AutoBusyFlag(ClashCheckControl control)
		{
			_ClashCheckControl = control;
			_ClashCheckControl.Cursor = Cursors.WaitCursor;
		}

		public void Dispose()
		{
			_ClashCheckControl.Cursor = Cursors.Default;
		}
	}


	/// <summary>
	/// Reports a count of one, so a ClashTasks built on it finishes after a single Done and then
	/// reapplies the current settings.
	/// </summary>
	class OneTask : ITasks
	{
		private ClashCheckControl _ClashControl;
		public OneTask(ClashCheckControl c)
		{
			_ClashControl = c;
		}

		public int GetTaskCount()
		{
			return 1;
		}
		public void OnFinish()
		{
			_ClashControl.ApplyCurrentSettingForCurrentClash();
		}
	}

}
