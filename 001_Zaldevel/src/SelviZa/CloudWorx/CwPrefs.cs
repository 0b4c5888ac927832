using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// Static P/Invoke bindings to the native preference store. Names are marshalled as ANSI
	/// strings, and setters return the native int status.
	/// </summary>
	public class CwPrefs
	{
		//IAPI bool CwPrefs_GetValueAsBool(  const char *value );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsBool", CharSet = CharSet.Ansi)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetValueAsBool(
			string value
		);

		//IAPI int   CwPrefs_GetValueAsInt(  const char *value );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsInt", CharSet = CharSet.Ansi)]
		public static extern int GetValueAsInt(
			string value
		);

		//IAPI int64_t CwPrefs_GetValueAsInt64(const char *value);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsInt64", CharSet = CharSet.Ansi)]
		public static extern long GetValueAsInt64(
			string name
		);

		//IAPI double CwPrefs_GetValueAsDouble( const char *value, bool unitless );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsDouble", CharSet = CharSet.Ansi)]
		public static extern double GetValueAsDouble(
			string value,
			bool unitless
		);

		//IAPI const char *CwPrefs_GetValueAsString( const char *value );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsString", CharSet = CharSet.Ansi)]
		public static extern IntPtr GetValueAsString_(
			string value
		);

		//IAPI int CwPrefs_GetValueAsPoint3D(const char *name, PNT3D *value);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsPoint3D", CharSet = CharSet.Ansi)]
		public static extern int GetValueAsPoint3D(
			string name,
			out PNT3D value
		);

		//IAPI int CwPrefs_GetValueAsVector3D(const char *name, PNT3D *value);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsVector3D", CharSet = CharSet.Ansi)]
		public static extern int GetValueAsVector3D(
			string name,
			out PNT3D value
		);

		//IAPI int CwPrefs_SetValueAsBool( const char *name, bool value );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsBool", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsBool(
			string name,
			bool value
		);

		//IAPI int CwPrefs_SetValueAsInt(  const char *name, int value );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsInt", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsInt(
			string name,
			int value
		);

		//IAPI int CwPrefs_SetValueAsInt64(const char *name, int64_t value);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsInt64", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsInt64(
			string name,
			long value
		);

		//IAPI int CwPrefs_SetValueAsDouble( const char *name, double value, bool unitless );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsDouble", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsDouble(
			string name,
			double value,
			bool unitless
		);

		//IAPI int CwPrefs_SetValueAsString( const char *name, const char *value );
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsString", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsString(
			string name,
			[MarshalAs(UnmanagedType.LPStr)] string value
		);

		//IAPI int CwPrefs_SetValueAsPoint3D(const char *name, PNT3D *value);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsPoint3D", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsPoint3D(
			string name, ref PNT3D value
		);

		//IAPI int CwPrefs_SetValueAsVector3D(const char *name, PNT3D *value);
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsVector3D", CharSet = CharSet.Ansi)]
		public static extern int SetValueAsVector3D(
			string name, ref PNT3D value
		);

		/// <summary>
		/// Wraps the IntPtr-returning native getter so callers get a managed string instead of a
		/// raw pointer.
		/// </summary>
		public static unsafe string GetValueAsString(string value) // pure c# call returning string
		{
			// The pointer refers to native-owned memory, and this method never frees it.
			var i = GetValueAsString_(value);
			// The buffer is read as a null-terminated sequence of ANSI bytes, starting at the
			// returned address.
			var b = (sbyte*)i.ToPointer();
			// The string constructor copies up to the first null byte, so the result stays valid
			// after the native buffer changes.
			return new string(b); // return a clone
		}
	}
}
