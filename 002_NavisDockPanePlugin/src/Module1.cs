/*
 * Wraps the native NWcreate handle API and a shared CloudWorx bridge for a Navisworks plugin, and
 * holds the load, unload and exit-list state of this mixed native and managed module. Native
 * objects are held in small blocks whose first pointer-sized word is a handle: Get*Handle reads
 * that word, Copy* fills a target's word from an LiNwc...CreateRef or CreateCopy call on the
 * source's handle, and the other wrappers pass the stored handle straight to the matching LiNwc
 * import. The CloudWorx helpers and the pick_cb and SyncCamera callbacks share one static bridge
 * object, CloudworxBridge.mHandle, which is created lazily and released and nulled on teardown.
 * Load code keeps an error message in a GCHandle and counts initialized domains in domainCount;
 * when the last domain unloads, the exit callbacks run before process cleanup. A lazily created
 * lock object with a nesting depth guards exit-list setup, which allocates a 256-byte block of 32
 * eight-byte slots and stores its address in encoded form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Autodesk.Navisworks.Api;
using SelviZa.CloudWorx;
using CrtImplementationDetails;
using NavisDockPanePlugin.Navisworks_API;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these static fields at one address for its whole
	/// lifetime, so native code holding a pointer to a field keeps seeing its live value.
	/// unloadStarted stays 0 until OnAppDomainUnload swaps in 1 with Interlocked.Exchange. Only the
	/// caller that sees the old 0 does the unload work, and ResetUnloadState sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int unloadStarted;

	/// <summary>
	/// The Progress fields here start at their default, and the matching Reset*Progress method sets
	/// each one back to Progress.NotStarted; progressMain is the one ResetMainProgress clears.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress progressMain;

	[FixedAddressValueType]
	internal static Progress progressRegister;

	/// <summary>
	/// OnAppDomainUnload checks for a nonzero value here first; while it is 0 the unload handler
	/// does nothing at all. ResetRegisterState sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitRegistered;

	/// <summary>
	/// ClearNativeStartupDone sets this back to false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool nativeStartupDone;

	[FixedAddressValueType]
	internal static Progress progressUnload;

	[FixedAddressValueType]
	internal static Progress progressCleanup;

	/// <summary>
	/// End of the per-domain exit list. _initatexit_app_domain sets it equal to
	/// __onexitbegin_app_domain, so begin equal to end means no entries have been added yet. Like
	/// begin, it holds the encoded form of the address.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw IntPtr form of a GCHandle, or null when none is held. GetManagedHandleValue rebuilds a
	/// GCHandle from it only when it is non-null, and SetManagedHandleValue nulls it before storing
	/// a new value.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* managedHandleSlot;

	/// <summary>
	/// Nesting count for the lock scope: EnterLockScope raises it and ExitLockScope lowers it,
	/// releasing the lock object when it reaches 0. Enter and exit calls must pair, or the lock
	/// object is released too early or kept forever.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockDepth;

	/// <summary>
	/// Capacity of the per-domain exit list, in entries. It is set to 32 when the 256-byte block is
	/// allocated, which gives 8 bytes, one 64-bit function pointer, per entry.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the per-domain exit list, kept in the form EncodePointer returns. It must pass
	/// through DecodePointer before it is dereferenced; the raw value is not a usable address.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Kernel32 pointer decoding is the inverse of EncodePointer, so a pointer encoded in this
	/// process comes back unchanged.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer", CallingConvention = CallingConvention.StdCall)]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// The exit-list initializers pass the AllocHGlobal block address through this, so the begin
	/// and end fields never hold the plain address.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer", CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public unsafe static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// NWcreate handle duplication imports. Each one takes an existing native handle of a given
	/// kind and returns another handle to the same kind of object. The Copy* wrappers below call
	/// the CreateRef variant for most types and LiNwcGuidCreateCopy for GUIDs.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcSchemaField__Handle* LiNwcSchemaFieldCreateCopy(LcNwcSchemaField__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcSchemaBuilder__Handle* LiNwcSchemaBuilderCreateCopy(LcNwcSchemaBuilder__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcGridSystem__Handle* LiNwcGridSystemCreateRef(LcNwcGridSystem__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcGridLevel__Handle* LiNwcGridLevelCreateRef(LcNwcGridLevel__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcGridLine__Handle* LiNwcGridLineCreateRef(LcNwcGridLine__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcGuid__Handle* LiNwcGuidCreateCopy(LcNwcGuid__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotPaperStyle__Handle* LiNwcPlotPaperStyleCreateRef(LcNwcPlotPaperStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotViewportStyle__Handle* LiNwcPlotViewportStyleCreateRef(LcNwcPlotViewportStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotTextStyle__Handle* LiNwcPlotTextStyleCreateRef(LcNwcPlotTextStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotStroke__Handle* LiNwcPlotStrokeCreateRef(LcNwcPlotStroke__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotPathStyle__Handle* LiNwcPlotPathStyleCreateRef(LcNwcPlotPathStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotPathFigureStyle__Handle* LiNwcPlotPathFigureStyleCreateRef(LcNwcPlotPathFigureStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LtNwcPlotBrush__Handle* LiNwcPlotBrushCreateRef(LtNwcPlotBrush__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotEmbeddedFont__Handle* LiNwcPlotEmbeddedFontCreateRef(LcNwcPlotEmbeddedFont__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotCanvasStyle__Handle* LiNwcPlotCanvasStyleCreateRef(LcNwcPlotCanvasStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotEllipseSegment__Handle* LiNwcPlotEllipseSegmentCreateRef(LcNwcPlotEllipseSegment__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotCircleSegment__Handle* LiNwcPlotCircleSegmentCreateRef(LcNwcPlotCircleSegment__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotArcSegment__Handle* LiNwcPlotArcSegmentCreateRef(LcNwcPlotArcSegment__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotPathStreamStyle__Handle* LiNwcPlotPathStreamStyleCreateRef(LcNwcPlotPathStreamStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPlotFontStyle__Handle* LiNwcPlotFontStyleCreateRef(LcNwcPlotFontStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcBRepEntity__Handle* LiNwcBRepEntityCreateRef(LcNwcBRepEntity__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcSurface__Handle* LiNwcSurfaceCreateRef(LcNwcSurface__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcCurve2d__Handle* LiNwcCurve2dCreateRef(LcNwcCurve2d__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcCurve__Handle* LiNwcCurveCreateRef(LcNwcCurve__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcOptionSet__Handle* LiNwcOptionSetCreateRef(LcNwcOptionSet__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcAutodeskAssetData__Handle* LiNwcAutodeskAssetDataCreateCopy(LcNwcAutodeskAssetData__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcPresenterData__Handle* LiNwcPresenterDataCreateCopy(LcNwcPresenterData__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcTextStyle__Handle* LiNwcTextStyleCreateRef(LcNwcTextStyle__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcImageHeader__Handle* LiNwcImageHeaderCreateCopy(LcNwcImageHeader__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcData__Handle* LiNwcDataCreateCopy(LcNwcData__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcCommonLight__Handle* LiNwcCommonLightCreateRef(LcNwcCommonLight__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcAttribute__Handle* LiNwcAttributeCreateRef(LcNwcAttribute__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcNode__Handle* LiNwcNodeCreateRef(LcNwcNode__Handle* p0);

	/// <summary>
	/// Native C runtime imports, bound by name from libc with the cdecl convention. _strdup returns
	/// a newly allocated duplicate of a null-terminated byte string.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* _strdup(sbyte* p0);

	[DllImport("libc", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateArray(ulong p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeString(sbyte* p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	[DllImport("libc", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(ulong p0);

	/// <summary>
	/// Native C++ runtime entry points for throwing and copying exceptions and exception_ptr
	/// objects. DestroyExceptionPtr below forwards to __ExceptionPtrDestroy.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrCopy(void* p0, void* p1);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrDestroy(void* p0);

	/// <summary>
	/// DeleteArray and delete both bind to free. free takes only the pointer, so the ulong size
	/// argument has no effect on what is released.
	/// </summary>
	[DllImport("libc", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteArray(void* p0, ulong p1);

	[DllImport("libc", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0, ulong p1);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	/// <summary>
	/// Win32 window functions. SetFocus returns the window that had focus before. FindWindowExW
	/// searches the children of p0 that come after p1, matching by class name and title.
	/// GetWindowTextW copies at most p2 characters of a title into p1 and returns how many it
	/// copied. DestroyWindow returns nonzero on success.
	/// </summary>
	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HWND__* SetFocus(HWND__* p0);

	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HWND__* FindWindowExW(HWND__* p0, HWND__* p1, char* p2, char* p3);

	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetWindowTextW(HWND__* p0, char* p1, int p2);

	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int DestroyWindow(HWND__* p0);

	/// <summary>
	/// Sends a null-terminated ANSI byte string to an attached debugger.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void OutputDebugStringA(sbyte* p0);

	/// <summary>
	/// The U1 return marshalling reads the native result as a one-byte bool rather than a four-byte
	/// BOOL. pick_cb calls this to hand a picked point in local coordinates to the pick context.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool LiNwcPickContextPoint(LcNwcPickContext__Handle* p0, float p1, float p2, float p3);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcRenderContextDrawImage(LcNwcRenderContext__Handle* p0, int p1, int p2, int p3, int p4, byte* p5, float* p6);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcRenderContextDrawPoints(LcNwcRenderContext__Handle* p0, int p1, float* p2, byte* p3);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int LiNwcRenderContextGetWindowHeight(LcNwcRenderContext__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int LiNwcRenderContextGetWindowWidth(LcNwcRenderContext__Handle* p0);

	/// <summary>
	/// Primitive generation imports. BeginPrimitive, SetPrimitiveColor, AddPrimitivePoint,
	/// EndPrimitive and GetPrimitiveLimitBox below each forward to one of these.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeneratePrimitivesContextEnd(LcNwcGeneratePrimitivesContext__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeneratePrimitivesContextPoint(LcNwcGeneratePrimitivesContext__Handle* p0, float p1, float p2, float p3);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeneratePrimitivesContextColor(LcNwcGeneratePrimitivesContext__Handle* p0, float p1, float p2, float p3, float p4);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeneratePrimitivesContextBegin(LcNwcGeneratePrimitivesContext__Handle* p0, LtNwcPrimitiveType__tag p1);

	/// <summary>
	/// Fills the two double buffers and returns a one-byte bool, which GetPrimitiveLimitBox passes
	/// back unchanged.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool LiNwcGeneratePrimitivesContextGetLimitBox(LcNwcGeneratePrimitivesContext__Handle* p0, double* p1, double* p2);

	/// <summary>
	/// User data on an external link is an opaque pointer. OnLinkGeometry and OnLinkGeometrySecond
	/// read it back and treat it as a LinkData pointer.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LiNwcExternalLinkGetUserData(LcNwcExternalLink__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalLinkSetUserData(LcNwcExternalLink__Handle* p0, void* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalLinkSetName(LcNwcExternalLink__Handle* p0, sbyte* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalLinkDestroy(LcNwcExternalLink__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcExternalLink__Handle* LiNwcExternalLinkCreate();

	/// <summary>
	/// External geometry imports. Each Set/Get*ExternalGeometry* wrapper below reads the handle
	/// from the wrapper's first word and calls one of these.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetPrimitiveTypes(LcNwcExternalGeometry__Handle* p0, uint p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetNumPrimitives(LcNwcExternalGeometry__Handle* p0, uint p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetBoundingBox(LcNwcExternalGeometry__Handle* p0, double* p1, double* p2);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetVertexProperties(LcNwcExternalGeometry__Handle* p0, uint p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LiNwcExternalGeometryGetUserData(LcNwcExternalGeometry__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetUserData(LcNwcExternalGeometry__Handle* p0, void* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* LiNwcExternalGeometryGetUri(LcNwcExternalGeometry__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetUri(LcNwcExternalGeometry__Handle* p0, char* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetLinkName(LcNwcExternalGeometry__Handle* p0, sbyte* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* LiNwcExternalGeometryGetFileLoader(LcNwcExternalGeometry__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometrySetFileLoader(LcNwcExternalGeometry__Handle* p0, sbyte* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcExternalGeometryDestroy(LcNwcExternalGeometry__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcExternalGeometry__Handle* LiNwcExternalGeometryCreate();

	/// <summary>
	/// Loader imports. A loader is looked up by a null-terminated byte-string name, and ResolveXRef
	/// passes its bool as a single byte.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcLoader__Handle* LiNwcLoaderGetInstance(sbyte* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcLoaderAddLink(LcNwcLoader__Handle* p0, LcNwcExternalLink__Handle* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LtNwcXRefStatus__tag LiNwcLoaderResolveXRef(LcNwcLoader__Handle* p0, char* p1, char* p2, [MarshalAs(UnmanagedType.U1)] bool p3, char* p4);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcDataDestroy(LcNwcData__Handle* p0);

	/// <summary>
	/// Geometry stream imports. A stream handle comes from LiNwcGeometryOpenStream and is handed
	/// back to LiNwcGeometryCloseStream with the same geometry handle.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeometryStreamExternalGeometry(LcNwcGeomStream__Handle* p0, LcNwcExternalGeometry__Handle* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeometryStreamMultTransformTranslation(LcNwcGeomStream__Handle* p0, double p1, double p2, double p3);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcGeometryCloseStream(LcNwcGeometry__Handle* p0, LcNwcGeomStream__Handle* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcGeomStream__Handle* LiNwcGeometryOpenStream(LcNwcGeometry__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern LcNwcGeometry__Handle* LiNwcGeometryCreate();

	/// <summary>
	/// Node and scene imports. The class name setter takes a UTF-16 user name and a byte-string
	/// internal name.
	/// </summary>
	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcNodeSetClassName(LcNwcNode__Handle* p0, char* p1, sbyte* p2);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcNodeDestroy(LcNwcNode__Handle* p0);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcSceneSetWorldFrontVector(LcNwcScene__Handle* p0, double p1, double p2, double p3);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcSceneSetWorldUpVector(LcNwcScene__Handle* p0, double p1, double p2, double p3);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcSceneSetLinearUnits(LcNwcScene__Handle* p0, LtNwcLinearUnits__tag p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcSceneAddNode(LcNwcScene__Handle* p0, LcNwcNode__Handle* p1);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LiNwcSceneDestroy(LcNwcScene__Handle* p0);

	/// <summary>
	/// Native C++ runtime helpers for registering, querying and filtering exception objects.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// _cexit runs the C runtime's termination work without ending the process. RunExitCallbacks
	/// calls it when cexitPending is set.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	/// <summary>
	/// Suspends the calling thread for p0 milliseconds.
	/// </summary>
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception_context();

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception();

	/// <summary>
	/// Passes a managed function pointer to DoneCloudWorx to _atexit_m, so CloudWorxUtils.Done is
	/// queued to run during exit processing.
	/// </summary>
	internal unsafe static void RegisterAtExitCallback()
	{
		_atexit_m((delegate*<void>)(&DoneCloudWorx));
	}

	/// <summary>
	/// Returns its argument unchanged and touches no state.
	/// </summary>
	internal unsafe static ExitCaller* GetExitCaller(ExitCaller* a)
	{
		return a;
	}

	/// <summary>
	/// Ignores its argument and has the same effect as DoneCloudWorx.
	/// </summary>
	internal unsafe static void DoneExitCaller(ExitCaller* a)
	{
		CloudWorxUtils.Done();
	}

	internal static void DoneCloudWorx()
	{
		CloudWorxUtils.Done();
	}

	/// <summary>
	/// Copy-construction for a node wrapper. It reads the source's handle from its first word, asks
	/// NWcreate for a new reference with LiNwcNodeCreateRef, and writes that reference into the
	/// target's first word. The target's old contents are overwritten without being released, so
	/// the target is expected to be unconstructed memory. It returns the target so calls can chain.
	/// </summary>
	[SpecialName]
	internal unsafe static Node* CopyNode(Node* a, Node* other)
	{
		LcNwcNode__Handle* p = *(LcNwcNode__Handle**)other;
		*(LcNwcNode__Handle**)a = LiNwcNodeCreateRef(p);
		return a;
	}

	/// <summary>
	/// Reads the first pointer-sized word of the wrapper as its handle. GetNodeRawHandle further
	/// down does exactly the same.
	/// </summary>
	internal unsafe static LcNwcNode__Handle* GetNodeHandle(Node* a)
	{
		return (LcNwcNode__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Same pattern as CopyNode, using LiNwcAttributeCreateRef; the source wrapper keeps its own
	/// handle.
	/// </summary>
	[SpecialName]
	internal unsafe static LcNwcAttribute* CopyAttribute(LcNwcAttribute* a, LcNwcAttribute* other)
	{
		LcNwcAttribute__Handle* p = *(LcNwcAttribute__Handle**)other;
		*(LcNwcAttribute__Handle**)a = LiNwcAttributeCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcAttribute__Handle* GetAttributeHandle(LcNwcAttribute* a)
	{
		return (LcNwcAttribute__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Same pattern as CopyNode, using LiNwcCommonLightCreateRef.
	/// </summary>
	[SpecialName]
	internal unsafe static LcNwcCommonLight* CopyCommonLight(LcNwcCommonLight* a, LcNwcCommonLight* other)
	{
		LcNwcCommonLight__Handle* p = *(LcNwcCommonLight__Handle**)other;
		*(LcNwcCommonLight__Handle**)a = LiNwcCommonLightCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcCommonLight__Handle* GetCommonLightHandle(LcNwcCommonLight* a)
	{
		return (LcNwcCommonLight__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Handle getters for data blocks, image headers, text styles, presenter data and asset data
	/// all read the first word; none of them calls into NWcreate.
	/// </summary>
	internal unsafe static LcNwcData__Handle* GetDataHandle(DataBlock* a)
	{
		return (LcNwcData__Handle*)(*(nint*)a);
	}

	internal unsafe static LcNwcImageHeader__Handle* GetImageHeaderHandle(LcNwcImageHeader* a)
	{
		return (LcNwcImageHeader__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Same pattern as CopyNode, using LiNwcTextStyleCreateRef.
	/// </summary>
	[SpecialName]
	internal unsafe static LcNwcTextStyle* CopyTextStyle(LcNwcTextStyle* a, LcNwcTextStyle* other)
	{
		LcNwcTextStyle__Handle* p = *(LcNwcTextStyle__Handle**)other;
		*(LcNwcTextStyle__Handle**)a = LiNwcTextStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcTextStyle__Handle* GetTextStyleHandle(LcNwcTextStyle* a)
	{
		return (LcNwcTextStyle__Handle*)(*(nint*)a);
	}

	internal unsafe static LcNwcPresenterData__Handle* GetPresenterDataHandle(LcNwcPresenterData* a)
	{
		return (LcNwcPresenterData__Handle*)(*(nint*)a);
	}

	internal unsafe static LcNwcAutodeskAssetData__Handle* GetAssetDataHandle(LcNwcAutodeskAssetData* a)
	{
		return (LcNwcAutodeskAssetData__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Same pattern as CopyNode, using LiNwcOptionSetCreateRef.
	/// </summary>
	[SpecialName]
	internal unsafe static LcNwcOptionSet* CopyOptionSet(LcNwcOptionSet* a, LcNwcOptionSet* other)
	{
		LcNwcOptionSet__Handle* p = *(LcNwcOptionSet__Handle**)other;
		*(LcNwcOptionSet__Handle**)a = LiNwcOptionSetCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcOptionSet__Handle* GetOptionSetHandle(LcNwcOptionSet* a)
	{
		return (LcNwcOptionSet__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// The curve, 2D curve, surface and B-rep copies below all follow the CopyNode pattern, each
	/// with its own CreateRef import.
	/// </summary>
	[SpecialName]
	internal unsafe static Curve* CopyCurve(Curve* a, Curve* other)
	{
		LcNwcCurve__Handle* p = *(LcNwcCurve__Handle**)other;
		*(LcNwcCurve__Handle**)a = LiNwcCurveCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcCurve__Handle* GetCurveHandle(Curve* a)
	{
		return (LcNwcCurve__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcCurve2d* CopyCurve2d(LcNwcCurve2d* a, LcNwcCurve2d* other)
	{
		LcNwcCurve2d__Handle* p = *(LcNwcCurve2d__Handle**)other;
		*(LcNwcCurve2d__Handle**)a = LiNwcCurve2dCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcCurve2d__Handle* GetCurve2dHandle(LcNwcCurve2d* a)
	{
		return (LcNwcCurve2d__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcSurface* CopySurface(LcNwcSurface* a, LcNwcSurface* other)
	{
		LcNwcSurface__Handle* p = *(LcNwcSurface__Handle**)other;
		*(LcNwcSurface__Handle**)a = LiNwcSurfaceCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcSurface__Handle* GetSurfaceHandle(LcNwcSurface* a)
	{
		return (LcNwcSurface__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcBRepEntity* CopyBRepEntity(LcNwcBRepEntity* a, LcNwcBRepEntity* other)
	{
		LcNwcBRepEntity__Handle* p = *(LcNwcBRepEntity__Handle**)other;
		*(LcNwcBRepEntity__Handle**)a = LiNwcBRepEntityCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcBRepEntity__Handle* GetBRepEntityHandle(LcNwcBRepEntity* a)
	{
		return (LcNwcBRepEntity__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// The plot style, segment, font, brush and stroke copies from here on all use the same
	/// read-source, CreateRef, write-target pattern. Each one pairs with a getter that reads the
	/// first word back.
	/// </summary>
	[SpecialName]
	internal unsafe static LcNwcPlotFontStyle* CopyPlotFontStyle(LcNwcPlotFontStyle* a, LcNwcPlotFontStyle* other)
	{
		LcNwcPlotFontStyle__Handle* p = *(LcNwcPlotFontStyle__Handle**)other;
		*(LcNwcPlotFontStyle__Handle**)a = LiNwcPlotFontStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotFontStyle__Handle* GetPlotFontStyleHandle(LcNwcPlotFontStyle* a)
	{
		return (LcNwcPlotFontStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotPathStreamStyle* CopyPlotPathStreamStyle(LcNwcPlotPathStreamStyle* a, LcNwcPlotPathStreamStyle* other)
	{
		LcNwcPlotPathStreamStyle__Handle* p = *(LcNwcPlotPathStreamStyle__Handle**)other;
		*(LcNwcPlotPathStreamStyle__Handle**)a = LiNwcPlotPathStreamStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotPathStreamStyle__Handle* GetPlotPathStreamStyleHandle(LcNwcPlotPathStreamStyle* a)
	{
		return (LcNwcPlotPathStreamStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotArcSegment* CopyPlotArcSegment(LcNwcPlotArcSegment* a, LcNwcPlotArcSegment* other)
	{
		LcNwcPlotArcSegment__Handle* p = *(LcNwcPlotArcSegment__Handle**)other;
		*(LcNwcPlotArcSegment__Handle**)a = LiNwcPlotArcSegmentCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotArcSegment__Handle* GetPlotArcSegmentHandle(LcNwcPlotArcSegment* a)
	{
		return (LcNwcPlotArcSegment__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotCircleSegment* CopyPlotCircleSegment(LcNwcPlotCircleSegment* a, LcNwcPlotCircleSegment* other)
	{
		LcNwcPlotCircleSegment__Handle* p = *(LcNwcPlotCircleSegment__Handle**)other;
		*(LcNwcPlotCircleSegment__Handle**)a = LiNwcPlotCircleSegmentCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotCircleSegment__Handle* GetPlotCircleSegmentHandle(LcNwcPlotCircleSegment* a)
	{
		return (LcNwcPlotCircleSegment__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotEllipseSegment* CopyPlotEllipseSegment(LcNwcPlotEllipseSegment* a, LcNwcPlotEllipseSegment* other)
	{
		LcNwcPlotEllipseSegment__Handle* p = *(LcNwcPlotEllipseSegment__Handle**)other;
		*(LcNwcPlotEllipseSegment__Handle**)a = LiNwcPlotEllipseSegmentCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotEllipseSegment__Handle* GetPlotEllipseSegmentHandle(LcNwcPlotEllipseSegment* a)
	{
		return (LcNwcPlotEllipseSegment__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotCanvasStyle* CopyPlotCanvasStyle(LcNwcPlotCanvasStyle* a, LcNwcPlotCanvasStyle* other)
	{
		LcNwcPlotCanvasStyle__Handle* p = *(LcNwcPlotCanvasStyle__Handle**)other;
		*(LcNwcPlotCanvasStyle__Handle**)a = LiNwcPlotCanvasStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotCanvasStyle__Handle* GetPlotCanvasStyleHandle(LcNwcPlotCanvasStyle* a)
	{
		return (LcNwcPlotCanvasStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotEmbeddedFont* CopyPlotEmbeddedFont(LcNwcPlotEmbeddedFont* a, LcNwcPlotEmbeddedFont* other)
	{
		LcNwcPlotEmbeddedFont__Handle* p = *(LcNwcPlotEmbeddedFont__Handle**)other;
		*(LcNwcPlotEmbeddedFont__Handle**)a = LiNwcPlotEmbeddedFontCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotEmbeddedFont__Handle* GetPlotEmbeddedFontHandle(LcNwcPlotEmbeddedFont* a)
	{
		return (LcNwcPlotEmbeddedFont__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// The brush handle type is LtNwcPlotBrush__Handle rather than an Lc... type, but the copy and
	/// get steps are the same.
	/// </summary>
	[SpecialName]
	internal unsafe static PlotBrush* CopyPlotBrush(PlotBrush* a, PlotBrush* other)
	{
		LtNwcPlotBrush__Handle* p = *(LtNwcPlotBrush__Handle**)other;
		*(LtNwcPlotBrush__Handle**)a = LiNwcPlotBrushCreateRef(p);
		return a;
	}

	internal unsafe static LtNwcPlotBrush__Handle* GetPlotBrushHandle(PlotBrush* a)
	{
		return (LtNwcPlotBrush__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotPathFigureStyle* CopyPlotPathFigureStyle(LcNwcPlotPathFigureStyle* a, LcNwcPlotPathFigureStyle* other)
	{
		LcNwcPlotPathFigureStyle__Handle* p = *(LcNwcPlotPathFigureStyle__Handle**)other;
		*(LcNwcPlotPathFigureStyle__Handle**)a = LiNwcPlotPathFigureStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotPathFigureStyle__Handle* GetPlotPathFigureStyleHandle(LcNwcPlotPathFigureStyle* a)
	{
		return (LcNwcPlotPathFigureStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotPathStyle* CopyPlotPathStyle(LcNwcPlotPathStyle* a, LcNwcPlotPathStyle* other)
	{
		LcNwcPlotPathStyle__Handle* p = *(LcNwcPlotPathStyle__Handle**)other;
		*(LcNwcPlotPathStyle__Handle**)a = LiNwcPlotPathStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotPathStyle__Handle* GetPlotPathStyleHandle(LcNwcPlotPathStyle* a)
	{
		return (LcNwcPlotPathStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotStroke* CopyPlotStroke(LcNwcPlotStroke* a, LcNwcPlotStroke* other)
	{
		LcNwcPlotStroke__Handle* p = *(LcNwcPlotStroke__Handle**)other;
		*(LcNwcPlotStroke__Handle**)a = LiNwcPlotStrokeCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotStroke__Handle* GetPlotStrokeHandle(LcNwcPlotStroke* a)
	{
		return (LcNwcPlotStroke__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotTextStyle* CopyPlotTextStyle(LcNwcPlotTextStyle* a, LcNwcPlotTextStyle* other)
	{
		LcNwcPlotTextStyle__Handle* p = *(LcNwcPlotTextStyle__Handle**)other;
		*(LcNwcPlotTextStyle__Handle**)a = LiNwcPlotTextStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotTextStyle__Handle* GetPlotTextStyleHandle(LcNwcPlotTextStyle* a)
	{
		return (LcNwcPlotTextStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotViewportStyle* CopyPlotViewportStyle(LcNwcPlotViewportStyle* a, LcNwcPlotViewportStyle* other)
	{
		LcNwcPlotViewportStyle__Handle* p = *(LcNwcPlotViewportStyle__Handle**)other;
		*(LcNwcPlotViewportStyle__Handle**)a = LiNwcPlotViewportStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotViewportStyle__Handle* GetPlotViewportStyleHandle(LcNwcPlotViewportStyle* a)
	{
		return (LcNwcPlotViewportStyle__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static LcNwcPlotPaperStyle* CopyPlotPaperStyle(LcNwcPlotPaperStyle* a, LcNwcPlotPaperStyle* other)
	{
		LcNwcPlotPaperStyle__Handle* p = *(LcNwcPlotPaperStyle__Handle**)other;
		*(LcNwcPlotPaperStyle__Handle**)a = LiNwcPlotPaperStyleCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcPlotPaperStyle__Handle* GetPlotPaperStyleHandle(LcNwcPlotPaperStyle* a)
	{
		return (LcNwcPlotPaperStyle__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Unlike the other Copy* methods, this calls LiNwcGuidCreateCopy rather than a CreateRef
	/// import.
	/// </summary>
	[SpecialName]
	internal unsafe static GuidValue* CopyGuid(GuidValue* a, GuidValue* other)
	{
		LcNwcGuid__Handle* p = *(LcNwcGuid__Handle**)other;
		*(LcNwcGuid__Handle**)a = LiNwcGuidCreateCopy(p);
		return a;
	}

	internal unsafe static LcNwcGuid__Handle* GetGuidHandle(GuidValue* a)
	{
		return (LcNwcGuid__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Grid line, level and system copies follow the CopyNode pattern with their CreateRef imports.
	/// </summary>
	[SpecialName]
	internal unsafe static LcNwcGridLine* CopyGridLine(LcNwcGridLine* a, LcNwcGridLine* other)
	{
		LcNwcGridLine__Handle* p = *(LcNwcGridLine__Handle**)other;
		*(LcNwcGridLine__Handle**)a = LiNwcGridLineCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcGridLine__Handle* GetGridLineHandle(LcNwcGridLine* a)
	{
		return (LcNwcGridLine__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static GridLevel* CopyGridLevel(GridLevel* a, GridLevel* other)
	{
		LcNwcGridLevel__Handle* p = *(LcNwcGridLevel__Handle**)other;
		*(LcNwcGridLevel__Handle**)a = LiNwcGridLevelCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcGridLevel__Handle* GetGridLevelHandle(GridLevel* a)
	{
		return (LcNwcGridLevel__Handle*)(*(nint*)a);
	}

	[SpecialName]
	internal unsafe static GridSystem* CopyGridSystem(GridSystem* a, GridSystem* other)
	{
		LcNwcGridSystem__Handle* p = *(LcNwcGridSystem__Handle**)other;
		*(LcNwcGridSystem__Handle**)a = LiNwcGridSystemCreateRef(p);
		return a;
	}

	internal unsafe static LcNwcGridSystem__Handle* GetGridSystemHandle(GridSystem* a)
	{
		return (LcNwcGridSystem__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Makes no native call. The target receives the same handle value as the source, so both
	/// wrappers point at one native object through one handle.
	/// </summary>
	[SpecialName]
	internal unsafe static Schema* CopySchema(Schema* a, Schema* other)
	{
		*(long*)a = *(nint*)other;
		return a;
	}

	internal unsafe static LcNwcSchemaBuilder__Handle* GetSchemaBuilderHandle(LcNwcSchemaBuilder* a)
	{
		return (LcNwcSchemaBuilder__Handle*)(*(nint*)a);
	}

	internal unsafe static LcNwcSchemaField__Handle* GetSchemaFieldHandle(LcNwcSchemaField* a)
	{
		return (LcNwcSchemaField__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Creates the Zaldevel.CloudworxHandle only when CloudworxBridge.mHandle is null, so repeated
	/// calls reuse the one static bridge. The a argument is neither read nor written, so every
	/// CloudWorxProjectData shares that handle.
	/// </summary>
	internal unsafe static CloudWorxProjectData* CreateCloudWorxBridge(CloudWorxProjectData* a)
	{
		if (CloudworxBridge.mHandle == null)
		{
			CloudworxBridge.mHandle = new Zaldevel.CloudworxHandle();
		}
		return a;
	}

	/// <summary>
	/// Releases and nulls the shared bridge; with no bridge present it does nothing, so a second
	/// call has no effect. Because the handle is static, releasing it through any
	/// CloudWorxProjectData affects all of them, and the next CreateCloudWorxBridge builds a new
	/// one.
	/// </summary>
	internal unsafe static void ReleaseCloudWorxBridge(CloudWorxProjectData* a)
	{
		if (CloudworxBridge.mHandle != null)
		{
			CloudworxBridge.mHandle.Release();
			CloudworxBridge.mHandle = null;
		}
	}

	/// <summary>
	/// Copies path into a managed string by reading UTF-16 characters up to the first null, then
	/// returns the bridge's answer. With no bridge it returns false without reading path. For
	/// example, it returns false before CreateCloudWorxBridge has run or after
	/// ReleaseCloudWorxBridge.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool OpenCloudWorxProject(CloudWorxProjectData* a, char* path)
	{
		if (CloudworxBridge.mHandle != null)
		{
			return CloudworxBridge.mHandle.OpenProject(new string(path));
		}
		return false;
	}

	/// <summary>
	/// Same guard as OpenCloudWorxProject: false when no bridge exists, otherwise the bridge's
	/// result for the path converted from a null-terminated UTF-16 string.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool DisconnectCloudWorxProject(CloudWorxProjectData* a, char* path)
	{
		if (CloudworxBridge.mHandle != null)
		{
			return CloudworxBridge.mHandle.DisconnectProject(new string(path));
		}
		return false;
	}

	/// <summary>
	/// A point counts as valid when any coordinate is nonzero, so exactly (0, 0, 0) is treated as
	/// no hit. For example, (0, 0, 0.5) is valid and (0, 0, 0) is not. NaN compares unequal to 0.0,
	/// so a point with any NaN coordinate also counts as valid.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsValid(this PNT3D p)
	{
		return p.x != 0.0 || p.y != 0.0 || p.z != 0.0;
	}

	/// <summary>
	/// Copies x, y and z field by field into an Autodesk Point3D, with no change of units or axes.
	/// </summary>
	internal static Autodesk.Navisworks.Api.Point3D ToNavis3D(this PNT3D pt)
	{
		return new Autodesk.Navisworks.Api.Point3D(pt.x, pt.y, pt.z);
	}

	/// <summary>
	/// Placement form: it ignores _Size and returns _Where, so the object is built in memory the
	/// caller already owns and nothing is allocated.
	/// </summary>
	internal unsafe static void* @new(ulong _Size, void* _Where)
	{
		return _Where;
	}

	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* a)
	{
		__ExceptionPtrDestroy(a);
	}

	/// <summary>
	/// Goes straight to malloc. A zero size is passed through as is, unlike AllocateBlock and
	/// AllocateCount, which return null for zero.
	/// </summary>
	internal unsafe static void* AllocateBytes(ulong _Bytes)
	{
		return @new(_Bytes);
	}

	/// <summary>
	/// Destroying, proxy and buffer helpers in this stretch have empty bodies or return their first
	/// argument; they keep no state of their own.
	/// </summary>
	internal unsafe static void DestroyContainerBase(std._Container_base0* a)
	{
	}

	/// <summary>
	/// Copies only the first pointer-sized word of the iterator from _Right into a.
	/// </summary>
	internal unsafe static std._Iterator_base12* CopyIterator(std._Iterator_base12* a, std._Iterator_base12* _Right)
	{
		*(long*)a = *(nint*)_Right;
		return a;
	}

	internal unsafe static std._Fake_proxy_ptr_impl* CreateFakeProxy(std._Fake_proxy_ptr_impl* a, std._Fake_allocator* allocator, std._Container_base0* container)
	{
		return a;
	}

	internal unsafe static void ReleaseFakeProxy(std._Fake_proxy_ptr_impl* a)
	{
	}

	/// <summary>
	/// Reinterprets the string object as a StringValue at the same address and asks
	/// GetStringPointer for the character buffer.
	/// </summary>
	internal unsafe static sbyte* GetStringBuffer(std.CharString* a)
	{
		return GetStringPointer((std.StringValue*)a);
	}

	internal unsafe static void DestroyStringPair(std.StringPair* a)
	{
	}

	internal unsafe static void DestroyStringValue(std.StringValue* a)
	{
	}

	/// <summary>
	/// The allocator is treated as living at offset 0 of the string, so the string's own address is
	/// returned as the allocator pointer.
	/// </summary>
	internal unsafe static std.CharAllocator* GetAllocatorFromString(std.CharString* a)
	{
		return (std.CharAllocator*)a;
	}

	internal unsafe static void InitializeBuffer(std.StringValue._Bxty* a)
	{
	}

	internal unsafe static std.CharAllocator* GetAllocatorFromPair(std.StringPair* a)
	{
		return (std.CharAllocator*)a;
	}

	internal unsafe static void DestroyBuffer(std.StringValue._Bxty* a)
	{
	}

	/// <summary>
	/// Copies a single byte from _Right to _Left.
	/// </summary>
	internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	/// <summary>
	/// Returns a pointer to the larger value, not the value itself. On a tie it returns _Left. For
	/// example, 5 and 5 give _Left, and 3 and 7 give _Right.
	/// </summary>
	internal unsafe static ulong* MaxRef(ulong* _Left, ulong* _Right)
	{
		return (*_Left >= *_Right) ? _Left : _Right;
	}

	internal unsafe static sbyte* ToAddress(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void DestroyPointer(sbyte** _Obj)
	{
	}

	[SpecialName]
	internal unsafe static std.AllocatorTag* CopyAllocatorTag(std.AllocatorTag* a, std.AllocatorTag* other)
	{
		return a;
	}

	[SpecialName]
	internal unsafe static std.CharAllocator* CopyAllocator(std.CharAllocator* a, std.CharAllocator* other)
	{
		return a;
	}

	/// <summary>
	/// Ignores a and returns long.MaxValue widened to ulong, 9223372036854775807, which is half the
	/// ulong range.
	/// </summary>
	internal unsafe static ulong GetMaxStringSize(std.CharString* a)
	{
		return long.MaxValue;
	}

	internal unsafe static std.CharAllocator* CopyAllocator(std.CharAllocator* a)
	{
		return a;
	}

	internal unsafe static std.CharAllocator* GetStringAllocator(std.CharString* a)
	{
		return (std.CharAllocator*)a;
	}

	/// <summary>
	/// Ignores the allocator and reports the full ulong range as the maximum allocation size.
	/// </summary>
	internal unsafe static ulong GetMaxAllocSize(std.CharAllocator* allocator)
	{
		return ulong.MaxValue;
	}

	internal unsafe static std.CharAllocator* GetPairAllocator(std.StringPair* a)
	{
		return (std.CharAllocator*)a;
	}

	/// <summary>
	/// Allocates one element more than the requested capacity, then restores the caller's value.
	/// For example, a capacity of 15 allocates 16 bytes, and *_Capacity reads 15 again afterwards.
	/// The increment wraps if the capacity is ulong.MaxValue.
	/// </summary>
	internal unsafe static sbyte* AllocateWithCapacity(std.CharAllocator* _Al, ulong* _Capacity)
	{
		(*_Capacity)++;
		sbyte* result = AllocateCount(_Al, *_Capacity);
		(*_Capacity)--;
		return result;
	}

	/// <summary>
	/// Copies the pointer value stored at a into the slot _Obj points to.
	/// </summary>
	internal unsafe static void ConstructPointer(sbyte** _Obj, sbyte** a)
	{
		*(long*)_Obj = *(nint*)a;
	}

	internal unsafe static sbyte** ForwardPointer(sbyte** _Val)
	{
		return _Val;
	}

	internal static long GetMaxDifference()
	{
		return long.MaxValue;
	}

	/// <summary>
	/// Returns a pointer to the smaller value. On a tie it also returns _Left. For example, 4 and 4
	/// give _Left, and 9 and 2 give _Right.
	/// </summary>
	internal unsafe static ulong* MinRef(ulong* _Left, ulong* _Right)
	{
		return (*_Right >= *_Left) ? _Left : _Right;
	}

	/// <summary>
	/// Dereferences the count and hands it to AllocateCount; the pointer itself is not changed.
	/// </summary>
	internal unsafe static sbyte* AllocateForCount(std.CharAllocator* _Al, ulong* _Count)
	{
		return AllocateCount(_Al, *_Count);
	}

	internal unsafe static sbyte** ForwardArgument(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static sbyte* AllocateCount(std.CharAllocator* a, ulong _Count)
	{
		void* result = ((_Count != 0) ? ((_Count >= 4096) ? AllocateLarge(_Count) : @new(_Count)) : null);
		return (sbyte*)result;
	}

	/// <summary>
	/// Same three-way split as AllocateCount, written as early returns. A zero request yields null
	/// rather than a zero-byte block.
	/// </summary>
	internal unsafe static void* AllocateBlock(ulong _Bytes)
	{
		if (_Bytes == 0)
		{
			return null;
		}
		if (_Bytes >= 4096)
		{
			return AllocateLarge(_Bytes);
		}
		return @new(_Bytes);
	}

	internal static ulong SelectCount(ulong _Count)
	{
		return _Count;
	}

	/// <summary>
	/// Placement form with a tag argument. The tag only selects this overload; the method returns
	/// _Where untouched.
	/// </summary>
	internal unsafe static void* @new(ulong _Size, void* _Where, ClrPlacementNew.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Scene helpers read the scene handle from the wrapper's first word and forward it to the
	/// matching LiNwcScene import.
	/// </summary>
	internal unsafe static LcNwcScene__Handle* GetSceneHandle(Scene* a)
	{
		return (LcNwcScene__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Takes a raw node handle rather than a Node wrapper, so callers pass GetNodeHandle or
	/// GetNodeRawHandle output here.
	/// </summary>
	internal unsafe static void AddSceneNode(Scene* a, LcNwcNode__Handle* node)
	{
		LiNwcSceneAddNode(*(LcNwcScene__Handle**)a, node);
	}

	internal unsafe static void SetSceneLinearUnits(Scene* a, LtNwcLinearUnits__tag units)
	{
		LiNwcSceneSetLinearUnits(*(LcNwcScene__Handle**)a, units);
	}

	/// <summary>
	/// The up and front vectors are forwarded component by component with no normalization.
	/// </summary>
	internal unsafe static void SetSceneUpVector(Scene* a, double x, double y, double z)
	{
		LiNwcSceneSetWorldUpVector(*(LcNwcScene__Handle**)a, x, y, z);
	}

	internal unsafe static void SetSceneFrontVector(Scene* a, double x, double y, double z)
	{
		LiNwcSceneSetWorldFrontVector(*(LcNwcScene__Handle**)a, x, y, z);
	}

	/// <summary>
	/// Destroys the native node but leaves the handle word in the wrapper as it was, so the wrapper
	/// must not be used afterwards.
	/// </summary>
	internal unsafe static void DestroyNode(Node* a)
	{
		LiNwcNodeDestroy(*(LcNwcNode__Handle**)a);
	}

	internal unsafe static LcNwcNode__Handle* GetNodeRawHandle(Node* a)
	{
		return (LcNwcNode__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// The user-facing class name is UTF-16 and the internal name is a null-terminated byte string,
	/// matching the import's parameter types.
	/// </summary>
	internal unsafe static void SetNodeClassName(Node* a, char* user_name, sbyte* internal_name)
	{
		LiNwcNodeSetClassName(*(LcNwcNode__Handle**)a, user_name, internal_name);
	}

	/// <summary>
	/// Stores the given handle as is; no reference is created, unlike CopyNode, and the bool
	/// parameter is never read.
	/// </summary>
	internal unsafe static Node* WrapNodeHandle(Node* a, LcNwcNode__Handle* handle, [MarshalAs(UnmanagedType.U1)] bool __unnamed001)
	{
		*(LcNwcNode__Handle**)a = handle;
		return a;
	}

	/// <summary>
	/// Fills the wrapper with a newly created native geometry handle and returns the wrapper.
	/// </summary>
	internal unsafe static Geometry* CreateGeometry(Geometry* a)
	{
		*(LcNwcGeometry__Handle**)a = LiNwcGeometryCreate();
		return a;
	}

	internal unsafe static LcNwcGeometry__Handle* GetGeometryHandle(Geometry* a)
	{
		return (LcNwcGeometry__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Returns the raw stream handle, which WrapGeometryStream can wrap. The same stream is later
	/// passed to CloseGeometryStream together with this geometry.
	/// </summary>
	internal unsafe static LcNwcGeomStream__Handle* OpenGeometryStream(Geometry* a)
	{
		return LiNwcGeometryOpenStream(*(LcNwcGeometry__Handle**)a);
	}

	internal unsafe static void CloseGeometryStream(Geometry* a, LcNwcGeomStream__Handle* stream)
	{
		LiNwcGeometryCloseStream(*(LcNwcGeometry__Handle**)a, stream);
	}

	/// <summary>
	/// Stores the stream handle in the first word. The stream wrappers below read it back from
	/// there for each call.
	/// </summary>
	internal unsafe static LcNwcGeometryStream* WrapGeometryStream(LcNwcGeometryStream* a, LcNwcGeomStream__Handle* handle)
	{
		*(LcNwcGeomStream__Handle**)a = handle;
		return a;
	}

	internal unsafe static LcNwcGeomStream__Handle* GetGeometryStreamHandle(LcNwcGeometryStream* a)
	{
		return (LcNwcGeomStream__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Forwards the translation to the stream's transform.
	/// </summary>
	internal unsafe static void MultiplyStreamTranslation(LcNwcGeometryStream* a, double x, double y, double z)
	{
		LiNwcGeometryStreamMultTransformTranslation(*(LcNwcGeomStream__Handle**)a, x, y, z);
	}

	internal unsafe static void StreamExternalGeometry(LcNwcGeometryStream* a, LcNwcExternalGeometry__Handle* geometry)
	{
		LiNwcGeometryStreamExternalGeometry(*(LcNwcGeomStream__Handle**)a, geometry);
	}

	/// <summary>
	/// Wrap helpers for loader, progress, primitive, render and pick contexts all write the given
	/// handle into the first word without any native call.
	/// </summary>
	internal unsafe static LcNwcLoader* WrapLoader(LcNwcLoader* a, LcNwcLoader__Handle* handle)
	{
		*(LcNwcLoader__Handle**)a = handle;
		return a;
	}

	internal unsafe static LcNwcLoader__Handle* GetLoaderHandle(LcNwcLoader* a)
	{
		return (LcNwcLoader__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Forwards the file name, xref name and path as UTF-16 strings. The interactive flag is
	/// marshalled as one byte, and the native status tag is returned unchanged.
	/// </summary>
	internal unsafe static LtNwcXRefStatus__tag ResolveXRef(LcNwcLoader* a, char* filename, char* xref_name, [MarshalAs(UnmanagedType.U1)] bool interactive, char* xref_path)
	{
		return LiNwcLoaderResolveXRef(*(LcNwcLoader__Handle**)a, filename, xref_name, interactive, xref_path);
	}

	internal unsafe static void AddLoaderLink(LcNwcLoader* a, LcNwcExternalLink__Handle* link)
	{
		LiNwcLoaderAddLink(*(LcNwcLoader__Handle**)a, link);
	}

	/// <summary>
	/// Looks up the loader registered under a null-terminated byte-string name and returns its raw
	/// handle.
	/// </summary>
	internal unsafe static LcNwcLoader__Handle* GetLoaderInstance(sbyte* name)
	{
		return LiNwcLoaderGetInstance(name);
	}

	internal unsafe static LcNwcProgress* WrapProgress(LcNwcProgress* a, LcNwcProgress__Handle* handle)
	{
		*(LcNwcProgress__Handle**)a = handle;
		return a;
	}

	internal unsafe static LcNwcExternalGeometry__Handle* GetExternalGeometryHandle(LcNwcExternalGeometry* a)
	{
		return (LcNwcExternalGeometry__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// The file loader and link name are byte strings, while the URI setter and getter below use
	/// UTF-16.
	/// </summary>
	internal unsafe static void SetExternalGeometryFileLoader(LcNwcExternalGeometry* a, sbyte* file_loader)
	{
		LiNwcExternalGeometrySetFileLoader(*(LcNwcExternalGeometry__Handle**)a, file_loader);
	}

	internal unsafe static sbyte* GetExternalGeometryFileLoader(LcNwcExternalGeometry* a)
	{
		return LiNwcExternalGeometryGetFileLoader(*(LcNwcExternalGeometry__Handle**)a);
	}

	internal unsafe static void SetExternalGeometryLinkName(LcNwcExternalGeometry* a, sbyte* link_name)
	{
		LiNwcExternalGeometrySetLinkName(*(LcNwcExternalGeometry__Handle**)a, link_name);
	}

	internal unsafe static void SetExternalGeometryUri(LcNwcExternalGeometry* a, char* uri)
	{
		LiNwcExternalGeometrySetUri(*(LcNwcExternalGeometry__Handle**)a, uri);
	}

	internal unsafe static char* GetExternalGeometryUri(LcNwcExternalGeometry* a)
	{
		return LiNwcExternalGeometryGetUri(*(LcNwcExternalGeometry__Handle**)a);
	}

	/// <summary>
	/// User data is an opaque pointer that is stored and returned as is; nothing here owns or frees
	/// it.
	/// </summary>
	internal unsafe static void SetExternalGeometryUserData(LcNwcExternalGeometry* a, void* user_data)
	{
		LiNwcExternalGeometrySetUserData(*(LcNwcExternalGeometry__Handle**)a, user_data);
	}

	internal unsafe static void* GetExternalGeometryUserData(LcNwcExternalGeometry* a)
	{
		return LiNwcExternalGeometryGetUserData(*(LcNwcExternalGeometry__Handle**)a);
	}

	internal unsafe static void SetExternalGeometryVertexProperties(LcNwcExternalGeometry* a, uint vertex_properties)
	{
		LiNwcExternalGeometrySetVertexProperties(*(LcNwcExternalGeometry__Handle**)a, vertex_properties);
	}

	/// <summary>
	/// Passes the minimum and maximum corner buffers through unchanged.
	/// </summary>
	internal unsafe static void SetExternalGeometryBoundingBox(LcNwcExternalGeometry* a, double* min_point, double* max_point)
	{
		LiNwcExternalGeometrySetBoundingBox(*(LcNwcExternalGeometry__Handle**)a, min_point, max_point);
	}

	internal unsafe static void SetExternalGeometryPrimitiveCount(LcNwcExternalGeometry* a, uint num_primitives)
	{
		LiNwcExternalGeometrySetNumPrimitives(*(LcNwcExternalGeometry__Handle**)a, num_primitives);
	}

	internal unsafe static void SetExternalGeometryPrimitiveTypes(LcNwcExternalGeometry* a, uint primitive_types)
	{
		LiNwcExternalGeometrySetPrimitiveTypes(*(LcNwcExternalGeometry__Handle**)a, primitive_types);
	}

	internal unsafe static LcNwcExternalLink__Handle* GetExternalLinkHandle(LcNwcExternalLink* a)
	{
		return (LcNwcExternalLink__Handle*)(*(nint*)a);
	}

	/// <summary>
	/// Link name and user data setters read the link handle from the first word. OnLinkGeometry
	/// later reads the user data back as LinkData.
	/// </summary>
	internal unsafe static void SetExternalLinkName(LcNwcExternalLink* a, sbyte* name)
	{
		LiNwcExternalLinkSetName(*(LcNwcExternalLink__Handle**)a, name);
	}

	internal unsafe static void SetExternalLinkUserData(LcNwcExternalLink* a, void* user_data)
	{
		LiNwcExternalLinkSetUserData(*(LcNwcExternalLink__Handle**)a, user_data);
	}

	internal unsafe static LcNwcGeneratePrimitivesContext* WrapPrimitivesContext(LcNwcGeneratePrimitivesContext* a, LcNwcGeneratePrimitivesContext__Handle* handle)
	{
		*(LcNwcGeneratePrimitivesContext__Handle**)a = handle;
		return a;
	}

	/// <summary>
	/// Returns the native bool and leaves min_point and max_point as the native call filled them.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetPrimitiveLimitBox(LcNwcGeneratePrimitivesContext* a, double* min_point, double* max_point)
	{
		return LiNwcGeneratePrimitivesContextGetLimitBox(*(LcNwcGeneratePrimitivesContext__Handle**)a, min_point, max_point);
	}

	internal unsafe static void BeginPrimitive(LcNwcGeneratePrimitivesContext* a, LtNwcPrimitiveType__tag primitive_type)
	{
		LiNwcGeneratePrimitivesContextBegin(*(LcNwcGeneratePrimitivesContext__Handle**)a, primitive_type);
	}

	/// <summary>
	/// The context parameter is named p here because a is taken by the alpha component; the four
	/// floats go to the native call in r, g, b, a order.
	/// </summary>
	internal unsafe static void SetPrimitiveColor(LcNwcGeneratePrimitivesContext* p, float r, float g, float b, float a)
	{
		LiNwcGeneratePrimitivesContextColor(*(LcNwcGeneratePrimitivesContext__Handle**)p, r, g, b, a);
	}

	internal unsafe static void AddPrimitivePoint(LcNwcGeneratePrimitivesContext* a, float x, float y, float z)
	{
		LiNwcGeneratePrimitivesContextPoint(*(LcNwcGeneratePrimitivesContext__Handle**)a, x, y, z);
	}

	internal unsafe static void EndPrimitive(LcNwcGeneratePrimitivesContext* a)
	{
		LiNwcGeneratePrimitivesContextEnd(*(LcNwcGeneratePrimitivesContext__Handle**)a);
	}

	internal unsafe static LcNwcRenderContext* WrapRenderContext(LcNwcRenderContext* a, LcNwcRenderContext__Handle* handle)
	{
		*(LcNwcRenderContext__Handle**)a = handle;
		return a;
	}

	/// <summary>
	/// Width and height are read from the native render context on every call, not cached.
	/// </summary>
	internal unsafe static int GetRenderWindowWidth(LcNwcRenderContext* a)
	{
		return LiNwcRenderContextGetWindowWidth(*(LcNwcRenderContext__Handle**)a);
	}

	internal unsafe static int GetRenderWindowHeight(LcNwcRenderContext* a)
	{
		return LiNwcRenderContextGetWindowHeight(*(LcNwcRenderContext__Handle**)a);
	}

	/// <summary>
	/// Passes the point count and the coordinate and color buffers straight through; the buffers
	/// must hold data for num_points points.
	/// </summary>
	internal unsafe static void DrawRenderPoints(LcNwcRenderContext* a, int num_points, float* coord_xyz, byte* color_rgba)
	{
		LiNwcRenderContextDrawPoints(*(LcNwcRenderContext__Handle**)a, num_points, coord_xyz, color_rgba);
	}

	internal unsafe static void DrawRenderImage(LcNwcRenderContext* a, int x, int y, int width, int height, byte* rgba, float* depth)
	{
		LiNwcRenderContextDrawImage(*(LcNwcRenderContext__Handle**)a, x, y, width, height, rgba, depth);
	}

	internal unsafe static LcNwcPickContext* WrapPickContext(LcNwcPickContext* a, LcNwcPickContext__Handle* handle)
	{
		*(LcNwcPickContext__Handle**)a = handle;
		return a;
	}

	/// <summary>
	/// Forwards a point to the pick context and returns the native one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool PickContextPoint(LcNwcPickContext* a, float x, float y, float z)
	{
		return LiNwcPickContextPoint(*(LcNwcPickContext__Handle**)a, x, y, z);
	}

	/// <summary>
	/// Zeroes only the first 32-bit int of LinkData; the rest of the structure is left as it was.
	/// </summary>
	internal unsafe static LinkData* InitLinkData(LinkData* a)
	{
		*(int*)a = 0;
		return a;
	}

	internal static void FixExternalPointsStatic()
	{
		CloudWorxFix.FixExternalPoints();
	}

	/// <summary>
	/// Constructor-style helper: the static routine runs on every construction, and the object is
	/// returned unchanged.
	/// </summary>
	internal unsafe static FixExternalPoints* CreateFixExternalPoints(FixExternalPoints* a)
	{
		CloudWorxFix.FixExternalPoints();
		return a;
	}

	/// <summary>
	/// Native callback that recovers the LinkData pointer stored as the link's user data and passes
	/// it, with the geometry handle, to HandleLinkGeometry.
	/// </summary>
	internal unsafe static void OnLinkGeometry(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom)
	{
		HandleLinkGeometry((LinkData*)LiNwcExternalLinkGetUserData(link), geom);
	}

	/// <summary>
	/// Destructor-style helper. It releases the shared bridge first, then frees the
	/// CloudWorxProjectData block itself when bit 0 of flags is set. It returns a either way, so
	/// after a freeing call the returned pointer refers to released memory.
	/// </summary>
	internal unsafe static void* DestroyProjectData(CloudWorxProjectData* a, uint flags)
	{
		ReleaseCloudWorxBridge(a);
		if ((flags & 1) != 0)
		{
			delete(a, 1uL);
		}
		return a;
	}

	/// <summary>
	/// Same lookup as OnLinkGeometry, routed to HandleLinkGeometrySecond instead.
	/// </summary>
	internal unsafe static void OnLinkGeometrySecond(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom)
	{
		HandleLinkGeometrySecond((LinkData*)LiNwcExternalLinkGetUserData(link), geom);
	}

	/// <summary>
	/// Reads the render window's current size and passes it to the bridge on each call. It
	/// dereferences CloudworxBridge.mHandle directly, so the bridge must already exist.
	/// </summary>
	internal unsafe static void SyncCamera(LcNwcRenderContext__Handle* context)
	{
		int width = LiNwcRenderContextGetWindowWidth(context);
		int height = LiNwcRenderContextGetWindowHeight(context);
		CloudworxBridge.mHandle.SyncCamera(width, height);
	}

	/// <summary>
	/// Pick callback. It returns at once when the bridge disables picking, otherwise picks through
	/// the bridge at the mouse position and, in measure mode, reports the hit to the pick context.
	/// It reads CloudworxBridge.mHandle without a null check, so the bridge must exist.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool pick_cb(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom, LcNwcPickContext__Handle* context)
	{
		if (CloudworxBridge.mHandle.DisablePick)
		{
			return true;
		}
		LiNwcExternalGeometryGetUserData(geom);
		// Example of the flip on the next statement: with an active view 800 pixels high and the
		// mouse at Y = 200, PickPoint receives 600 as its y coordinate.
		Point mousePosition = CloudworxBridge.mHandle.GetMousePosition();
		// Picks at the current mouse position rather than from the pick context coordinates; the 2
		// and true arguments are passed straight to the bridge. PickPoint takes y from the bottom
		// of the view, the mouse gives it from the top.
		PNT3D point = CloudworxBridge.mHandle.PickPoint(mousePosition.X, CloudworxBridge.mHandle.NWApplication.ActiveView.Height - mousePosition.Y, 2, true);
		// A (0, 0, 0) result from PickPoint fails IsValid and is treated as a miss, so nothing is
		// reported for it.
		if (IsValid(point))
		{
			PNT3D localPoint = CloudworxBridge.mHandle.ToLocalPoint(ref point);
			if (CloudworxBridge.mHandle.IsMeasureMode)
			{
				// Coordinates are narrowed from double to float here, so large values lose digits.
				// For example, 123456.789 becomes about 123456.79.
				LiNwcPickContextPoint(context, (float)localPoint.x, (float)localPoint.y, (float)localPoint.z);
			}
		}
		// Returns true on every path, including when picking is disabled and when nothing is hit.
		return true;
	}

	internal unsafe static void DestroyGeometry(Geometry* a)
	{
		LiNwcNodeDestroy((LcNwcNode__Handle*)(*(nint*)a));
	}

	internal unsafe static void* @new(ulong _Size, void* _Where, ClrPlacementNewAlt.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Always throws, carrying both the primary load exception and the one raised while handling
	/// it.
	/// </summary>
	internal static void ThrowNestedModuleLoadError(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	/// <summary>
	/// Both ThrowModuleLoadError overloads always throw a ModuleLoadException, so neither returns
	/// to its caller.
	/// </summary>
	internal static void ThrowModuleLoadError(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadError(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to the module uninitializer's list. FailUnloadRegistration uses this to
	/// hook OnAppDomainUnload.
	/// </summary>
	internal static void AddUninitializerHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Returns false while __scrt_native_dllmain_reason is 0 or 1, and true for any other value
	/// such as 2 or 3.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint reason = __scrt_native_dllmain_reason;
		if (reason == 0 || reason == 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ignores cookie and returns 0.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static int ReturnZeroCookie(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Startup is pending when process initialization is needed but not done, or when domain
	/// initialization is needed, not done and native startup is still uninitialized. For example,
	/// with process initialization already done, a domain that is not yet initialized and an
	/// uninitialized native state, the result is true.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeStartupPending()
	{
		return (NeedsProcessInitialization() && !initializedNative)
			|| (NeedsAppDomainInitialization() && !initializedAppDomain && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsStartupFlagSet()
	{
		return startupFlag;
	}

	/// <summary>
	/// Each reset helper restores one piece of load and unload bookkeeping to its starting value.
	/// After ResetUnloadState, for instance, OnAppDomainUnload can run its work again.
	/// </summary>
	internal static void ResetRegisterState()
	{
		exitRegistered = 0;
	}

	internal static void ResetUnloadState()
	{
		unloadStarted = 0;
	}

	internal static void ClearNativeStartupDone()
	{
		nativeStartupDone = false;
	}

	internal static void ResetUnloadProgress()
	{
		progressUnload = Progress.NotStarted;
	}

	internal static void ResetMainProgress()
	{
		progressMain = Progress.NotStarted;
	}

	internal static void ResetCleanupProgress()
	{
		progressCleanup = Progress.NotStarted;
	}

	internal static void ResetRegisterProgress()
	{
		progressRegister = Progress.NotStarted;
	}

	/// <summary>
	/// Sets the load-error message before the step runs. If InitializeDefaultAppDomain throws, a
	/// ModuleLoadException built from GetHandleMessage then carries this text.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static void FailDefaultAppDomainLoad(LanguageSupport* a)
	{
		SetHandleMessage((GcStringRoot*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultAppDomain();
	}

	/// <summary>
	/// Puts the unload-registration message in place, then registers OnAppDomainUnload. Any failure
	/// in that registration is reported with this text.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FailUnloadRegistration(LanguageSupport* a)
	{
		SetHandleMessage((GcStringRoot*)a, "The C++ module failed to load during registration for the unload events.\n");
		AddUninitializerHandler(OnAppDomainUnload);
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Order matters here. The exit callbacks run first, then native initialization is marked
	/// undone, then _cexit runs only if it is pending and native startup goes back to
	/// uninitialized. Clearing cexitPending keeps _cexit from running a second time. The cookie is
	/// not read, and the method always returns 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int RunExitCallbacks(void* cookie)
	{
		_exit_callback();
		initializedNative = false;
		if (cexitPending)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			cexitPending = false;
		}
		initializedAppDomain = false;
		return 0;
	}

	/// <summary>
	/// Does nothing unless exit registration happened. The Interlocked.Exchange on unloadStarted
	/// lets only the first unload event through, even if several arrive.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static void OnAppDomainUnload(object sender, EventArgs e)
	{
		if (exitRegistered != 0 && Interlocked.Exchange(ref unloadStarted, 1) == 0)
		{
			// Each domain leaving lowers domainCount. For example, from 2 to 1 runs only the
			// app-exit callbacks, while from 1 to 0 also runs CleanupProcess after them.
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			RunAppExitCallback();
			if (lastDomain)
			{
				CleanupProcess();
			}
		}
	}

	/// <summary>
	/// Undoes the domain count taken in InitializeLanguageSupport when loading fails, running the
	/// same callback and last-domain cleanup as a normal unload, but without the exitRegistered or
	/// unloadStarted guards.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void ReleaseManagedHandleOnError(LanguageSupport* a, Exception innerException)
	{
		try
		{
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			RunAppExitCallback();
			if (lastDomain)
			{
				CleanupProcess();
			}
		}
		catch (Exception nestedException)
		{
			// A failure during this cleanup is rethrown wrapped together with the load exception,
			// so neither is lost.
			ThrowNestedModuleLoadError(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadError(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle that holds the load-error message. Its target is null until
	/// SetHandleMessage runs.
	/// </summary>
	[SecurityCritical]
	internal unsafe static LanguageSupport* AllocateLanguageHandle(LanguageSupport* a)
	{
		AllocGcHandle((GcStringRoot*)a);
		return a;
	}

	[SecurityCritical]
	internal unsafe static void FreeLanguageHandle(LanguageSupport* a)
	{
		FreeGcHandle((GcStringRoot*)a);
	}

	/// <summary>
	/// Runs module load. It sets a default error message, counts this domain, then calls
	/// InitializeModule. Any failure is turned into a ModuleLoadException carrying whatever message
	/// is current at that moment, after the domain count is undone when it was taken.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void InitializeLanguageSupport(LanguageSupport* a)
	{
		bool domainCounted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((GcStringRoot*)a, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment sits in an empty try's finally so it cannot be interrupted by a
				// thread abort between the increment and setting domainCounted, which then tells
				// the catch blocks whether the count must be undone.
				Interlocked.Increment(ref domainCount);
				domainCounted = true;
			}
			// Steps inside module initialization can replace the message, as
			// FailUnloadRegistration and FailDefaultAppDomainLoad do, so the error reported names
			// the step that failed.
			InitializeModule(a);
		}
		catch (Exception exception)
		{
			if (domainCounted)
			{
				ReleaseManagedHandleOnError(a, exception);
			}
			// The original exception becomes the inner exception, and the message comes from the
			// GCHandle, not from the exception.
			ThrowModuleLoadError(GetHandleMessage((GcStringRoot*)a), exception);
		}
		catch
		{
			if (domainCounted)
			{
				ReleaseManagedHandleOnError(a, null);
			}
			ThrowModuleLoadError(GetHandleMessage((GcStringRoot*)a), null);
		}
	}

	/// <summary>
	/// Rebuilds the GCHandle from the first word and returns its target as a string. Converting a
	/// zero IntPtr to a GCHandle throws, so this must not be called after FreeGcHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static string GetHandleMessage(GcStringRoot* a)
	{
		IntPtr p = new IntPtr((void*)(*(nint*)a));
		GCHandle gCHandle = (GCHandle)p;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Replaces the handle's target in place. The handle value in the first word does not change,
	/// so it can be called any number of times.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static GcStringRoot* SetHandleMessage(GcStringRoot* a, string t)
	{
		IntPtr p = new IntPtr((void*)(*(nint*)a));
		GCHandle gCHandle = (GCHandle)p;
		gCHandle.Target = t;
		return a;
	}

	/// <summary>
	/// Frees the handle and zeroes the stored word, so a later Get or Set on the same block fails
	/// instead of using a freed handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeGcHandle(GcStringRoot* a)
	{
		IntPtr p = new IntPtr((void*)(*(nint*)a));
		GCHandle gCHandle = (GCHandle)p;
		gCHandle.Free();
		*(long*)a = 0L;
	}

	/// <summary>
	/// Allocates a normal GCHandle with a null target and stores its raw value in the first word,
	/// overwriting whatever was there.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static GcStringRoot* AllocGcHandle(GcStringRoot* a)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc((object)null);
		*(void**)a = intPtr.ToPointer();
		return a;
	}

	/// <summary>
	/// Returns the boxed GCHandle itself, not its Target, or null when the slot is empty.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType GetManagedHandleValue()
	{
		if (managedHandleSlot != null)
		{
			IntPtr p = new IntPtr(managedHandleSlot);
			return (ValueType)GCHandle.FromIntPtr(p);
		}
		return null;
	}

	/// <summary>
	/// Clears the slot first, so a failure in StoreManagedHandleValue leaves it empty rather than
	/// holding the old handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SetManagedHandleValue(object value)
	{
		managedHandleSlot = null;
		StoreManagedHandleValue(value);
	}

	/// <summary>
	/// True whenever GetLockObject returns a non-null object.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLockObject()
	{
		return GetLockObject() != null;
	}

	/// <summary>
	/// Creates the lock object on first entry and restarts the depth at 0 before counting. For
	/// example, the first call leaves lockDepth at 1 and a nested call leaves it at 2.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterLockScope()
	{
		if (!HasLockObject())
		{
			SetManagedHandleValue(new object());
			lockDepth = 0;
		}
		lockDepth++;
	}

	/// <summary>
	/// For example, going from 2 to 1 keeps the lock object, while going from 1 to 0 releases it.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitLockScope()
	{
		lockDepth--;
		if (lockDepth == 0)
		{
			ReleaseLockObject();
		}
	}

	/// <summary>
	/// Monitor.Enter throws ArgumentNullException on a null object, so this needs the lock object
	/// to exist; TryEnterMonitor checks that first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterMonitor()
	{
		Monitor.Enter(GetLockObject());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitMonitor()
	{
		Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Enters only when a lock object exists and reports whether it did, so callers know whether a
	/// matching exit is owed.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterMonitor()
	{
		bool result = false;
		if (HasLockObject())
		{
			EnterMonitor();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Exits only when a lock object exists and reports whether it did.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitMonitor()
	{
		bool result = false;
		if (HasLockObject())
		{
			ExitMonitor();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Always raises the nesting depth, then reports whether a lock object is available to guard
	/// the work.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool BeginLockScope()
	{
		EnterLockScope();
		return HasLockObject();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EndLockScope()
	{
		ExitLockScope();
	}

	/// <summary>
	/// Sets up the module exit list and returns 1 only when the lock scope began with a lock
	/// object, otherwise 0. AllocHGlobal throws OutOfMemoryException rather than returning null.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (BeginLockScope())
		{
			// AllocHGlobal memory is not zeroed, so the 32 slots hold arbitrary bytes until
			// written. Setting end equal to begin marks the list as empty regardless.
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			onexitBegin = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			onexitEnd = onexitBegin;
			exitListSize = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Per-domain version of _initatexit_m. It fills the *_app_domain fields the same way but
	/// returns 1 whether or not the lock scope had a lock object.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (BeginLockScope())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// Widens the int count to ulong and forwards to the overload that takes a ulong count, passing
	/// the element size and destructor along.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	/// <summary>
	/// Gets the module that defines ThisModule, whose handle ResolveMethodPointer resolves tokens
	/// against.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer value as a metadata method token, truncated to int, and resolves it in
	/// this module. It then returns the JIT-compiled entry point of that method as a function
	/// pointer. A token that does not name a method in this module makes ResolveMethodHandle throw.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
