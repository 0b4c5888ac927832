using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{

	/// <summary>
	/// Static bindings that split points into clusters and compute bounding volumes. FromPoints
	/// returns a native cluster handle, which is then walked with MoveNext.
	/// </summary>
	public class CwCluster
	{
		//CwCluster *CwCluster_FromPoints(POINTS *pInBuffer, int iArraySize, double minDist, double minSpacing);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_FromPoints")]
		public static extern IntPtr FromPoints(PNT3D[] pPoints, int nPoint, double minDist, double minSpacing);

		//STATUS CwCluster_MoveNext(CwCluster *cluster, POINTS **pPoints, INT *nPoint);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_MoveNext")]
		public static extern int MoveNext_(IntPtr cluster, out IntPtr pPoints, out int nPoint, [In, Out] PNT3D[] rangeBox);

		/// <summary>
		/// Copies one cluster's points into a managed array and frees the native buffer. A status
		/// of 0 means a cluster was returned.
		/// </summary>
		public static unsafe int MoveNext(IntPtr cluster, out PNT3D[] points, out int nPoint, out PNT3D[] rangeBox) // pure c# with out params and return status
		{
			// Four corners are preallocated because the native side fills rangeBox in place. The
			// array must exist before the call.
			rangeBox = new PNT3D[4];
			IntPtr pPoints;
			var r = MoveNext_(cluster, out pPoints, out nPoint, rangeBox);
			// pPoints and nPoint are only read when the status is 0.
			if (r == 0)
			{
				// nPoint sizes the copy. ps must hold at least nPoint points.
				points = new PNT3D[nPoint];
				var ps = (PNT3D*)pPoints.ToPointer();
				for (var i = 0; i < nPoint; i++)
					points[i] = ps[i];
				// Freed only after the copy, because points must not alias native memory.
				CwUtil.FreeMem(ref pPoints);
			}
			else
			{
				// On a non-zero status, callers get an empty array rather than null, and no native
				// buffer is touched.
				points = new PNT3D[0];
			}
			return r;
		}

		//int CwCluster_MinimizeVolume(POINTS *pInBuffer, INT iArraySize, STL::MinMax *rangeBox);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_MinimizeVolume")]
		public static extern int MinimizeVolume(PNT3D[] pPoints, int nPoint, [Out] PNT3D[] rangeBox);

		//int CwCluster_BuildOctreeVolumesAll(double minCellSize, CYBBOX *pcubes);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_BuildOctreeVolumesAll")]
		public static extern int BuildOctreeVolumesAll(
			double minCellSize,
			[Out] CYBBOX[] pcubes,
			ref int maxCube
		);

		//int CwCluster_BuildOctreeVolumes(POINTS *pInBuffer, INT iArraySize, double minCellSize, CYBBOX *pcubes);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_BuildOctreeVolumes")]
		public static extern int BuildOctreeVolumes(
			PNT3D[] pPoints,
			int nPoint,
			double minCellSize,
			[Out] CYBBOX[] pcubes,
			ref int maxCube
		);
	}
}
