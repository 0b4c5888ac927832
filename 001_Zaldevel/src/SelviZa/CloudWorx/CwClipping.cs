using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SelviZa.CloudWorx
{

	/// <summary>
	/// Static bindings for clipping groups and the filters inside them. Groups and filters are both
	/// addressed by index, and most calls return the native int status.
	/// </summary>
	public class CwClipping
	{
		//int         CwClipping_GroupGetCount();
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupGetCount")]
		public static extern int GroupGetCount();

		//int CwClipping_GroupGet(int i, unsigned short *name, bool *active);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupGet", CharSet = CharSet.Unicode)]
		public static extern int GroupGet(int i, StringBuilder name, out bool active);

		/// <summary>
		/// Managed overload that hides the StringBuilder buffer for the group name.
		/// </summary>
		public static int GroupGet(int i, out string name, out bool active) // pure c# call with out params
		{
			// The native call writes the name into this buffer, so its 128-char capacity bounds
			// the name length.
			var n = new StringBuilder(128);
			var r = GroupGet(i, n, out active);
			name = n.ToString();
			return r;
		}

		//int CwClipping_GroupDelete(int i);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupDelete")]
		public static extern int GroupDelete(int i);

		//int CwClipping_GroupCreate(const unsigned short *name);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupCreate", CharSet = CharSet.Unicode)]
		public static extern int GroupCreate(string name);

		//int CwClipping_GroupSetActive(int i);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupSetActive")]
		public static extern int GroupSetActive(int i);

		//int CwClipping_GroupSetActiveForRead(int i);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupSetActiveForRead")]
		public static extern int GroupSetActiveForRead(int i);

		//int CwClipping_GroupRename(int i, const unsigned short *name);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupRename", CharSet = CharSet.Unicode)]
		public static extern int GroupRename(int i, string name);

		//int CwClipping_GetCount();
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetCount")]
		public static extern int GetCount();

		//int CwClipping_GetInfo(int i, int *ctype, unsigned short *name, bool *enable, bool *inverse, double *thickness);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetInfo", CharSet = CharSet.Unicode)]
		public static extern int GetInfo(int i, out int ctype, StringBuilder name, out bool enable, out bool inverse, out double thickness);

		/// <summary>
		/// Managed overload of GetInfo. It returns the filter name as a string and passes the other
		/// outputs straight through.
		/// </summary>
		public static int GetInfo(int i, out int ctype, out string name, out bool enable, out bool inverse, out double thickness)
		{
			// As with the other name getters, the 128-char capacity bounds the name the native
			// side can write.
			var n = new StringBuilder(128);
			var r = GetInfo(i, out ctype, n, out enable, out inverse, out thickness);
			name = n.ToString();
			return r;
		}

		//CwClippingFilter *CwClipping_GetAt(int i);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetAt")]
		public static extern IntPtr GetAt(int i);

		//int	CwClipping_DeleteAt(int i);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_DeleteAt")]
		public static extern int DeleteAt(int i);

		//int CwClipping_ClearAll();
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_ClearAll")]
		public static extern int ClearAll();

		//int CwClipping_UpdateAt(int i, CwClippingFilter *filter);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_UpdateAt")]
		public static extern int UpdateAt(int i, IntPtr filter);

		//int CwClipping_SliceForward(bool forward);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_SliceForward")]
		public static extern int SliceForward(bool forward);

		//void CwClipping_EnableAt(int i, bool enable);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_EnableAt")]
		public static extern int EnableAt(int i, bool enable);

		//void CwClipping_InverseAt(int i, bool inverse);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_InverseAt")]
		public static extern int InverseAt(int i, bool inverse);

		//void CwClipping_Rename(int i, const unsigned short *name);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_Rename", CharSet = CharSet.Unicode)]
		public static extern int Rename(int i, string name);

		//void CwClipping_ChangeSliceThickness(int i, double newThick);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_ChangeSliceThickness")]
		public static extern int ChangeSliceThickness(int i, double newThick);

		//int CwClipping_GetSlicePlane(const PNT3D *refNormal, PNT3D *origin, PNT3D *normal, double *thickness);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetSlicePlane")]
		[Obsolete("Obsolete please call the new method with first parameter nullable.", false)]
		public static extern int GetSlicePlane(ref PNT3D refNormal, out PNT3D pOrigin, out PNT3D pNormal, out double pThickness);

		/// <summary>
		/// This points to the same native entry as the obsolete overload, but takes a raw pointer
		/// so that IntPtr.Zero can be passed when there is no reference normal.
		/// </summary>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetSlicePlane")]
		public static extern int GetSlicePlane_(IntPtr refNormal, out PNT3D pOrigin, out PNT3D pNormal, out double pThickness);

		/// <summary>
		/// A null refNormal is passed to native code as a null pointer. A value is copied into
		/// unmanaged memory for the duration of the call.
		/// </summary>
		public static int GetSlicePlane(PNT3D? refNormal, out PNT3D pOrigin, out PNT3D pNormal, out double pThickness)
		{
			var p = IntPtr.Zero;

			if (refNormal.HasValue)
			{
				// The memory is unmanaged, so the GC never moves it while the native side reads
				// it.
				p = Marshal.AllocHGlobal(Marshal.SizeOf(refNormal.Value));
				// fDeleteOld is false because p is freshly allocated and holds no earlier
				// structure to release.
				Marshal.StructureToPtr(refNormal.Value, p, false);
			}
			// The outputs are written by native code whatever refNormal is. r is kept so that
			// freeing p cannot lose the status.
			var r = GetSlicePlane_(p, out pOrigin, out pNormal, out pThickness);
			// Memory is only freed when it was allocated. When refNormal is null, p stays
			// IntPtr.Zero and nothing is freed.
			if (refNormal.HasValue)
				Marshal.FreeHGlobal(p);
			return r;
		}

		//int CwClipping_GetBoundingBox(CYBBOX *Pbox);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetBoundingBox")]
		public static extern int GetBoundingBox(out CYBBOX pBox);
	}
}
