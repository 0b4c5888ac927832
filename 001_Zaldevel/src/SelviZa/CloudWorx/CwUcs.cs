using System.Runtime.InteropServices;
using System.Text;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// Static bindings for listing coordinate systems by index, from 0 to GetCount() - 1.
	/// </summary>
	public class CwUcs
	{
		//IAPI int CwUcs_GetCount();
		[DllImport("CwControls.2022.dll", EntryPoint = "CwUcs_GetCount")]
		public static extern int GetCount(
		);

		//IAPI int CwUcs_GetCurrent();
		[DllImport("CwControls.2022.dll", EntryPoint = "CwUcs_GetCurrent")]
		public static extern int GetCurrent(
		);

		//int CwUcs_GetAt(int i, unsigned short *name, SCyRgdBdyTxf *txf);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwUcs_GetAt", CharSet = CharSet.Unicode)]
		public static extern int GetAt(int i, StringBuilder name, out SCyRgdBdyTxf txf);

		/// <summary>
		/// Managed overload that hides the StringBuilder buffer and returns the name as a plain
		/// string.
		/// </summary>
		public static int GetAt(int i, out string name, out SCyRgdBdyTxf txf) // pure c# call with out param
		{
			// The capacity of 128 is the largest name the native side can write here. A longer
			// name would not fit in this buffer.
			var n = new StringBuilder(128);
			var r = GetAt(i, n, out txf);
			name = n.ToString();
			return r;
		}
	}
}
