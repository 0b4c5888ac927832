//
// DLL Interop wrapper for the CloudWorx ActiveX control.
//

using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// Interop wrapper class for the CloudWorx ActiveX control methods.
	/// </summary>
	/// <remarks>
	/// <p>This code wraps CloudWorx functions so they are available to a .NET application.</p>
	/// </remarks>
	public class CwApi
	{
		/// <summary>
		/// The constructor is empty. Every method, constant and nested type in the class is static,
		/// so an instance holds no state and callers use the members through the type name.
		/// </summary>
		public CwApi()
		{
		}

		#region Delegates

		/// <summary>
		/// Callback function type for notification of dialog events.
		/// </summary>
		/// <param name="message">
		/// Text of message/event.
		/// </param>
		/// <returns></returns>
		public delegate int FUNCPRINT(string message);

		#endregion

		#region Console APP

        /// <summary>
        /// Each import names its export through EntryPoint, so the managed name can differ from the
        /// native one. The optional bTestCmdLineArgs defaults to false and crosses as a 4-byte
        /// Win32 BOOL, which is the default for every bool parameter in this class.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchConsole")]
        public static extern void LaunchConsole(bool bTestCmdLineArgs = false);
        #endregion

        // foward reference constants

        public enum DrawPurpose
        {
            /// <summary>
            /// Every member has an explicit value. Casting a DrawPurpose to int therefore gives the
            /// number written here, and reordering the members does not change those numbers.
            /// </summary>
            Summary = 0,
            Visible = 1,
            Dynamic = 2,
            Plot = 3
        };

        /// <summary>
        /// These are plain int constants rather than an enum, so they fit the int-typed import
        /// parameters without a cast. Their values run from 0 to 4 in steps of one.
        /// </summary>
        public const int SYNC_STATE      = 0;
        public const int SYNC_DATAPOINT  = 1;
        public const int SYNC_PICKPOINT  = 2;
        public const int SYNC_VIEWPOINT  = 3;
        public const int SYNC_QLIMITBOX  = 4;

        /// <summary>
        /// These message codes start at 1, not 0. A code added later must avoid the three values
        /// already used here.
        /// </summary>
        public const int DM_GEOM_SELECTION_CHANGE = 1;
        public const int DM_UNIT_PREF_CHANGE      = 2;
        public const int DM_CLIPPING_CHANGE       = 3;

        /// <summary>
        /// A const int is copied into every place that uses it. Changing one of these values
        /// therefore requires rebuilding each assembly that refers to it, not just this one.
        /// </summary>
        public const int DLG_ClippingMgr    = 1;
        public const int DLG_ColorMapping   = 2;
        public const int DLG_ClashManager   = 3;
        public const int DLG_DemolishMgr    = 4;
        public const int DLG_PointSourceMgr = 5;
        public const int DLG_SwExplorer     = 6;
        public const int DLG_TruSpaceSync   = 7;
        public const int DLG_SmartPickView  = 8;
        public const int DLG_PointsOnGrid   = 9;
        public const int DLG_VisualAlign    = 10;
        public const int DLG_FloorPlanner   = 11;
        public const int DLG_3DPreview      = 12;
        public const int DLG_PipeModeler    = 13;
        public const int DLG_PlantModeler   = 14;
        public const int DLG_VirtualSurveyor = 15;
        public const int DLG_CableTrayTool  = 16;
        /// <summary>
        /// Value 17 is skipped here and 19 is skipped two entries below. The identifiers are not
        /// contiguous, so they cannot serve directly as dense array indexes.
        /// </summary>
        public const int DLG_MainFrameTool  = 18;
        public const int DLG_PickPointInfo  = 20;
        public const int DLG_LimitBoxEdit   = 21;
        public const int DLG_PCCategory		= 22;
        public const int DLG_SetupVisible   = 23;
        public const int DLG_ModelVisible   = 24;
        public const int DLG_FloorFlatness	= 25;
        public const int DLG_WorkPlaneTools = 26;

        #region Initialization

        /// <summary>
        /// The import keeps the default PreserveSig behaviour. The int status comes back unchanged
        /// and is never turned into an exception, so callers must test it themselves, as with every
        /// int-returning import here.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_Initialize")]
        public static extern int Initialize();

        /// <summary>
        /// The silent flag travels as a 4-byte BOOL. Apart from that argument, the signature
        /// matches Initialize.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitializeEx")]
        public static extern int InitializeEx(bool silent);

        /// <summary>
        /// Nothing in this class calls Uninitialize. Pairing it with Initialize or InitializeEx is
        /// left entirely to the caller.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_Uninitialize")]
        public static extern int Uninitialize();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitCyclone")]
        public static extern int InitCyclone(bool silent);

        /// <summary>
        /// Unlike the neighbouring Enable and Set render imports, which return void, this one
        /// returns an int status that the caller can check.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnableAsyncRendering")]
        public static extern int EnableAsyncRendering(bool bEnable);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnableRenderServer")]
        public static extern void EnableRenderServer(bool bEnable);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnableAutoDensity")]
        public static extern void EnableAutoDensity(bool bEnable);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRenderUpdateRate")]
        public static extern void SetRenderUpdateRate(int seconds);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRenderAsBitmapOnly")]
        public static extern void SetRenderAsBitmapOnly(bool bEnable);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportRenderPanoImage")]
        public static extern int SupportRenderPanoImage(int support);

        /// <summary>
        /// CharSet.Ansi makes the marshaller convert lang through the system ANSI code page.
        /// Characters that page cannot represent arrive as substitute characters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetResourceLanguage", CharSet = CharSet.Ansi)]
        public static extern int SetResourceLanguage(string lang);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPointListDensityFactor")]
        public static extern int SetPointListDensityFactor(double factor);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_WaitForRendering")]
        public static extern int WaitForRendering(int view, int millisecond);

        /// <summary>
        /// The result is a raw int, not a bool. Nonzero values are not normalised to 1 by this
        /// declaration.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsFreeViewer")]
        public static extern int IsFreeViewer();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsReadOnly")]
        public static extern int ViewIsReadOnly();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsActive")]
        public static extern int ViewIsActive();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDetailedProjectType")]
        public static extern int GetDetailedProjectType();

        /// <summary>
        /// The second result arrives through containsJS, which is passed as a pointer to a 4-byte
        /// int that the native side writes.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDetailedProjectTypeEx")]
        public static extern int GetDetailedProjectTypeEx(out int containsJS);

        /// <summary>
        /// Because pid is passed by ref, the caller must initialise it before the call. Whatever
        /// the native side stores there replaces the caller's value.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsCycloneProcessRunning")]
        public static extern int IsCycloneProcessRunning(ref int pid);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsCycloneResponding")]
        public static extern int IsCycloneResponding(int millisec);

        #endregion

        #region Licensing

        /// <summary>
        /// The licensing imports with Unicode CharSet pass lic and ver as UTF-16 text. The ExA
        /// imports further down are declared with CharSet.Ansi instead.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitLicense", CharSet = CharSet.Unicode)]
        public static extern int InitLicense(string lic, string ver);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitLicenseEx", CharSet = CharSet.Unicode)]
        public static extern int InitLicenseEx(string lic, string ver, string product);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitLicenseEx2", CharSet = CharSet.Unicode)]
        public static extern int InitLicenseEx2(string lic, string ult, string ver, string product);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadLicense")]
        public static extern int LoadLicense();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UnloadLicense")]
        public static extern int UnloadLicense();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsLicensed")]
        public static extern int IsLicensed();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LicenseDaysLeft")]
        public static extern int LicenseDaysLeft();

        /// <summary>
        /// The managed name drops the A suffix of the export. CharSet.Ansi matches that
        /// narrow-string export, so both lic and ver are converted to the ANSI code page.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsLicensedExA", CharSet = CharSet.Ansi)]
        public static extern int IsLicensedEx(string lic, string ver);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LicenseDaysLeftExA", CharSet = CharSet.Ansi)]
        public static extern int LicenseDaysLeftEx(string lic, string ver);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadLicenseExA", CharSet = CharSet.Ansi)]
        public static extern int LoadLicenseEx(string lic, string ver);

        /// <summary>
        /// UnloadLicenseEx takes only the license string, while the other ExA imports take a
        /// license and a version string.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UnloadLicenseExA", CharSet = CharSet.Ansi)]
        public static extern int UnloadLicenseEx(string lic);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TelemetryInit", CharSet = CharSet.Unicode)]
        public static extern int TelemetryInit(string appId, string appInfo);

        /// <summary>
        /// An [In] IntPtr array is passed as a pointer to its first element. Each slot must already
        /// hold a native string pointer; the TelemetryEvent helper prepares those slots from a
        /// string array.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TelemetryEventV", CharSet = CharSet.Unicode)]
        public static extern int TelemetryEvent_(string eventName, [In] IntPtr[] properties);

        /// <summary>
        /// pServers is passed as UTF-16 text. bPreserveCurrentServer travels as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetExternalLicenseServer", CharSet = CharSet.Unicode)]
        public static extern int SetExternalLicenseServer(string pServers, bool bPreserveCurrentServer);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmSetExternalServer", CharSet = CharSet.Unicode)]
        public static extern int ClmSetExternalServer(string pServers);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmInitialize")]
        public static extern int ClmInitialize();

        /// <summary>
        /// The StringBuilder capacity fixes the size of the native buffer, and maxlen is the only
        /// size the native side learns. The ClmServerReady() helper passes 128 for both.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmServerReady", CharSet = CharSet.Unicode)]
        public static extern int ClmServerReady(StringBuilder server, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmChangeServer", CharSet = CharSet.Unicode)]
        public static extern int ClmChangeServer(string clmServer);

        /// <summary>
        /// A bool return value is read as a 4-byte BOOL, so any nonzero native value becomes true.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetUsingAdobeColors")]
        public static extern bool SetUsingAdobeColors(bool bUse);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchLicenseNotificationDialog")]
        public static extern int LaunchLicenseNotificationDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchHelp", CharSet = CharSet.Unicode)]
        public static extern int LaunchHelp(string chmFile, string topic);

        /// <summary>
        /// version has no length argument, so only the StringBuilder capacity bounds what can be
        /// copied back. buildNum is passed by ref and must be initialised; the GetProductVersion
        /// helper sets it to 0 first.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProductVersion", CharSet = CharSet.Unicode)]
        public static extern int GetProductVersion(StringBuilder version, ref int buildNum);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitProductVersion", CharSet = CharSet.Unicode)]
        public static extern int InitProductVersion(string customVersion);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitProductBuildNumber")]
        public static extern int InitProductBuildNumber(int buildNum);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitProductName", CharSet = CharSet.Unicode)]
        public static extern int InitProductName(string productName);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetReleaseNotesPath", CharSet = CharSet.Unicode)]
        public static extern int GetReleaseNotesPath(string productName);

        /// <summary>
        /// The delegate is converted to a native function pointer. The caller must keep a reference
        /// to func for as long as the native side may call it, or the garbage collector can reclaim
        /// the delegate. FUNCPRINT has no UnmanagedFunctionPointer attribute, so message uses the
        /// default ANSI string marshaling.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPrintFunc")]
        public static extern int SetPrintFunc(FUNCPRINT func);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDebugApp")]
        public static extern int SetDebugApp(int debugApp);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDebugApp")]
        public static extern int GetDebugApp();

        /// <summary>
        /// Declaring the return type as IntPtr stops the marshaller from copying or freeing the
        /// native text. CharSet has no effect on an IntPtr return; GetLastError() reads the pointer
        /// as UTF-16 itself.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLastError", CharSet = CharSet.Unicode)]
        public static extern IntPtr _GetLastError();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLastErrorNo")]
        public static extern int GetLastErrorNo();

        /// <summary>
        /// hWnd is a raw window handle passed as a pointer-sized value. A WinForms Control.Handle
        /// or a WPF WindowInteropHelper.Handle fits this parameter.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetFrameWindow")]
        public static extern void SetFrameWindow(IntPtr hWnd);

        /// <summary>
        /// The bool return value is read as a 4-byte BOOL, so any nonzero value becomes true.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportHSPC")]
        public static extern bool SupportHSPC();

        /// <summary>
        /// The two flags are separate 4-byte BOOL arguments in the order shown. Swapping them
        /// compiles without error, because both are bool.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SuppressHpcWarnings")]
        public static extern void SuppressHpcWarnings(bool suppressHpcWarning, bool suppressHpcConvert);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetHSPCFastPointListMode")]
        public static extern void SetHSPCFastPointListMode(bool bUse);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetHSPCFastPointListMode")]
        public static extern bool GetHSPCFastPointListMode();

        /// <summary>
        /// With a string return type, the marshaller copies the returned ANSI text into a managed
        /// string. It then releases the native buffer with CoTaskMemFree, so the native side must
        /// allocate that buffer with the matching COM allocator.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSDKVersion", CharSet = CharSet.Ansi)]
        public static extern string GetSDKVersion();

        #endregion

        #region Dialogs

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchAboutDialogEx")]
        public static extern int LaunchAboutDialogEx(int vendor, int showLic);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchAboutDialog")]
        public static extern int LaunchAboutDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchSnapHideDialog")]
        public static extern int LaunchSnapHideDialog();

        /// <summary>
        /// LaunchClippingDialogEx and LaunchClippingDialogEx2 below each add one more 4-byte BOOL
        /// flag to the arguments of the previous variant.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClippingDialog")]
        public static extern int LaunchClippingDialog(bool bSupportAlignView);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClippingDialogEx")]
        public static extern int LaunchClippingDialogEx(bool bSupportAlignView, bool bSupportEditClip);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClippingDialogEx2")]
        public static extern int LaunchClippingDialogEx2(bool bSupportAlignView, bool bSupportEditClip, bool bSupportShowFence);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchDemolishDialog")]
        public static extern int LaunchDemolishDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchColorMapDialog")]
        public static extern int LaunchColorMapDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchColorMapDialogEx")]
        public static extern int LaunchColorMapDialogEx(bool bLite);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashManagerDialog")]
        public static extern int LaunchClashManagerDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashManagerDialogEx")]
        public static extern int LaunchClashManagerDialogEx();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashManagerDialogExt")]
        public static extern int LaunchClashManagerDialogExt(int options);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashSettings")]
        public static extern int LaunchClashSettings();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchTruSpaceSyncDialog")]
        public static extern int LaunchTruSpaceSyncDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchTruSpaceSyncDialogEx")]
        public static extern int LaunchTruSpaceSyncDialogEx(bool bHide, int suppressMask);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchDbConfigDialog")]
        public static extern int LaunchDbConfigDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPreferencesDialog")]
        public static extern int LaunchPreferencesDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPreferencesDialogEx")]
        public static extern int LaunchPreferencesDialogEx(int mask, int pane);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchScanWorldExplorerDialog")]
        public static extern int LaunchScanWorldExplorerDialog(bool bSupportAlignScanner);

        /// <summary>
        /// Compared with LaunchScanWorldExplorerDialog, this variant adds two more BOOL flags,
        /// bSupportFov and bSupportPopulate.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchScanWorldExplorerDialogEx")]
        public static extern int LaunchScanWorldExplorerDialogEx(bool bSupportAlignScanner, bool bSupportFov, bool bSupportPopulate);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointInfoDialog")]
        public static extern int LaunchPointInfoDialog(CYPICKPNT pLastPick);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointSourceManagerDialog")]
        public static extern int LaunchPointSourceManagerDialog();

        /// <summary>
        /// The false argument to Obsolete makes any use of this import a warning rather than an
        /// error, so existing callers still build.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchChangeJetServer")]
        [Obsolete("Obsolete please call CwApi.LaunchManageConnections", false)]
        public static extern int LaunchChangeJetServer();

        /// <summary>
        /// iType is forwarded unchanged. LaunchManageConnections below takes the same int argument
        /// and is the replacement the Obsolete text names.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchChangeServer")]
        [Obsolete("Obsolete please call CwApi.LaunchManageConnections", false)]
        public static extern int LaunchChangeServer(int iType);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchManageConnections")]
        public static extern int LaunchManageConnections(int iType);

        /// <summary>
        /// pScale is passed by ref, so the native side receives the address of the caller's double
        /// and can both read and overwrite it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchImportScaleDialog")]
        public static extern int LaunchImportScaleDialog(ref double pScale);

        /// <summary>
        /// rmsError and secType are written through pointers. The standard text is bounded by
        /// maxlen; the LaunchFitSteelDialog helper supplies an 80-character buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchFitSteelDialog")]
        public static extern int LaunchFitSteelDialog(out double rmsError, out int secType, StringBuilder standard, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPickPointInfoDialog")]
        public static extern int LaunchPickPointInfoDialog(int flags);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_BrowseJetWorkspace")]
        public static extern int BrowseJetWorkspace(bool canDelete);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PostMessageToDialogs")]
        public static extern int PostMessageToDialogs(int message);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsDialogActive")]
        public static extern int IsDialogActive(int dialogID);

        #endregion

        #region Project

        /// <summary>
        /// A StringBuilder result is copied back only up to the first null character. Any text
        /// after an embedded null is lost, which is why GetPointSources_ below binds the same
        /// export to a raw ushort buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointSources", CharSet = CharSet.Unicode)]
        public static extern int GetPointSources(out int nSource, StringBuilder buffer, int maxlen);

        /// <summary>
        /// This is the same export as the line above, but with a ushort array. The marshaller
        /// passes the array as a pointer and does no string conversion, so every UTF-16 unit,
        /// including nulls, reaches the managed side.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointSources", CharSet = CharSet.Unicode)]
        public static extern int GetPointSources_(out int nSource, ushort[] buffer, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointSourceVisible")]
        public static extern int GetPointSourceVisible(int index, out int visible);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPointSourceVisible")]
        public static extern int SetPointSourceVisible(int index, int visible);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DeletePointSource")]
        public static extern int DeletePointSource(int index);

        /// <summary>
        /// refPoint is an IntPtr so that a null pointer can be passed. names and txfs come back as
        /// raw pointers, which the GetScanWorlds helper turns into managed arrays.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetScanWorlds", CharSet = CharSet.Unicode)]
        public static extern int GetScanWorlds_(IntPtr refPoint, double range, out int nSetup, out IntPtr names, out IntPtr txfs);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CreateDocument")]
        public static extern int CreateDocument(int docID);

        /// <summary>
        /// supportedModelTypes is passed as UTF-16 text, unlike CreateDocument above, which takes
        /// only the integer docID.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CreateDocumentEx", CharSet = CharSet.Unicode)]
        public static extern int CreateDocumentEx(int docID, string supportedModelTypes);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CloseDocument")]
        public static extern int CloseDocument(int docID);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ActivateDocument")]
        public static extern int ActivateDocument(int docID);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDocument")]
        public static extern int GetDocument(int docOrViewID);

        /// <summary>
        /// interactive travels as a 4-byte BOOL. LoadProject below has no such flag and takes only
        /// the file name.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadProjectEx", CharSet = CharSet.Unicode)]
        public static extern int LoadProjectEx(bool interactive, string filename);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadProject", CharSet = CharSet.Unicode)]
        public static extern int LoadProject(string filename);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SaveProject", CharSet = CharSet.Unicode)]
        public static extern int SaveProject(string filename);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CanForceCloseProject")]
        public static extern int CanForceCloseProject();

        /// <summary>
        /// The result is returned as IntPtr so the marshaller does not take ownership of the native
        /// text. FormatConnectionName converts it to a string through CwUtil.IntPtrToString.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FormatConnectionName", CharSet = CharSet.Unicode)]
        public static extern IntPtr FormatConnectionName_(int iType, string connectionName);

        /// <summary>
        /// Both pScale and pTxf are passed by ref, so the native side can read and replace the
        /// caller's scale and transform. The raw variant ImportModelSpaceView_ further down lets
        /// either one be omitted.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView(string connectionName, ref double pScale, ref SCyRgdBdyTxf pTxf);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int AddModelSpaceView(bool interactive, string connectionName, ref double pScale, ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// connectionName is a ref string. It crosses as a pointer to a UTF-16 string pointer; if
        /// the native side stores a new pointer, the marshaller copies that text and frees the
        /// native buffer with CoTaskMemFree.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int SelectModelSpaceView(ref string connectionName, ref double pScale, ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// names is marshaled as an array of UTF-16 string pointers and poses as a contiguous
        /// struct array. nUcs is the only count passed, so both arrays need at least nUcs elements.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView2(int nUcs, int current, string[] names, SCyRgdBdyTxf[] poses, int useMSV, string connectionName, ref double pScale, ref double pDispScale, ref SCyRgdBdyTxf pTxf);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int AddModelSpaceView2(bool interactive, string connectionName, ref double pScale, ref double pDispScale, ref SCyRgdBdyTxf pTxf);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int SelectModelSpaceView2(int nUcs, int current, string[] names, SCyRgdBdyTxf[] poses, ref string connectionName, ref double pScale, ref double pDispScale, ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// This declaration reuses the export of ImportModelSpaceView. Because scale and transform
        /// are raw pointers here, IntPtr.Zero can stand for an omitted value; the nullable helper
        /// of the same name builds those pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView_(string connectionName, IntPtr pScale, IntPtr pTxf);

        /// <summary>
        /// This is the pointer form of AddModelSpaceView. It is wrapped by the nullable-argument
        /// helper of the same name in the helpers region.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int AddModelSpaceView_(bool interactive, string connectionName, IntPtr pScale, IntPtr pTxf);

        /// <summary>
        /// This is the pointer form of ImportModelSpaceView2. Each of the three IntPtr arguments
        /// may be IntPtr.Zero, and the helper ImportModelSpaceView2 fills them from nullable
        /// values.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView2_(int nUcs, int current, string[] names, SCyRgdBdyTxf[] poses, int useMSV, string connectionName, IntPtr pScale, IntPtr pDispScale, IntPtr pTxf);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPasswordForImport", CharSet = CharSet.Unicode)]
        public static extern int SetPasswordForImport(string password);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportDemoFile", CharSet = CharSet.Unicode)]
        public static extern int ImportDemoFile();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContentChanged")]
        public static extern int ContentChanged();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLengthScale")]
        public static extern double GetLengthScale();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDisplayScale")]
        public static extern double GetDisplayScale();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetColorMode", CharSet = CharSet.Unicode)]
        public static extern int SetColorMode(string colorMode);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContainsPointCloudOfType")]
        public static extern int ContainsPointCloudOfType(int pceType);

        /// <summary>
        /// The delegate becomes a native function pointer. The caller must keep cb reachable while
        /// the native side may invoke it. arg is passed through unchanged as an opaque pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDocumentCallback")]
        public static extern int SetDocumentCallback([MarshalAs(UnmanagedType.FunctionPtr)] DocumentCallback cb, IntPtr arg);

        /// <summary>
        /// This overload binds the same export but takes a raw IntPtr. The caller can pass a
        /// function pointer obtained elsewhere, for example from
        /// Marshal.GetFunctionPointerForDelegate, or IntPtr.Zero.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDocumentCallback")]
        public static extern int SetDocumentCallback(IntPtr cb, IntPtr arg);

        /// <summary>
        /// cbData is passed by ref, so the native side receives the address of the caller's
        /// DCB_Data.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PostDocumentCallback")]
        public static extern int PostDocumentCallback(ref DCB_Data cbData);

        /// <summary>
        /// The same lifetime rule as SetDocumentCallback applies: cbNotifier must stay reachable
        /// after the call returns. handle is an opaque pointer, and GetDocumentCallbackEvent below
        /// receives the same kind of handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDocumentCallbackEvent")]
        public static extern int SetDocumentCallbackEvent(IntPtr arg, [MarshalAs(UnmanagedType.FunctionPtr)] DocumentCallback cbNotifier, IntPtr handle);

        /// <summary>
        /// cbData is passed by ref and filled in place, so the caller must supply a DCB_Data
        /// variable.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDocumentCallbackEvent")]
        public static extern int GetDocumentCallbackEvent(IntPtr handle, ref DCB_Data cbData);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_VerifyCloseProject")]
        public static extern int VerifyCloseProject(bool bAllowCancel);

        /// <summary>
        /// outputFilename has no length argument. The SaveProjectAs helper gives it a capacity of
        /// 512, and that capacity is the only bound on the text copied back.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SaveProjectAs", CharSet = CharSet.Unicode)]
        public static extern int SaveProjectAs(string defaultFilename, StringBuilder outputFilename);

        #endregion

        #region View

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetActiveView")]
        public static extern int SetActiveView(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetActiveView")]
        public static extern int GetActiveView();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_BeginViewChange")]
        public static extern int BeginViewChange(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EndViewChange")]
        public static extern int EndViewChange(int view);

        /// <summary>
        /// pView is passed without ref. The IntPtr overload below binds the same export so that
        /// callers can pass IntPtr.Zero in place of a CYUPDATEVIEW.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InvalidateLoad")]
        public static extern int InvalidateLoad(int view, CYUPDATEVIEW pView);

        /// <summary>
        /// This overload shares the InvalidateLoad export. null0 is meant to receive IntPtr.Zero
        /// where no CYUPDATEVIEW is supplied.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InvalidateLoad")]
        public static extern int InvalidateLoad(int view, IntPtr null0);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_RenderOnce")]
        public static extern int RenderOnce(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsDirty")]
        public static extern int ViewIsDirty(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsLoading")]
        public static extern int IsLoading(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsValid")]
        public static extern int ViewIsValid(int view);

        /// <summary>
        /// level is passed by ref, so it must be initialised before the call and is overwritten by
        /// whatever the native side stores.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDensityLevel")]
        public static extern int GetDensityLevel(int view, ref int level);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDensityLevel")]
        public static extern int SetDensityLevel(int view, int level);

        /// <summary>
        /// The three limits come back through separate int pointers. SetLoadMax below takes them in
        /// the same order.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLoadMax")]
        public static extern int GetLoadMax(out int loadMax, out int displayMax, out int dynamicMax);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetLoadMax")]
        public static extern int SetLoadMax(int loadMax, int displayMax, int dynamicMax);

        /// <summary>
        /// Each out bool is a 4-byte BOOL written by the native side. Any nonzero value reads as
        /// true.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPickVisible")]
        public static extern int GetPickVisible(out bool visible, out bool pickable);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PutPickVisible")]
        public static extern int PutPickVisible(bool visible, bool pickable);

        /// <summary>
        /// cmap is written in place through a pointer to the caller's struct. SetColormap below
        /// passes the struct by ref in the other direction.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetColormap")]
        public static extern int GetColormap(out CYCOLORMAP cmap);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetColormap")]
        public static extern int SetColormap(ref CYCOLORMAP cmap);

        /// <summary>
        /// The table is a raw pointer plus a count. The SetColormapLUT helper pins an int array and
        /// supplies both values.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetColormapLUT")]
        public static extern int SetColormapLUT_(int count, IntPtr rgbTable);

        /// <summary>
        /// Both results come back as raw native pointers. Nothing in this class converts or
        /// releases them, so their layout and lifetime are left to the caller.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSetupVisibles")]
        public static extern int GetSetupVisibles(out IntPtr ppSetupNames, out IntPtr ppSetupVisibles);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSetupVisible")]
        public static extern int SetSetupVisible(int setupIdx, bool bVisible);

        /// <summary>
        /// The managed name keeps the CwApi_ prefix of the export, unlike the other imports. Its
        /// bool return is a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSetupLUTVisible")]
        public static extern bool CwApi_GetSetupLUTVisible(int setupIdx);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSetupLUTVisible")]
        public static extern int CwApi_SetSetupLUTVisible(int setupIdx, bool bVisible);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSetupLUTVisibleInRange")]
        public static extern int SetSetupLUTVisibleInRange(int startSetupIdx, int endSetupIdx, bool bVisible);

        /// <summary>
        /// int is a blittable type, so setupIdxRange is pinned and native writes land directly in
        /// the caller's array. The caller chooses its length, because no size is passed.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRunVisible")]
        public static extern int SetRunVisible(int runIdx, bool bVisible, [Out] int[] setupIdxRange);

        /// <summary>
        /// visState is written through an int pointer, and setupIdxRange is filled in place the
        /// same way as in SetRunVisible.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetRunVisible")]
        public static extern int GetRunVisible(int runIdx, out int visState, [Out] int[] setupIdxRange);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetClassModels")]
        public static extern int GetClassModels(out IntPtr ppClassModels);

        /// <summary>
        /// Three raw pointers come back, for class names, visibility flags and colours. No helper
        /// in this class turns them into managed arrays.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetClassVisibles")]
        public static extern int GetClassVisibles(int modelIdx, out IntPtr ppClassNames, out IntPtr ppClassVisibles, out IntPtr ppClassColors);

        /// <summary>
        /// The visibility and colour tables are raw pointers described by count alone. The caller
        /// must keep the memory they point to valid for the duration of the call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetClassVisibles")]
        public static extern int SetClassVisibles(int modelIdx, int count, IntPtr pClassVisibles, IntPtr pClassColors);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetClassVisible")]
        public static extern int SetClassVisible(int modelIdx, int classIdx, bool bVisible, int color);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportSilhouette")]
        public static extern int SupportSilhouette();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportSilhouetteEx")]
        public static extern int SupportSilhouetteEx(bool silent);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSilhouetteMode")]
        public static extern int GetSilhouetteMode();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSilhouetteMode")]
        public static extern int SetSilhouetteMode(int use);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InvalidateView")]
        public static extern int InvalidateView(int view);

        /// <summary>
        /// CYUPDATEVIEW and CYPROJECTION are passed without ref but marked In and Out. The
        /// marshaller copies their fields to the native side and back again after the call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateView")]
        public static extern int UpdateView(int view, [In, Out] CYUPDATEVIEW pView, [In, Out] CYPROJECTION pProjection);

        /// <summary>
        /// This overload shares the UpdateView export and takes IntPtr in place of the CYPROJECTION
        /// argument, so IntPtr.Zero can be passed.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateView")]
        public static extern int UpdateView(int view, [In, Out] CYUPDATEVIEW pView, IntPtr null0);

        /// <summary>
        /// npoint is the only count passed. ptlist must hold at least that many PNT3D entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateViewEx")]
        public static extern int UpdateViewEx(int view, [In, Out] CYUPDATEVIEW pView, [In, Out] CYPROJECTION pProjection, int npoint, PNT3D[] ptlist);

        /// <summary>
        /// The two double arrays are passed as pointers to their first elements, and their lengths
        /// are never sent. The native side takes the number of elements it reads from its own
        /// contract, not from these arrays.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateViewUsingTransforms")]
        public static extern int UpdateViewUsingTransforms(int view, double[] pViewProjection, double[] pModelProjection, int width, int height, int clip, int bkColor, int bmpMode);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateViewUsingTransformsEx")]
        public static extern int UpdateViewUsingTransformsEx(int view, double[] pViewProjection, double[] pModelProjection, int width, int height, int clip, int bkColor, int npoint, int[] ptlist);

        /// <summary>
        /// The @ prefix lets the C# keyword dynamic be used as a parameter name. bmpData and zData
        /// come back as raw pointers that this class never copies or frees.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBitmap")]
        public static extern int GetViewBitmap(int view, uint @dynamic, out int bmpWidth, out int bmpHeight, out IntPtr bmpData, out IntPtr zData);

        /// <summary>
        /// This differs from GetViewBitmap only in the extra numPoint output written through an int
        /// pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBitmapEx")]
        public static extern int GetViewBitmapEx(int view, uint @dynamic, out int bmpWidth, out int bmpHeight, out IntPtr bmpData, out IntPtr zData, out int numPoint);

        /// <summary>
        /// pFilter is an opaque IntPtr, the same kind of value that the Filter imports return.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBitmapWithClippingEx")]
        public static extern int GetViewBitmapWithClippingEx(int view, uint @dynamic, out int bmpWidth, out int bmpHeight, out IntPtr bmpData, out IntPtr zData, out int numPoint, IntPtr pFilter);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBkBitmap")]
        public static extern int GetViewBkBitmap(int view, out int bmpWidth, out int bmpHeight, out IntPtr bmpData);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SaveBitmap", CharSet = CharSet.Unicode)]
        public static extern int SaveBitmap(int view, string filename);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_RenderToCompletion")]
        public static extern int RenderToCompletion(int view, int timeout);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnBeginDraw")]
        public static extern int OnBeginDraw(int view, int cursorMode);

        /// <summary>
        /// planes is passed as a pointer. nPlane is the only size sent, so the array length must
        /// cover as many planes as nPlane states.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnBeginDrawWithClipPlanes")]
        public static extern int OnBeginDrawWithClipPlanes(int view, int cursorMode, int lod, double[] planes, int nPlane);

        /// <summary>
        /// pFilter is passed through as an opaque handle, matching the IntPtr values returned by
        /// the FilterCreate imports.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnBeginDrawWithClipping")]
        public static extern int OnBeginDrawWithClipping(int view, int cursorMode, int lod, IntPtr pFilter);

        /// <summary>
        /// points and colors come back as raw pointers with numPoint as their count. Reading them
        /// requires unsafe code or Marshal copies; nothing here wraps this import.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextBatch")]
        public static extern int MoveNextBatch(int view, out int numPoint, out IntPtr points, out IntPtr colors);

        /// <summary>
        /// This adds two int outputs to MoveNextBatch, both written through pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextBatchLod")]
        public static extern int MoveNextBatchLod(int view, out int numPoint, out IntPtr points, out IntPtr colors, out int lodChangeIndex, out int lodChangeCount);

        /// <summary>
        /// The GetLodCounts helper copies the returned array of lodCount ints into a managed int
        /// array.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLodCounts")]
        public static extern int GetLodCounts_(int view, out int nLod, out IntPtr lods);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnCloseView")]
        public static extern int OnCloseView(int view);

        /// <summary>
        /// The pick origin, the ray and the error value are all written through pointers, so they
        /// are valid only when the returned status reports success.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CreatePickRay")]
        public static extern int CreatePickRay(int view, int px, int py, int aperture, out PNT3D pickorg, out PNT3D pickray, out double error);

        /// <summary>
        /// point3d is passed by ref as input. The pixel coordinates and the 4-byte BOOL pInView
        /// come back through out parameters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ProjectPoint")]
        public static extern int ProjectPoint(int view, ref PNT3D point3d, out int px, out int py, out bool pInView);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UnprojectPoint")]
        public static extern int UnprojectPoint(int view, int px, int py, out PNT3D point3d);

        #endregion

        #region Picking and Selection

        /// <summary>
        /// bAccurate travels as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPrecisePick")]
        public static extern int SetPrecisePick(bool bAccurate);

        /// <summary>
        /// In and Out makes the marshaller copy pickRec into native memory and back after the call,
        /// so the caller sees the fields the native side fills.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPoint")]
        public static extern int PickPoint(int view, int px, int py, int aperture, [In, Out] CYPICKPNT pickRec);

        /// <summary>
        /// The A variants in this class take 3D input such as an explicit origin and ray, seeds or
        /// an eye point in place of a view index and pixel position. Here pickorg and pickray are
        /// passed by ref.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPointA")]
        public static extern int PickPointA(ref PNT3D pickorg, ref PNT3D pickray, double error, int perspective, [In, Out] CYPICKPNT pickRec);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPointNoSmartPick")]
        public static extern int PickPointNoSmartPick(int view, int px, int py, int aperture, [In, Out] CYPICKPNT pickRec);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPointNoSmartPickA")]
        public static extern int PickPointNoSmartPickA(ref PNT3D pickorg, ref PNT3D pickray, double error, int perspective, [In, Out] CYPICKPNT pickRec);

        /// <summary>
        /// atpick is a single 3D point passed by ref, and the result lands in pickRec, which is
        /// copied back after the call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickNearSeed")]
        public static extern int PickNearSeed(ref PNT3D atpick, double error, [In, Out] CYPICKPNT pickRec);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickOnSurface")]
        public static extern int PickOnSurface(int view, int px, int py, int aperture, [In, Out] CYPICKPNT pickRec);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickOnSurfaceA")]
        public static extern int PickOnSurfaceA(ref PNT3D pickorg, ref PNT3D pickray, double error, int perspective, [In, Out] CYPICKPNT pickRec);

        /// <summary>
        /// pts is a raw native pointer with numPt elements. No helper in this class copies or
        /// releases it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectVisible")]
        public static extern int SelectVisible(int cap, out int numPt, out IntPtr pts);

        /// <summary>
        /// This adds minSpacing as a double to the arguments of SelectVisible. The outputs follow
        /// the same count-and-pointer form.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryVisiblePoints")]
        public static extern int QueryVisiblePoints(int cap, double minSpacing, out int numPt, out IntPtr pts);

        /// <summary>
        /// corners is passed as a pointer with no count, so it must hold the number of corners the
        /// native side expects for a box.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByLimitBox")]
        public static extern int SelectByLimitBox(PNT3D[] corners, bool visibleOnly, int cap, out int numPt, out IntPtr pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByPick")]
        public static extern int SelectByPick(int view, int px, int py, int aperture, out int numPt, out IntPtr pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByPickA")]
        public static extern int SelectByPickA(ref PNT3D pickorg, ref PNT3D pickray, double error, int perspective, out int numPt, out IntPtr pts);

        /// <summary>
        /// npoint and ptlist describe a fence through integer coordinates, and numPt and pts return
        /// the selected points as a raw pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByFence")]
        public static extern int SelectByFence(int view, int npoint, int[] ptlist, out int numPt, out IntPtr pts);

        /// <summary>
        /// This variant takes the eye point, the view direction and PNT3D fence vertices in place
        /// of a view index and integer fence coordinates.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByFenceA")]
        public static extern int SelectByFenceA(ref PNT3D eye, ref PNT3D viewDir, int perspective, int npoint, PNT3D[] ptlist, out int numPt, out IntPtr pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryFence")]
        public static extern int QueryFence(int view, int npoint, int[] ptlist, int cap, out int numPt, out IntPtr pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryFenceA")]
        public static extern int QueryFenceA(ref PNT3D eye, ref PNT3D viewDir, int perspective, int npoint, PNT3D[] ptlist, int cap, out int numPt, out IntPtr pts);

        /// <summary>
        /// full travels as a 4-byte BOOL, and the result is a raw int status.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContainsPointsInLimitBox")]
        public static extern int ContainsPointsInLimitBox(PNT3D[] corners, bool full);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContainsPointsInClipping")]
        public static extern int ContainsPointsInClipping(IntPtr filter, bool full);

        #endregion

        #region Geometry

        /// <summary>
        /// The FreeHandle helper wraps this import; it skips IntPtr.Zero and clears the caller's
        /// variable afterwards.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FreeHandle")]
        public static extern void FreeHandle_(IntPtr handle);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointer")]
        public static extern IntPtr GetPointer(IntPtr handle);

        /// <summary>
        /// The geometry constructors return opaque IntPtr values. The class never dereferences them
        /// and only passes them on to calls such as GeomCreateExtrusion, GeomTransformBy and
        /// FilterCreateFromGeometry.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateLine")]
        public static extern IntPtr GeomCreateLine(ref PNT3D start, ref PNT3D end);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateArc3P")]
        public static extern IntPtr GeomCreateArc3P(ref PNT3D p1, ref PNT3D p2, ref PNT3D p3);

        /// <summary>
        /// vertexCount is the only size sent. vertices must contain at least that many PNT3D
        /// entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreatePolyline")]
        public static extern IntPtr GeomCreatePolyline(int vertexCount, PNT3D[] vertices);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreatePatch")]
        public static extern IntPtr GeomCreatePatch(int vertexCount, PNT3D[] vertices);

        /// <summary>
        /// patch is an IntPtr produced by another geometry call, for example GeomCreatePatch, and
        /// is passed back unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateExtrusion")]
        public static extern IntPtr GeomCreateExtrusion(IntPtr patch, double height);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateRectangularBox")]
        public static extern IntPtr GeomCreateRectangularBox(ref SCyRgdBdyTxf pose, ref PNT3D size);

        /// <summary>
        /// This overload has the same managed name as the previous import but binds the Box2 export
        /// and builds the box from a corner array.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateRectangularBox2")]
        public static extern IntPtr GeomCreateRectangularBox(PNT3D[] corners);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateCylinder")]
        public static extern IntPtr GeomCreateCylinder(ref PNT3D bott, ref PNT3D top, double radius);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateCone")]
        public static extern IntPtr GeomCreateCone(ref PNT3D bott, ref PNT3D top, double radius1, double radius2);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateReducer")]
        public static extern IntPtr GeomCreateReducer(ref SCyRgdBdyTxf pose, double radius1, double radius2, ref PNT3D top);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateSphere")]
        public static extern IntPtr GeomCreateSphere(ref PNT3D center, double radius);

        /// <summary>
        /// The managed name omits the Geom prefix of the export. secType is passed as UTF-16 text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateSteel", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateSteel(ref SCyRgdBdyTxf pose, string secType, double height, double depth, double width, double flangeThickness, double webThickness);

        /// <summary>
        /// The result is a new IntPtr, and shape is passed through unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomTransformBy")]
        public static extern IntPtr GeomTransformBy(IntPtr shape, ref SCyRgdBdyTxf txf, double scale);

        #endregion

        #region Filter

        /// <summary>
        /// The filter constructors return IntPtr handles. Imports such as QueryCreate,
        /// ClipUsingFilter, OnBeginDrawWithClipping and DemolishByClipping accept handles of this
        /// kind.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateLimitBox")]
        public static extern IntPtr FilterCreateLimitBox(PNT3D[] corners);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateSection")]
        public static extern IntPtr FilterCreateSection(ref PNT3D center, ref PNT3D normal);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateSlice")]
        public static extern IntPtr FilterCreateSlice(ref PNT3D center, ref PNT3D normal, double thickness);

        /// <summary>
        /// ptlist has no length argument, so npoint fixes how much of it is read.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateFence")]
        public static extern IntPtr FilterCreateFence(int view, int npoint, int[] ptlist);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateFenceA")]
        public static extern IntPtr FilterCreateFenceA(ref PNT3D eye, ref PNT3D viewDir, int perspective, int npoint, PNT3D[] ptlist);

        /// <summary>
        /// abcds is passed as a pointer with only nplane as its size.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreatePlanes")]
        public static extern IntPtr FilterCreatePlanes(int nplane, double[] abcds);

        /// <summary>
        /// isAccurate is written through an int pointer alongside the returned filter handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateFromGeometry")]
        public static extern IntPtr FilterCreateFromGeometry(IntPtr pGeometricObj, out int isAccurate);

        /// <summary>
        /// pFilter and the returned value are both raw handles. name is passed as UTF-16 text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterSetName", CharSet = CharSet.Unicode)]
        public static extern IntPtr FilterSetName(IntPtr pFilter, string name);

        #endregion

        #region Query

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryCreate")]
        public static extern IntPtr QueryCreate(IntPtr pFilter, int desiredTypes, bool visibleOnly, double minSpacing, int cap);

        /// <summary>
        /// pFilter is an array of nFilter handles passed as a pointer to the first element.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryCreateEx")]
        public static extern IntPtr QueryCreateEx(IntPtr[] pFilter, int nFilter, int desiredTypes, bool visibleOnly, double minSpacing, int cap);

        /// <summary>
        /// The four output arrays are written in place. Only chunkSize is passed, so each array
        /// needs room for the chunk. The chunk is sized by the caller.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryMoveNext")]
        public static extern int QueryMoveNext(IntPtr pQuery, int chunkSize, int bmpFormat, [Out] PNT3D[] points, [Out] float[] intens, [Out] byte[] colors, [Out] float[] normals);

        /// <summary>
        /// The QueryMoveNextFields helper pins the caller's arrays and supplies the pointer table
        /// expected here.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryMoveNextFields")]
        public static extern int QueryMoveNextFields_(IntPtr pQuery, int chunkSize, int bmpFormat, [Out] IntPtr[] ppData);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryPropertyTypes")]
        public static extern int QueryPropertyTypes();

        #endregion

        #region Clipping

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClearClipping")]
        public static extern int ClearClipping(int flags);

        /// <summary>
        /// cvChange is written through an int pointer, in addition to the returned status.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClearClippingEx")]
        public static extern int ClearClippingEx(int flags, out int cvChange);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSection")]
        public static extern int ClipSection(ref PNT3D center, ref PNT3D normal);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSlice")]
        public static extern int ClipSlice(ref PNT3D center, ref PNT3D normal, double thickness);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSliceForward")]
        public static extern int ClipSliceForward(int forward);

        /// <summary>
        /// The Ex form adds the same cvChange output that ClearClippingEx uses.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSliceForwardEx")]
        public static extern int ClipSliceForwardEx(int forward, out int cvChange);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipLimitBox")]
        public static extern int ClipLimitBox(PNT3D[] corners);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InflateLimitBox")]
        public static extern int InflateLimitBox(double scale);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipUsingFilter")]
        public static extern int ClipUsingFilter(IntPtr pClipping);

        /// <summary>
        /// inverse travels as a 4-byte BOOL. Otherwise the call matches ClipUsingFilter.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipUsingFilterEx")]
        public static extern int ClipUsingFilterEx(IntPtr pClipping, bool inverse);

        /// <summary>
        /// operation and fenceType are plain ints. npoint fixes how much of ptlist is read.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipFence")]
        public static extern int ClipFence(int view, int operation, int fenceType, int npoint, int[] ptlist);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipFenceA")]
        public static extern int ClipFenceA(ref PNT3D eye, ref PNT3D viewDir, int perspective, int operation, int npoint, PNT3D[] ptlist);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddOrChangeNamedLimitBox", CharSet = CharSet.Unicode)]
        public static extern int AddOrChangeNamedLimitBox(string name, PNT3D[] corners);

        /// <summary>
        /// center and normal are raw pointers so that either may be IntPtr.Zero. The
        /// AddOrChangeNamedSlice helper builds them from nullable PNT3D values.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddOrChangeNamedSlice", CharSet = CharSet.Unicode)]
        public static extern int AddOrChangeNamedSlice(string name, IntPtr center, IntPtr normal, double thickness);

        /// <summary>
        /// Unlike AddOrChangeNamedSlice, center and normal are passed by value here, so this call
        /// has no way to omit them.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddOrChangeNamedSection", CharSet = CharSet.Unicode)]
        public static extern int AddOrChangeNamedSection(string name, PNT3D center, PNT3D normal);

        /// <summary>
        /// cvChange is written through an int pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClearNamedClipping", CharSet = CharSet.Unicode)]
        public static extern int ClearNamedClipping(string name, out int cvChange);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DisableNamedClipping", CharSet = CharSet.Unicode)]
        public static extern int DisableNamedClipping(string name, out int cvChange);

        /// <summary>
        /// corners is copied in and back out. The caller allocates it, because no size is passed.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetNamedLimitBox", CharSet = CharSet.Unicode)]
        public static extern int GetNamedLimitBox(string name, out int enabled, [In, Out] PNT3D[] corners);

        /// <summary>
        /// abcd is filled in place, and enabled and thickness are written through pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetNamedSlice", CharSet = CharSet.Unicode)]
        public static extern int GetNamedSlice(string name, out int enabled, [In, Out] double[] abcd, out double thickness);

        /// <summary>
        /// enabled and inverse come back as ints, not bools, and abcd is filled in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetNamedSection", CharSet = CharSet.Unicode)]
        public static extern int GetNamedSection(string name, out int enabled, out int inverse, [In, Out] double[] abcd);

        #endregion

        #region Fitting

        /// <summary>
        /// The fitted axis end points, radius and deviation are written through pointers. npoint
        /// limits how many entries of ptlist are read.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitCylinder")]
        public static extern int FitCylinder(int npoint, PNT3D[] ptlist, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double deviation);

        /// <summary>
        /// pVertices comes back as a raw pointer with nVertex entries. No helper here copies or
        /// releases it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitPatch")]
        public static extern int FitPatch(int npoint, PNT3D[] ptlist, double rmsError, int resShape, out int nVertex, out IntPtr pVertices, out PNT3D origin, out PNT3D normal, out double deviation);

        /// <summary>
        /// curvePoints and curvePointTypes are copied in and back out, and numPoint is their only
        /// size. bShapeIsFixed travels as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitSection")]
        public static extern int FitSection(ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX, [In, Out] PNT3D[] curvePoints, [In, Out] int[] curvePointTypes, int numPoint, bool bShapeIsFixed, double rmsError, double curveAccuracy, double intersectTol, double perpendTol, double angularGrid, double spatialGrid);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindSectionLine")]
        public static extern int FindSectionLine(ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX, PNT3D[] seeds, int nseed, double rmsError, out PNT3D pStart, out PNT3D pEnd);

        /// <summary>
        /// hintPoints and curvePoints are passed by ref, so the native side receives the address of
        /// a single PNT2D variable for each.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitPolylineCurve2d")]
        public static extern int FitPolylineCurve2d(int nHint, ref PNT2D hintPoints, ref PNT2D curvePoints, [In, Out] int[] curvePointTypes, int numPoint, bool bShapeIsFixed, double rmsError, double curveAccuracy, double intersectTol, double perpendTol, double angularGrid, double spatialGrid);

        /// <summary>
        /// p3s is filled in place and pCenter is written through a pointer. nseed bounds how much
        /// of seeds is read.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindSectionArc")]
        public static extern int FindSectionArc(ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX, PNT3D[] seeds, int nseed, double rmsError, [In, Out] PNT3D[] p3s, out PNT3D pCenter);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitFenceCylinder")]
        public static extern int FitFenceCylinder(int view, int npoint, int[] ptlist, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double deviation);

        /// <summary>
        /// hRadius and hAxis are raw pointers so that either constraint can be omitted with
        /// IntPtr.Zero. FitFenceCylinderConstrained builds them from nullable values.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitFenceCylinderConstrained")]
        public static extern int FitFenceCylinderConstrained_(int view, int npoint, int[] ptlist, double rmsError, IntPtr hRadius, IntPtr hAxis, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double deviation);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitFencePatch")]
        public static extern int FitFencePatch(int view, int npoint, int[] ptlist, double rmsError, int resShape, out int nVertex, out IntPtr pVertices, out PNT3D origin, out PNT3D normal, out double deviation);

        /// <summary>
        /// ptlist and radii are both copied in and back out, so the caller's arrays hold the
        /// adjusted values after the call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ConnectCylinders")]
        public static extern int ConnectCylinders(int nCylinders, [In, Out] PNT3D[] ptlist, [In, Out] double[] radii);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindNextPolylineSeed")]
        public static extern int FindNextPolylineSeed(ref PNT3D ptStart, ref PNT3D ptEnd, ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX, double rmsError, out PNT3D ptSeed);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindPipeElbow")]
        public static extern int FindPipeElbow(ref PNT3D pStart, ref PNT3D pDirection, double rmsError, out PNT3D pCylStart, out PNT3D pCylEnd, out double pCylRadius, out double pElbowRadius, out PNT3D pNewStart, out PNT3D pNewDirection);

        /// <summary>
        /// pVertices is a raw pointer with numPoint entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetHilitPoints")]
        public static extern int GetHilitPoints(out int numPoint, out IntPtr pVertices);

        /// <summary>
        /// points is a flat double array with no length argument. clearOld travels as a 4-byte
        /// BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddHilitPoints")]
        public static extern int AddHilitPoints(bool clearOld, int numPoint, double[] points);

        /// <summary>
        /// cxgfile and enttype are passed as UTF-16 text. pObjectIds is a pointer described only by
        /// objNum.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ProcessClash", CharSet = CharSet.Unicode)]
        public static extern int ProcessClash(string cxgfile, string enttype, int[] pObjectIds, int objNum);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinder")]
        public static extern int GrowCylinder(int view, int px, int py, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderA")]
        public static extern int GrowCylinderA(PNT3D[] seeds, int seed, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderInRange")]
        public static extern int GrowCylinderInRange(int view, int px, int py, double searchRange, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderInRangeA")]
        public static extern int GrowCylinderInRangeA(PNT3D[] seeds, int seed, double searchRange, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        /// <summary>
        /// This is wrapped by GrowCylinderConstrainedA, which turns nullable radius and axis values
        /// into the two pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderConstrainedA")]
        public static extern int GrowCylinderConstrainedA_(PNT3D[] seeds, int seed, double rmsError, IntPtr hRadius, IntPtr hAxis, out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatch")]
        public static extern int GrowPatch(int view, int px, int py, double rmsError, int resShape, out int nVertex, out IntPtr pVertices, out PNT3D origin, out PNT3D normal);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatchA")]
        public static extern int GrowPatchA(PNT3D[] seeds, int nseed, double rmsError, int resShape, out int nVertex, out IntPtr pVertices, out PNT3D origin, out PNT3D normal);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatchInRange")]
        public static extern int GrowPatchInRange(int view, int px, int py, double searchRange, double rmsError, int resShape, out int nVertex, out IntPtr pVertices, out PNT3D origin, out PNT3D normal);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatchInRangeA")]
        public static extern int GrowPatchInRangeA(PNT3D[] seeds, int nseed, double searchRange, double rmsError, int resShape, out int nVertex, out IntPtr pVertices, out PNT3D origin, out PNT3D normal);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlange")]
        public static extern int GrowFlange(int view, int px, int py, ref PNT3D axisEstimate, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double pFlangeRadius, out double pFlangeHeight);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlangeA")]
        public static extern int GrowFlangeA(PNT3D[] seeds, int seed, ref PNT3D axisEstimate, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double pFlangeRadius, out double pFlangeHeight);

        /// <summary>
        /// ponAxis is a raw pointer so that the point on the axis can be omitted. GrowFlangeEx
        /// fills it from a nullable PNT3D.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlangeEx")]
        public static extern int GrowFlangeEx_(int view, int px, int py, ref PNT3D axisEstimate, IntPtr ponAxis, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double pFlangeRadius, out double pFlangeHeight);

        /// <summary>
        /// This is the seed-based form of GrowFlangeEx_, wrapped by GrowFlangeExA.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlangeExA")]
        public static extern int GrowFlangeExA_(PNT3D[] seeds, int seed, ref PNT3D axisEstimate, IntPtr ponAxis, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double pFlangeRadius, out double pFlangeHeight);

        /// <summary>
        /// corners is copied in and back out, so the box the native side computes replaces the
        /// caller's values.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowAlignedBox")]
        public static extern int GrowAlignedBox(PNT3D[] seeds, int nseed, double rmsError, [In, Out] PNT3D[] corners);

        /// <summary>
        /// catalog is passed as UTF-16 text. All the fitted dimensions come back through out
        /// parameters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowSteel", CharSet = CharSet.Unicode)]
        public static extern int GrowSteel(string catalog, PNT3D[] seeds, int nseed, double rmsError, int secType, out PNT3D pStart, out PNT3D pEnd, out PNT3D pRefX, out double width, out double height, out double flangeThickness, out double webThickness);

        #endregion

        #region Catalogs

        /// <summary>
        /// A single maxName value describes both item and standard. The LastCatalogSpec helper
        /// gives both buffers the same capacity, 80.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LastCatalogSpec", CharSet = CharSet.Unicode)]
        public static extern int LastCatalogSpec(double param, StringBuilder item, StringBuilder standard, int maxName);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetCatalogPath", CharSet = CharSet.Unicode)]
        public static extern int GetCatalogPath(StringBuilder path, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSteelCatalogPath", CharSet = CharSet.Unicode)]
        public static extern int GetSteelCatalogPath(int secType, StringBuilder path, int maxlen);

        /// <summary>
        /// catalogs comes back as a raw pointer, which GetSteelCatalogs converts with
        /// CwUtil.IntPtrToStringArray before passing it to CwUtil.FreeMem.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSteelCatalogs", CharSet = CharSet.Unicode)]
        public static extern int GetSteelCatalogs_(int secType, out IntPtr catalogs);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogGetPath", CharSet = CharSet.Unicode)]
        public static extern int CatalogGetPath(int catType, StringBuilder path, int maxlen);

        /// <summary>
        /// This follows the same pattern as GetSteelCatalogs_; CatalogGetStandards does the
        /// conversion.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogGetStandards", CharSet = CharSet.Unicode)]
        public static extern int CatalogGetStandards_(int catType, out IntPtr standards);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogSetStandard", CharSet = CharSet.Unicode)]
        public static extern int CatalogSetStandard(int catType, string standard);

        /// <summary>
        /// prms is copied in and back out, so values the native side adjusts reach the caller.
        /// catalogItem is bounded by maxlen.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogMatchParams", CharSet = CharSet.Unicode)]
        public static extern int CatalogMatchParams([In, Out] double[] prms, int nParam, StringBuilder catalogItem, int maxlen);

        #endregion

        #region Tools

        /// <summary>
        /// fileName is UTF-16 text. silhouette travels as a 4-byte BOOL. ptlist and ucs have no
        /// length arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PublishOthoImage", CharSet = CharSet.Unicode)]
        public static extern int PublishOthoImage(int view, int npoint, int[] ptlist, PNT3D[] ucs, int imageWidth, bool silhouette, int pointSize, int bkColor, string fileName);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchOthoImageDialog")]
        public static extern int LaunchOthoImageDialog(int view, int npoint, int[] ptlist, PNT3D[] ucs);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchFloorFlatnessDialog")]
        public static extern int LaunchFloorFlatnessDialog();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointCloudPreview")]
        public static extern int LaunchPointCloudPreview();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchFloorPlanner")]
        public static extern int LaunchFloorPlanner();

        /// <summary>
        /// The parameterless LaunchPipeModeler helper forwards -1 as view.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPipeModeler")]
        public static extern int LaunchPipeModeler(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchVirtualSurveyor", CharSet = CharSet.Unicode)]
        public static extern int LaunchVirtualSurveyor(int view, string title);

        /// <summary>
        /// pLines is written in place, and nPoint and nStride report how much of it was filled.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ToolGetLineDraw")]
        public static extern int ToolGetLineDraw(int view, int nInput, PNT3D[] pInputPts, [Out] PNT3D[] pLines, out int nPoint, out int nStride);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ToolApply")]
        public static extern int ToolApply(int view);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ToolCancel")]
        public static extern int ToolCancel(int view);

        /// <summary>
        /// Cdecl makes the caller remove the arguments from the stack. ap is a single pointer,
        /// supplied by DefectReportV from a VaList.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DefectReportV", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DefectReport_(string extrainfo, IntPtr ap);

        #endregion

        #region Variables

        /// <summary>
        /// All GetVariable and SetVariable overloads bind one export each with Cdecl, so the caller
        /// cleans the stack. This lets the second argument differ in type from overload to
        /// overload.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, StringBuilder rStr, int length);

        /// <summary>
        /// rRef is passed by ref and filled in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, ref SCyRgdBdyTxf rRef);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, ref CYBBOX rBox);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, ref PNT3D[] rCorners);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, ref int rValue);

        /// <summary>
        /// iRef is a third int argument that only this overload sends. The two-argument ref long
        /// helper passes -1 for it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, ref long rValue, int iRef);

        /// <summary>
        /// rValue is passed by ref and receives a double.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(int vtype, ref double rValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVariable(int vtype, int value);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVariable(int vtype, double value);

        /// <summary>
        /// An object argument is marshaled as a COM VARIANT by default, so arg reaches the native
        /// side in that form rather than as a plain value.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVariable(int vtype, object arg);

        #endregion

        #region Models and Alignment

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchVisualAlignDialog")]
        public static extern int LaunchVisualAlignDialog(int flags);

        /// <summary>
        /// iPointCloud is an extra int argument compared with LaunchVisualAlignDialog.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchVisualAlignDialogEx")]
        public static extern int LaunchVisualAlignDialogEx(int flags, int iPointCloud);

        /// <summary>
        /// All four pointers are passed by ref, so the native side can replace them. GetModelFiles
        /// prepares and reads them.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetModelFiles", CharSet = CharSet.Unicode)]
        public static extern int GetModelFiles_(string supportedTypes, ref IntPtr ppTypes, ref IntPtr ppNames, ref IntPtr ppFilenames, ref IntPtr ppTxfs);

        /// <summary>
        /// numModel and the two by-ref pointers are handled by GetModelVisibles.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetModelVisibles", CharSet = CharSet.Unicode)]
        public static extern int GetModelVisibles_(out int numModel, ref IntPtr ppModelNames, ref IntPtr ppModelVis);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetModelVisible", CharSet = CharSet.Unicode)]
        public static extern int SetModelVisible(string modelName, int visible);

        /// <summary>
        /// layers has a capacity given by maxlen. The GetImageLayerNames helper uses 512.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetImageLayerNames", CharSet = CharSet.Unicode)]
        public static extern int GetImageLayerNames(int swId, StringBuilder layers, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDesiredCubeImageLayer", CharSet = CharSet.Unicode)]
        public static extern int SetDesiredCubeImageLayer(string layer);

        /// <summary>
        /// With [In] on a ref parameter, the marshaller treats origin as input only. trackId and
        /// swIndex are written through pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindScanWorld")]
        public static extern int FindScanWorld([In] ref PNT3D origin, out long trackId, out int swIndex);

        /// <summary>
        /// The bool return is a 4-byte BOOL. trackId is a 64-bit value.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_HasPanoImage")]
        public static extern bool HasPanoImage(long trackId, int swIndex);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPccDialog")]
        public static extern int LaunchPccDialog(int dlgType);

        /// <summary>
        /// bApplyClipping travels as a 4-byte BOOL. The one-argument SetTransformation helper
        /// passes true.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetTransformation")]
        public static extern int SetTransformation(ref SCyRgdBdyTxf pTxf, bool bApplyClipping);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetTransformation")]
        public static extern int GetTransformation(ref SCyRgdBdyTxf rTxf);

        /// <summary>
        /// The For variants add iPointCloud as a leading int argument compared with
        /// SetTransformation and GetTransformation.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetTransformationFor")]
        public static extern int SetTransformationFor(int iPointCloud, ref SCyRgdBdyTxf pTxf, bool bApplyClipping);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetTransformationFor")]
        public static extern int GetTransformationFor(int iPointCloud, ref SCyRgdBdyTxf rTxf);

        #endregion

        #region TruSpace and KeyPlan

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceOpenAtPick")]
        public static extern int TruSpaceOpenAtPick(int view, int sx, int sy);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceOpen")]
        public static extern int TruSpaceOpen(ref PNT3D point);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceClose")]
        public static extern int TruSpaceClose();

        /// <summary>
        /// Both values are passed by ref, so they must be initialised before the call and are
        /// overwritten by the native side.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceGetVisible")]
        public static extern int TruSpaceGetVisible(ref int isOpen, ref int isVisible);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceSetVisible")]
        public static extern int TruSpaceSetVisible(int visible);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceSetSyncState")]
        public static extern int TruSpaceSetSyncState(int syncWhat, int state, double param);

        /// <summary>
        /// state and param are passed by ref and receive the current values.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceGetSyncState")]
        public static extern int TruSpaceGetSyncState(int syncWhat, ref int state, ref double param);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_KeyPlanOpen")]
        public static extern int KeyPlanOpen();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_KeyPlanClose")]
        public static extern int KeyPlanClose();

        #endregion

        #region Smart Pick

        /// <summary>
        /// mode is converted to ANSI. maxPoint is the only size sent, and oPoints and oErrors are
        /// written in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartPickPoints", CharSet = CharSet.Ansi)]
        public static extern int SmartPickPoints(ref PNT3D seed, ref PNT3D pickDir, string mode, double radius, int maxPoint, [Out] PNT3D[] oPoints, [Out] double[] oErrors);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartPickPoint")]
        public static extern int SmartPickPoint(ref PNT3D seed, out PNT3D pick);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchSmartView")]
        public static extern int LaunchSmartView();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchSmartConfigure")]
        public static extern int LaunchSmartConfigure();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartViewNext")]
        public static extern int SmartViewNext();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartViewPrev")]
        public static extern int SmartViewPrev();

        /// <summary>
        /// mode is converted to ANSI. smartDir is passed by ref.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSmartPickParams", CharSet = CharSet.Ansi)]
        public static extern int SetSmartPickParams(string mode, double radius, ref PNT3D smartDir);

        /// <summary>
        /// An out string is received as a native ANSI pointer. The marshaller copies the text and
        /// frees the native buffer with CoTaskMemFree, so the export must allocate it with the
        /// matching COM allocator.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSmartPickParams", CharSet = CharSet.Ansi)]
        public static extern int GetSmartPickParams(out string mode, out double pRadius, out PNT3D pSmartDir);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsSmartViewActive")]
        public static extern int IsSmartViewActive();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointsOnGridTool")]
        public static extern int LaunchPointsOnGridTool();

        /// <summary>
        /// wpTxf is passed by value. pogs comes back as a raw pointer with nPog entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ComputePointsOnGrid", CharSet = CharSet.Ansi)]
        public static extern int ComputePointsOnGrid(int nFence, PNT3D[] fencePts, string mode, double smartRadius, SCyRgdBdyTxf wpTxf, double gridSize, bool interact, out int nPog, out IntPtr pogs);

        #endregion

        #region Profile

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRegistryKey", CharSet = CharSet.Unicode)]
        public static extern int SetRegistryKey(string location);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetApplicationDir", CharSet = CharSet.Unicode)]
        public static extern int SetApplicationDir(string appDir);

        /// <summary>
        /// defValue is passed by ref and keyValue by out. section and key are passed as UTF-16
        /// text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProfileInt", CharSet = CharSet.Unicode)]
        public static extern int GetProfileInt(int level, string section, string key, out int keyValue, ref int defValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetProfileInt", CharSet = CharSet.Unicode)]
        public static extern int SetProfileInt(int level, string section, string key, int keyValue);

        /// <summary>
        /// keyValue has a capacity of maxlen. defValue is passed as a separate input string.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProfileString", CharSet = CharSet.Unicode)]
        public static extern int GetProfileString(int level, string section, string key, StringBuilder keyValue, int maxlen, string defValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetProfileString", CharSet = CharSet.Unicode)]
        public static extern int SetProfileString(int level, string section, string key, string keyValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProfileDouble", CharSet = CharSet.Unicode)]
        public static extern int GetProfileDouble(int level, string section, string key, out double keyValue, ref double defValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetProfileDouble", CharSet = CharSet.Unicode)]
        public static extern int SetProfileDouble(int level, string section, string key, double keyValue);

        #endregion

        #region Servers

        /// <summary>
        /// The false flag keeps this a warning. GetServerAndPort adds an iType argument and a
        /// version output.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetJetServerAndPort", CharSet = CharSet.Unicode)]
        [Obsolete("Obsolete please call CwApi.GetServerAndPort.", false)]
        public static extern int GetJetServerAndPort(StringBuilder server, int maxlen, out int port);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetJetServerVersion")]
        [Obsolete("Obsolete please call CwApi.GetServerAndPort.", false)]
        public static extern int GetJetServerVersion();

        /// <summary>
        /// ConnectServer below adds an iType argument in front of the same parameters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ConnectJetServer", CharSet = CharSet.Unicode)]
        [Obsolete("Obsolete please call CwApi.ConnectServer.", false)]
        public static extern int ConnectJetServer(string pServerName, int portNum, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DisconnectJetServer", CharSet = CharSet.Unicode)]
        [Obsolete("Obsolete please call CwApi.DisconnectServer", false)]
        public static extern int DisconnectJetServer(StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_VerifyJetProjectName", CharSet = CharSet.Unicode)]
        [Obsolete("Obsolete please call CwApi.VerifProjectName", false)]
        public static extern int VerifyJetProjectName(string pServerName, int portNum, string projectName, StringBuilder errorMsg);

        /// <summary>
        /// port and version are written through pointers. The GetServerAndPort helper supplies a
        /// 128-character server buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetServerAndPort", CharSet = CharSet.Unicode)]
        public static extern int GetServerAndPort(int iType, StringBuilder server, int maxlen, out int port, out int version);

        /// <summary>
        /// errorMsg has no length argument. The ConnectServer helper allocates 512 characters, and
        /// that capacity is the only bound.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ConnectServer", CharSet = CharSet.Unicode)]
        public static extern int ConnectServer(int iType, string pServerName, int portNum, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DisconnectServer", CharSet = CharSet.Unicode)]
        public static extern int DisconnectServer(int iType, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoginServer", CharSet = CharSet.Unicode)]
        public static extern int LoginServer(int iType, string pServerName, int portNum, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LogoutServer", CharSet = CharSet.Unicode)]
        public static extern int LogoutServer(int iType, StringBuilder errorMsg);

        /// <summary>
        /// token, refreshToken and errorMsg are three output buffers with no length arguments. The
        /// SessionLogin helper gives them 128, 128 and 512 characters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionLogin", CharSet = CharSet.Unicode)]
        public static extern int SessionLogin(int iType, string pServerName, int portNum, string appName, string userName, string password, StringBuilder token, StringBuilder refreshToken, StringBuilder errorMsg);

        /// <summary>
        /// newRefreshToken and errorMsg have no length arguments. The SessionRenew helper sizes
        /// them at 128 and 512.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionRenew", CharSet = CharSet.Unicode)]
        public static extern int SessionRenew(int iType, string pServerName, int portNum, string appName, string secret, string token, string refreshToken, StringBuilder newRefreshToken, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionLogout", CharSet = CharSet.Unicode)]
        public static extern int SessionLogout(int iType, string pServerName, int portNum, string token, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionConnect", CharSet = CharSet.Unicode)]
        public static extern int SessionConnect(int iType, string pServerName, int portNum, string token, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionDisconnect", CharSet = CharSet.Unicode)]
        public static extern int SessionDisconnect(int iType, string pServerName, int portNum, StringBuilder errorMsg);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_VerifyProjectName", CharSet = CharSet.Unicode)]
        public static extern int VerifyProjectName(int iType, string pServerName, int portNum, string projectName, StringBuilder errorMsg);

        #endregion

        #region JetStream Writer

        /// <summary>
        /// The two JsWriterCreate overloads bind different exports, JsWriterCreate and
        /// JsWriterCreate2, and are told apart by their parameter count. error is passed by ref.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreate")]
        public static extern IntPtr JsWriterCreate(double scale, ref int error);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreate2")]
        public static extern IntPtr JsWriterCreate(double scale, int iType, ref int error);

        /// <summary>
        /// ppLocations comes back as a raw pointer to pNumLocation strings. JsWriterVerifyServer
        /// converts it and passes it to CwUtil.FreeMem.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterVerifyServer", CharSet = CharSet.Unicode)]
        public static extern int JsWriterVerifyServer_(IntPtr writer, string pServerName, int portNum, out int pNumLocation, out IntPtr ppLocations);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterVerifyProjectName", CharSet = CharSet.Unicode)]
        public static extern int JsWriterVerifyProjectName(IntPtr writer, string serverName, int portNum, string projectName, string projectId);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetTempPath", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetTempPath(IntPtr writer, string tempPath);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetPassword", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetPassword(IntPtr writer, string password);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetProjectInfo", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetProjectInfo(IntPtr writer, IntPtr pMetadata, IntPtr pImage);

        /// <summary>
        /// The writer has several Begin and End pairs: Project, Properties, Run, Setups and Setup.
        /// Each is a separate import, and nothing in this class enforces their pairing or order.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginProject", CharSet = CharSet.Unicode)]
        public static extern int JsWriterBeginProject(IntPtr writer, string serverName, int portNum, string storage, string projectName, string projectId);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginLgsProject", CharSet = CharSet.Unicode)]
        public static extern int JsWriterBeginLgsProject(IntPtr writer, string fileName, string projectName, string projectId);

        /// <summary>
        /// bCommit travels as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndProject")]
        public static extern int JsWriterEndProject(IntPtr writer, bool bCommit);

        /// <summary>
        /// bbox is passed by ref. pointCount is a 64-bit value, and pMetadata is an opaque pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginProperties")]
        public static extern int JsWriterBeginProperties(IntPtr writer, int propertyMask, double voxel, ref CYBBOX bbox, long pointCount, IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetBuiltInPropertyType")]
        public static extern int JsWriterSetBuiltInPropertyType(IntPtr writer, int typeMask, int nBytes);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetExtendedPropertyType", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetExtendedPropertyType(IntPtr writer, string name, int userTypeMask, int nBytes);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndProperties")]
        public static extern int JsWriterEndProperties(IntPtr writer);

        /// <summary>
        /// The four data arrays are passed as pointers, and nPoint is the only count sent. Each
        /// array needs at least nPoint entries of its own layout.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPropertyData")]
        public static extern int JsWriterAddPropertyData(IntPtr writer, int nPoint, PNT3D[] pts, float[] intensities, int[] colors, float[] normals, byte[] extData);

        /// <summary>
        /// This variant uses flat double coordinates, ushort intensities and byte colours. It has
        /// the same single-count rule.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPropertyData2")]
        public static extern int JsWriterAddPropertyData2(IntPtr writer, int nPoint, double[] pts, ushort[] intensities, byte[] colors, float[] normals, byte[] extData);

        /// <summary>
        /// This is wrapped by JsWriterAddPropertyFields, which pins up to 16 managed arrays and
        /// builds this pointer table.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPropertyFields")]
        public static extern int JsWriterAddPropertyFields_(IntPtr writer, int nPoint, [In] IntPtr[] ppData);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutSetupLUT")]
        public static extern int JsWriterPutSetupLUT(IntPtr writer, int count, int[] pSetupVisibles);

        /// <summary>
        /// ppNames is an array of raw string pointers, and count describes both it and ranges.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutClassModels")]
        public static extern int JsWriterPutClassModels(IntPtr writer, int count, IntPtr[] ppNames, int[] ranges);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutClassNames")]
        public static extern int JsWriterPutClassNames(IntPtr writer, int modelIdx, int count, IntPtr[] ppNames);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutClassVisibles")]
        public static extern int JsWriterPutClassVisibles(IntPtr writer, int modelIdx, int count, int[] visibles, int[] colors);

        /// <summary>
        /// info is passed by ref and the new trajectory id comes back through out. nVertex tells
        /// how many entries of path are read.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginRun")]
        public static extern int JsWriterBeginRun(IntPtr writer, ref CYTRAJECTORYINFO info, out long trajectoryId, int nVertex, CYTRAJECTORYVERTEX[] path, IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddLUTImage", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddLUTImage(IntPtr writer, string typeName, int nBytes, IntPtr lut);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndRun")]
        public static extern int JsWriterEndRun(IntPtr writer);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginSetups")]
        public static extern int JsWriterBeginSetups(IntPtr writer);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndSetups")]
        public static extern int JsWriterEndSetups(IntPtr writer);

        /// <summary>
        /// info is passed by ref, and setupID receives the 64-bit identifier of the new setup.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginSetup")]
        public static extern int JsWriterBeginSetup(IntPtr writer, ref CYSETUPINFO info, IntPtr pMetadata, out long setupID);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndSetup")]
        public static extern int JsWriterEndSetup(IntPtr writer);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddTarget")]
        public static extern int JsWriterAddTarget(IntPtr writer, ref CYTARGETINFO target, IntPtr pMetadata, out long targetID);

        /// <summary>
        /// blob and thumbnail are raw pointers whose sizes are given by nBytes and nThumbnailBytes.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddSetupCamera", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddSetupCamera(IntPtr writer, ref CYSETUPCAMERAINFO setupCamera, string typeName, int nBytes, IntPtr blob, int nThumbnailBytes, IntPtr thumbnail, IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddGeotag")]
        public static extern int JsWriterAddGeotag(IntPtr writer, ref CYGEOTAG geotag, long assetId, IntPtr pMetadata, out long geotagID);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddAsset")]
        public static extern int JsWriterAddAsset(IntPtr writer, IntPtr pAsset);

        /// <summary>
        /// The two JsWriterCreateImage overloads share one export. pixels is either a managed byte
        /// array or a raw pointer, and ImagePixelType crosses as its underlying integer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreateImage")]
        public static extern IntPtr JsWriterCreateImage(IntPtr writer, int width, int height, int widthInBytes, ImagePixelType pixType, byte[] pixels);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreateImage")]
        public static extern IntPtr JsWriterCreateImage(IntPtr writer, int width, int height, int widthInBytes, ImagePixelType pixType, IntPtr pixels);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddAsset", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddAsset(IntPtr writer, string name, string fileName, string pType, IntPtr thumbnail, IntPtr pMetadata, out long assetId);

        /// <summary>
        /// refFiles is a raw pointer with numRef entries. rModelId receives the new 64-bit
        /// identifier.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddModel", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddModel(IntPtr writer, out long rModelId, string name, ref SCyRgdBdyTxf txf, double scale, string modelFile, string sceneFile, int numRef, IntPtr refFiles);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddModelNode", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddModelNode(IntPtr writer, out long rNodeId, long modelId, string name, ref SCyRgdBdyTxf txf);

        /// <summary>
        /// panoImage as a managed byte array is passed as a pointer to its first element. The
        /// overload below takes a raw pointer for the same export.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPanoImage")]
        public static extern int JsWriterAddPanoImage(IntPtr writer, int width, int height, int widthInBytes, ImagePixelType pixType, byte[] panoImage);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPanoImage")]
        public static extern int JsWriterAddPanoImage(IntPtr writer, int width, int height, int widthInBytes, ImagePixelType pixType, IntPtr panoImage);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddCubeImage", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddCubeImage(IntPtr writer, string layer, ref SCyRgdBdyTxf txfFromSetup, int width, int widthInBytes, ImagePixelType pixType, byte[][] faces);

        /// <summary>
        /// faces is passed as an array of raw pointers, one per face buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddCubeImage", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddCubeImage(IntPtr writer, string layer, ref SCyRgdBdyTxf txfFromSetup, int width, int widthInBytes, ImagePixelType pixType, IntPtr[] faces);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddColorMapping")]
        public static extern int JsWriterAddColorMapping(IntPtr writer, ref CYCOLORMAP over);

        /// <summary>
        /// isActive travels as a 4-byte BOOL. name and wkt are passed as UTF-16 text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddCoordSystem", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddCoordSystem(IntPtr writer, bool isActive, string name, string wkt, ref SCyRgdBdyTxf txf);

        /// <summary>
        /// clips, pEnable and pInverse are parallel arrays whose length is given only by nClip.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddClipStack", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddClipStack(IntPtr writer, string name, int nClip, IntPtr[] clips, bool bActive, int[] pEnable, int[] pInverse);

        /// <summary>
        /// The two sitemap overloads share one export. bmpData is either a raw pointer or a managed
        /// int array, and world2screen is passed as a pointer with no length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddSitemap")]
        public static extern int JsWriterAddSitemap(IntPtr writer, IntPtr bmpData, int bmpWidth, int bmpHeight, double[] world2screen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddSitemap")]
        public static extern int JsWriterAddSitemap(IntPtr writer, int[] bmpData, int bmpWidth, int bmpHeight, double[] world2screen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddDefaultSitemap")]
        public static extern int JsWriterAddDefaultSitemap(IntPtr writer);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterChooseStorage")]
        public static extern int JsWriterChooseStorage(IntPtr writer);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetProjectDescription", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetProjectDescription(IntPtr writer, string projectDescription);

        /// <summary>
        /// pError has a capacity of maxlen. JsWriterGetLastError uses 512.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterGetLastError", CharSet = CharSet.Unicode)]
        public static extern int JsWriterGetLastError(IntPtr writer, StringBuilder pError, int maxlen);

        #endregion

        #region JetStream Reader

        /// <summary>
        /// error is passed by ref. The returned IntPtr is the reader handle that the other JsReader
        /// imports take as their first argument.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderCreate")]
        public static extern IntPtr JsReaderCreate(ref int error);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderOpenActive")]
        public static extern int JsReaderOpenActive(IntPtr reader);

        /// <summary>
        /// projectName and password are passed as UTF-16 text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderOpen", CharSet = CharSet.Unicode)]
        public static extern int JsReaderOpen(IntPtr reader, string projectName, string password, double scanUnitPerMeter);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderQueryPropertyTypes")]
        public static extern int JsReaderQueryPropertyTypes(IntPtr reader);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderClose")]
        public static extern int JsReaderClose(IntPtr reader);

        /// <summary>
        /// numRun is written through a pointer. JsReaderEndRuns closes the run enumeration, but
        /// nothing here enforces that pairing.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumRuns")]
        public static extern int JsReaderEnumRuns(IntPtr reader, out int numRun);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEndRuns")]
        public static extern int JsReaderEndRuns(IntPtr reader);

        /// <summary>
        /// This is wrapped by JsReaderMoveNextRun, which copies the returned vertex path into a
        /// managed array.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextRun")]
        public static extern int JsReaderMoveNextRun_(IntPtr reader, out long trajectoryId, out CYTRAJECTORYINFO info, out int nVertex, out IntPtr ppPath, out IntPtr pMetadata);

        /// <summary>
        /// pLocation is a raw pointer so it can be IntPtr.Zero. JsReaderEnumSetups builds it from a
        /// nullable PNT3D.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSetups")]
        public static extern int JsReaderEnumSetups_(IntPtr reader, IntPtr pLocation, double range, out int pNumSetup);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEndSetups")]
        public static extern int JsReaderEndSetups(IntPtr reader);

        /// <summary>
        /// pMetadata comes back through out as a raw pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSetup")]
        public static extern int JsReaderMoveNextSetup(IntPtr reader, out long setupId, ref CYSETUPINFO pSetup, out IntPtr pMetadata);

        /// <summary>
        /// This overload binds the same export but passes pMetadata in by value, so the caller
        /// supplies the pointer rather than receiving one.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSetup")]
        public static extern int JsReaderMoveNextSetup2(IntPtr reader, out long setupId, ref CYSETUPINFO pSetup, IntPtr pMetadata);

        /// <summary>
        /// typeName has no length argument. The helper of the same name gives it 128 characters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetLUTImage", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetLUTImage(IntPtr reader, StringBuilder typeName, out int nBytes, out IntPtr lut);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetLUTImageOfSetup", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetLUTImageOfSetup(IntPtr reader, long setupId, StringBuilder typeName, out int nBytes, out IntPtr lut);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumTarget")]
        public static extern int JsReaderEnumTarget(IntPtr reader, out int pNumTarget);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumTargetOfSetup")]
        public static extern int JsReaderEnumTargetOfSetup(IntPtr reader, long setupId, out int pNumTarget);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextTarget")]
        public static extern int JsReaderMoveNextTarget(IntPtr reader, out long targetId, ref CYTARGETINFO pTarget, out IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSetupCamera")]
        public static extern int JsReaderEnumSetupCamera(IntPtr reader, out int pNumSetupCamera);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSetupCameraOfSetup")]
        public static extern int JsReaderEnumSetupCameraOfSetup(IntPtr reader, long setupId, out int pNumSetupCamera);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSetupCamera")]
        public static extern int JsReaderMoveNextSetupCamera(IntPtr reader, out long pSetupCameraId, ref CYSETUPCAMERAINFO pSetupCamera, out IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetSetupCameraImage", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetSetupCameraImage(IntPtr reader, StringBuilder typeName, out int lengthInBytes, out IntPtr pImage, out int lengthThumb, out IntPtr pThumbImage);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumGeotags")]
        public static extern int JsReaderEnumGeotags(IntPtr reader, out int pNumGeotag);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumGeotagsOfSetup")]
        public static extern int JsReaderEnumGeotagsOfSetup(IntPtr reader, long setupId, out int pNumGeotag);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextGeotag")]
        public static extern int JsReaderMoveNextGeotag(IntPtr reader, out long geotagId, ref CYGEOTAG pGeotag, out IntPtr pMetadata);

        /// <summary>
        /// Both output arrays are written in place, and no size is passed for either.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetSetupLUT")]
        public static extern int JsReaderGetSetupLUT(IntPtr reader, [Out] int[] pSetupRevIndexs, [Out] int[] pSetupLUTVis);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSitemaps")]
        public static extern int JsReaderEnumSitemaps(IntPtr reader, out int pNumSitemap);

        /// <summary>
        /// pRgbData is a raw pointer. world2screen is filled in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSitemapImage")]
        public static extern int JsReaderMoveNextSitemapImage(IntPtr reader, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, out IntPtr pRgbData, [Out] double[] world2screen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumAssets")]
        public static extern int JsReaderEnumAssets(IntPtr reader, out int pNumAsset);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumAssetsEx")]
        public static extern int JsReaderEnumAssetsEx(IntPtr reader, out int pNumAsset, bool bGetAll);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextAsset")]
        public static extern int JsReaderMoveNextAsset(IntPtr reader, out long assetId);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetAsset")]
        public static extern int JsReaderGetAsset(IntPtr reader, long assetId, ref CYASSET pAsset, out IntPtr pMetadata);

        /// <summary>
        /// path is marked In and Out, so its existing text is sent and the final text is copied
        /// back, bounded by maxLenPath.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderExportAsset", CharSet = CharSet.Unicode)]
        public static extern int JsReaderExportAsset(IntPtr reader, long assetId, [In, Out] StringBuilder path, int maxLenPath);

        /// <summary>
        /// pName is bounded by maxLenName. The image itself comes back as a raw pointer together
        /// with its dimensions.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsGetAssetAsImage", CharSet = CharSet.Unicode)]
        public static extern int JsGetAssetAsImage(IntPtr reader, long assetId, StringBuilder pName, int maxLenName, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, out IntPtr pImage);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsGetAssetThumbImage")]
        public static extern int JsGetAssetThumbImage(IntPtr reader, long assetId, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, out IntPtr pImage);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderShowAsset")]
        public static extern int JsReaderShowAsset(IntPtr pReader, long assetId);

        /// <summary>
        /// ppModelNodeIds is a raw pointer with pNumModelNode entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetModelNodes")]
        public static extern int JsReaderGetModelNodes(IntPtr reader, out int pNumModelNode, out IntPtr ppModelNodeIds);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetModelNodeInfo")]
        public static extern int JsReaderGetModelNodeInfo(IntPtr reader, long nodeId, ref CYMODELNODEINFO pNodeInfo, out IntPtr pMetadata, out IntPtr ppChildIds);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetModelInfo")]
        public static extern int JsReaderGetModelInfo(IntPtr reader, long modelId, ref CYMODELINFO pModelInfo, out IntPtr ppRefAssetIds);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetPanoImage")]
        public static extern int JsReaderGetPanoImage(IntPtr reader, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, out IntPtr panoImage);

        /// <summary>
        /// IntPtr is blittable, so the cubeImages array is pinned and passed as-is. Slots the
        /// native side fills are visible after the call even without [Out].
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetCubeImage", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetCubeImage(IntPtr reader, string pLayer, out SCyRgdBdyTxf txfFromSetup, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, IntPtr[] cubeImages);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetColorMapping")]
        public static extern int JsReaderGetColorMapping(IntPtr reader, ref CYCOLORMAP over);

        /// <summary>
        /// name is sent as UTF-16 text, and nBytes is written through a pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetPropertyTypeInfo", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetPropertyTypeInfo(IntPtr reader, int typeMask, string name, out int nBytes);

        /// <summary>
        /// visible travels as a 4-byte BOOL, and subSample is a plain int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumPoints")]
        public static extern int JsReaderEnumPoints(IntPtr reader, int desiredTypes, int subSample, bool visible);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextPoints")]
        public static extern int JsReaderMoveNextPoints(IntPtr reader, int chunkSize, int bmpFormat, [Out] PNT3D[] points, [Out] float[] intens, [Out] byte[] colors, [Out] float[] normals);

        /// <summary>
        /// This is wrapped by JsReaderMoveNextFields, which pins the caller's arrays and builds
        /// this table.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextFields")]
        public static extern int JsReaderMoveNextFields_(IntPtr reader, int chunkSize, int bmpFormat, [Out] IntPtr[] ppData);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumCoordSystems")]
        public static extern int JsReaderEnumCoordSystems(IntPtr reader, out int pNumCs);

        /// <summary>
        /// pActive is a 4-byte BOOL. The name and WKT buffers each have their own length argument.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextCoordSystems", CharSet = CharSet.Unicode)]
        public static extern int JsReaderMoveNextCoordSystems(IntPtr reader, out bool pActive, StringBuilder pName, int maxName, StringBuilder pWkt, int maxWkt, out SCyRgdBdyTxf pTxf);

        /// <summary>
        /// pBbox is passed by ref and filled in place. pPointCount is a 64-bit value.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetMetadata")]
        public static extern int JsReaderGetMetadata(IntPtr reader, out long pPointCount, ref CYBBOX pBbox, out IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetLastError", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetLastError(IntPtr reader, StringBuilder pError, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetProjectInfo", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetProjectInfo(IntPtr reader, out IntPtr pMetadata, out int width, out int height, out int widthInBytes, out ImagePixelType pixType, out IntPtr panoImage);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetProjectDescription", CharSet = CharSet.Unicode)]
        public static extern int JsReaderGetProjectDescription(IntPtr reader, StringBuilder pDesc, int maxlen);

        #endregion

        #region Metadata

        /// <summary>
        /// The Meta imports use CharSet.Ansi, so each name string is converted to the ANSI code
        /// page. The returned IntPtr is the metadata handle the other Meta calls take.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaCreateInstance")]
        public static extern IntPtr MetaCreateInstance();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaClone")]
        public static extern IntPtr MetaClone(IntPtr pMetadata);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaRemove", CharSet = CharSet.Ansi)]
        public static extern int MetaRemove(IntPtr pMetadata, string pName);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaHas", CharSet = CharSet.Ansi)]
        public static extern int MetaHas(IntPtr pMetadata, string pName);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaReset")]
        public static extern int MetaReset(IntPtr pMetadata);

        /// <summary>
        /// name has no length argument. MetaMoveNext gives it 128 characters, which are marshaled
        /// as narrow ANSI text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaMoveNext", CharSet = CharSet.Ansi)]
        public static extern int MetaMoveNext(IntPtr pMetadata, StringBuilder name, out int pType);

        /// <summary>
        /// pValue is a 4-byte BOOL written by the native side.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetBool", CharSet = CharSet.Ansi)]
        public static extern int MetaGetBool(IntPtr pMetadata, string name, out bool pValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetInt", CharSet = CharSet.Ansi)]
        public static extern int MetaGetInt(IntPtr pMetadata, string name, out int pValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetInt64", CharSet = CharSet.Ansi)]
        public static extern int MetaGetInt64(IntPtr pMetadata, string name, out long pValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetDouble", CharSet = CharSet.Ansi)]
        public static extern int MetaGetDouble(IntPtr pMetadata, string name, out double pValue);

        /// <summary>
        /// pValue is passed by ref and filled in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetDouble3", CharSet = CharSet.Ansi)]
        public static extern int MetaGetDouble3(IntPtr pMetadata, string name, ref PNT3D pValue);

        /// <summary>
        /// The value buffer is a ushort array, so CharSet does not affect it and the text is read
        /// as raw 16-bit units. MetaGetString builds and decodes it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetString", CharSet = CharSet.Ansi)]
        public static extern int MetaGetString_(IntPtr pMetadata, string name, ushort[] pValue, int maxLength);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetDouble4", CharSet = CharSet.Ansi)]
        public static extern int MetaGetDouble4(IntPtr pMetadata, string name, ref QUA4D pValue);

        /// <summary>
        /// pMetadataOut is a raw handle of the same kind as the one the call receives.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetMetadata", CharSet = CharSet.Ansi)]
        public static extern int MetaGetMetadata(IntPtr pMetadata, string name, out IntPtr pMetadataOut);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddBool", CharSet = CharSet.Ansi)]
        public static extern int MetaAddBool(IntPtr pMetadata, string name, bool value);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddInt", CharSet = CharSet.Ansi)]
        public static extern int MetaAddInt(IntPtr pMetadata, string name, int value);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddInt64", CharSet = CharSet.Ansi)]
        public static extern int MetaAddInt64(IntPtr pMetadata, string name, long value);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddDouble", CharSet = CharSet.Ansi)]
        public static extern int MetaAddDouble(IntPtr pMetadata, string name, double value);

        /// <summary>
        /// The value is passed as raw 16-bit units. MetaAddString produces that array from a
        /// string.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddString", CharSet = CharSet.Ansi)]
        public static extern int MetaAddString_(IntPtr pMetadata, string name, ushort[] pValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddDouble3", CharSet = CharSet.Ansi)]
        public static extern int MetaAddDouble3(IntPtr pMetadata, string name, ref PNT3D pValue);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddDouble4", CharSet = CharSet.Ansi)]
        public static extern int MetaAddDouble4(IntPtr pMetadata, string name, ref QUA4D pValue);

        /// <summary>
        /// pMetadataIn is another metadata handle nested under name.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddMetadata", CharSet = CharSet.Ansi)]
        public static extern int MetaAddMetadata(IntPtr pMetadata, string name, IntPtr pMetadataIn);

        #endregion

        #region Database Enumeration

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnumCycloneDBs")]
        public static extern IntPtr EnumCycloneDBs();

        /// <summary>
        /// pDbInfo is passed by ref and filled for each step. The returned int is the only signal
        /// of progress.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextDb")]
        public static extern int MoveNextDb(IntPtr pEnum, ref CYDBINFOREF pDbInfo);

        /// <summary>
        /// This is wrapped by EnumModelSpaceViews, which passes an optional CYDBINFOREF through a
        /// temporary block.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnumModelSpaceViews")]
        public static extern IntPtr EnumModelSpaceViews_(IntPtr dbInfoPtr, bool isRegistration, bool shortcutOnly);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextModelSpaceView")]
        public static extern int MoveNextModelSpaceView(IntPtr pEnum, ref CYMSVIEWREF pMsView);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnumJetProjects", CharSet = CharSet.Unicode)]
        public static extern IntPtr EnumJetProjects(string connectStr);

        /// <summary>
        /// pProject is bounded by maxlen, and flags is written through a pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextJetProject", CharSet = CharSet.Unicode)]
        public static extern int MoveNextJetProject(IntPtr pEnum, StringBuilder pProject, int maxlen, out int flags);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetThumbImage", CharSet = CharSet.Unicode)]
        public static extern int GetThumbImage(string connectionStr, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, out IntPtr pImage);

        /// <summary>
        /// names and txfs are raw pointers with numUcs entries. GetUcsList copies them into managed
        /// arrays.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetUcsList", CharSet = CharSet.Unicode)]
        public static extern int GetUcsList_(string connectionStr, out int numUcs, out int current, out IntPtr names, out IntPtr txfs);

        #endregion

        #region Demolish

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishBeginModification")]
        public static extern int DemolishBeginModification();

        /// <summary>
        /// noApply travels as a 4-byte BOOL. Begin and End are separate calls that nothing in this
        /// class pairs.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishEndModification")]
        public static extern int DemolishEndModification(bool noApply);

        /// <summary>
        /// corners holds the corners of nBox boxes. name has no length argument, and the helper
        /// gives it 128 characters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishByLimitBoxes", CharSet = CharSet.Unicode)]
        public static extern int DemolishByLimitBoxes(int nBox, PNT3D[] corners, StringBuilder name);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishByClipping", CharSet = CharSet.Unicode)]
        public static extern int DemolishByClipping(IntPtr filter, StringBuilder name);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishByActiveClippings", CharSet = CharSet.Unicode)]
        public static extern int DemolishByActiveClippings(StringBuilder name);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishRename", CharSet = CharSet.Unicode)]
        public static extern int DemolishRename(string oldName, string newName);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishEnableNamed", CharSet = CharSet.Unicode)]
        public static extern int DemolishEnableNamed(string name, bool enable);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishClearNamed", CharSet = CharSet.Unicode)]
        public static extern int DemolishClearNamed(string name);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishClearAll")]
        public static extern int DemolishClearAll();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishGetCount")]
        public static extern int DemolishGetCount();

        /// <summary>
        /// corners is copied in and back out and must be allocated by the caller. The two flags
        /// come back as 4-byte BOOLs.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishGetAt", CharSet = CharSet.Unicode)]
        public static extern int DemolishGetAt(int i, StringBuilder name, [In, Out] PNT3D[] corners, out bool bEnabled, out bool bLimitBox);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishSetAt")]
        public static extern int DemolishSetAt(int i, IntPtr filter);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishChanged")]
        public static extern int DemolishChanged();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishLoadDiscard")]
        public static extern int DemolishLoadDiscard();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishLoadMerge")]
        public static extern int DemolishLoadMerge();

        #endregion

        #region Quick Slice

        /// <summary>
        /// origins and normals are passed as pointers with no count, so each must hold as many
        /// entries as the native side reads.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceFloorWall")]
        public static extern int QuickSliceFloorWall(PNT3D[] origins, PNT3D[] normals);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceWallWall")]
        public static extern int QuickSliceWallWall(PNT3D[] origins, PNT3D[] normals);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceWall")]
        public static extern int QuickSliceWall(PNT3D[] origins, PNT3D[] normals);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceFromPlane")]
        public static extern int QuickSliceFromPlane(ref PNT3D origin, ref PNT3D normal, ref PNT3D refX);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceChangeOrigin")]
        public static extern int QuickSliceChangeOrigin(ref PNT3D origin);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceChangeThickness")]
        public static extern int QuickSliceChangeThickness(double thickness);

        /// <summary>
        /// Both pointers may be IntPtr.Zero. QuickSliceFromSlice builds them from nullable vectors.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceFromSlice")]
        public static extern int QuickSliceFromSlice_(IntPtr refViewDir, IntPtr refX);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceOff")]
        public static extern int QuickSliceOff();

        /// <summary>
        /// Three axis vectors, the origin and the thickness are all written through pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceGet")]
        public static extern int QuickSliceGet(out PNT3D pOrigin, out PNT3D vx, out PNT3D vy, out PNT3D vz, out double pThick);

        /// <summary>
        /// This has the same signature as QuickSliceGet, to which the Obsolete text points.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSlicePlaneCs")]
        [Obsolete("Obsolete please call CwApi.QuickSliceGet", false)]
        public static extern int GetSlicePlaneCs(out PNT3D pOrigin, out PNT3D vx, out PNT3D vy, out PNT3D vz, out double pThick);

        #endregion

        #region Sketch and Polyline

        /// <summary>
        /// pts is copied in and back out, and np is its only size.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchFitLines")]
        public static extern int SketchFitLines(int np, [In, Out] PNT3D[] pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchFitLine")]
        public static extern int SketchFitLine(ref PNT3D pStart, ref PNT3D pEnd);

        /// <summary>
        /// p3s is filled in place and pCenter is written through a pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchFitArc")]
        public static extern int SketchFitArc([In, Out] PNT3D[] p3s, out PNT3D pCenter);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchGrowLine")]
        public static extern int SketchGrowLine(PNT3D[] seeds, int nseed, out PNT3D pStart, out PNT3D pEnd);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchGrowArc")]
        public static extern int SketchGrowArc(PNT3D[] seeds, int nseed, [In, Out] PNT3D[] p3s, out PNT3D pCenter);

        /// <summary>
        /// The Pline imports share a polyline session opened by PlineBegin and closed by PlineEnd.
        /// Nothing in this class tracks that session.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineBegin")]
        public static extern int PlineBegin(bool bGrow);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSetAutoAdvance")]
        public static extern int PlineSetAutoAdvance(bool bAutoAdvance);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSetSegmentType")]
        public static extern int PlineSetSegmentType(int segType);

        /// <summary>
        /// prompt is bounded by maxlen. PlineGetPrompt passes the StringBuilder capacity.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetPrompt", CharSet = CharSet.Unicode)]
        public static extern int PlineGetPrompt(StringBuilder prompt, int maxlen);

        /// <summary>
        /// The four flags are 4-byte BOOLs and segType is an int, all written through pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetStates")]
        public static extern int PlineGetStates(out int segType, out bool isClosed, out bool canSketch, out bool canUndo, out bool canClose);

        /// <summary>
        /// Both arrays come back as raw pointers with counts. PlineGetWorldDraw copies them and
        /// passes the pointers to CwUtil.FreeMem.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetWorldDraw")]
        public static extern int PlineGetWorldDraw(out int nLens, out IntPtr pLens, out int nVertex, out IntPtr vertices);

        /// <summary>
        /// point is passed by ref. PlineAppendVertex below takes the same form.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSetTentativePoint")]
        public static extern int PlineSetTentativePoint(ref PNT3D point);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineAppendVertex")]
        public static extern int PlineAppendVertex(ref PNT3D point);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineUndoSegment")]
        public static extern int PlineUndoSegment();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSketchOnce")]
        public static extern int PlineSketchOnce();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineClose")]
        public static extern int PlineClose();

        /// <summary>
        /// vTypes and vertices share the single count nVtx. PlineGetVertices copies them.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetVertices")]
        public static extern int PlineGetVertices(out int nVtx, out IntPtr vTypes, out IntPtr vertices);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineEnd")]
        public static extern int PlineEnd();

        #endregion

        #region Managed Helpers

        /// <summary>
        /// Turns a managed string array into the pointer table that the raw import expects, then
        /// returns the native status unchanged.
        /// </summary>
        public static int TelemetryEvent(string eventName, string[] properties)
        {
            // CwUtil.StringArrayToIntPtrArray builds one IntPtr per entry of properties. A null
            // properties array is passed straight to that helper.
            IntPtr[] propertyPtrs = CwUtil.StringArrayToIntPtrArray(properties, true);
            return TelemetryEvent_(eventName, propertyPtrs);
        }

        /// <summary>
        /// Returns only the text. The status from the native call is discarded, so a failure shows
        /// up as whatever the buffer holds, which is empty when the native side writes nothing.
        /// </summary>
        public static string ClmServerReady()
        {
            // The capacity of 128 and the maxlen argument below must stay equal. Otherwise the
            // native side could be told the buffer is larger than it is.
            StringBuilder server = new StringBuilder(128);
            ClmServerReady(server, 128);
            return server.ToString();
        }

        /// <summary>
        /// Wraps the StringBuilder import so callers get the version as a string and the build
        /// number as an int, along with the native status.
        /// </summary>
        public static int GetProductVersion(out string version, out int buildNum)
        {
            StringBuilder buffer = new StringBuilder(128);
            // buildNum is an out parameter of this helper but a ref argument of the import.
            // Assigning 0 first satisfies both, and 0 remains if the native side leaves it
            // untouched.
            buildNum = 0;
            int result = GetProductVersion(buffer, ref buildNum);
            version = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Reads the native error text without transferring ownership. The pointer is copied into a
        /// managed string, and the native buffer is not released here.
        /// </summary>
        public static unsafe string GetLastError()
        {
            IntPtr error = _GetLastError();
            // new string(char*) reads UTF-16 units up to the first null. A zero pointer yields an
            // empty string instead of an exception.
            return new string((char*)error.ToPointer());
        }

        /// <summary>
        /// Allocates an 80-character buffer for the standard name, passes that capacity to the
        /// import, and returns the native status with the text.
        /// </summary>
        public static int LaunchFitSteelDialog(out double rmsError, out int secType, out string standard)
        {
            StringBuilder buffer = new StringBuilder(80);
            int result = LaunchFitSteelDialog(out rmsError, out secType, buffer, 80);
            standard = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses a 4096-character StringBuilder. The text therefore stops at the first null the
        /// native side writes.
        /// </summary>
        public static int GetPointSources(out int nSource, out string buffer)
        {
            StringBuilder text = new StringBuilder(4096);
            int result = GetPointSources(out nSource, text, 4096);
            buffer = text.ToString();
            return result;
        }

        /// <summary>
        /// Receives several names in one call. The raw ushort buffer keeps embedded nulls, and
        /// CwUtil.ArrayToStringArray splits it into count strings.
        /// </summary>
        public static int GetPointSources(out string[] sources)
        {
            // The 4096 here and the 4096 passed as maxlen describe the same buffer, so they must
            // change together.
            ushort[] buffer = new ushort[4096];
            int count;
            int result = GetPointSources_(out count, buffer, 4096);
            // The names are extracted only on a zero status with at least one source. In every
            // other case sources is an empty array rather than null, so callers can iterate it
            // without a null check.
            if (result == 0 && count > 0)
                CwUtil.ArrayToStringArray(buffer, count, out sources);
            else
                sources = new string[0];
            return result;
        }

        /// <summary>
        /// Fetches every scan world as parallel arrays of names and transforms. It fixes the query
        /// arguments, copies the native arrays element by element, and hands the native pointers to
        /// CwUtil.FreeMem before returning the status.
        /// </summary>
        public static unsafe int GetScanWorlds(out int nSetup, out string[] names, out SCyRgdBdyTxf[] txfs)
        {
            IntPtr namePtrs, txfPtrs;
            // No reference point is given (IntPtr.Zero) and range is -1.0. Callers cannot change
            // either value through this helper.
            int result = GetScanWorlds_(IntPtr.Zero, -1.0, out nSetup, out namePtrs, out txfPtrs);
            // Both managed arrays are sized from nSetup, so nSetup = 0 produces two empty arrays
            // and the copy loop does nothing.
            names = new string[nSetup];
            txfs = new SCyRgdBdyTxf[nSetup];
            CwUtil.IntPtrToStringArray(namePtrs, names);
            // Pointer indexing requires SCyRgdBdyTxf to be an unmanaged struct. txfArray[i] reads
            // the struct at byte offset i × sizeof(SCyRgdBdyTxf); for nSetup = 3, offsets 0, 1 and
            // 2 struct sizes are copied.
            SCyRgdBdyTxf* txfArray = (SCyRgdBdyTxf*)txfPtrs.ToPointer();
            for (int i = 0; i < nSetup; i++)
                txfs[i] = txfArray[i];
            // The strings and structs have already been copied into managed memory. The pointers
            // are handed to CwUtil.FreeMem only after both copies are complete.
            CwUtil.FreeMem(ref namePtrs);
            CwUtil.FreeMem(ref txfPtrs);
            return result;
        }

        /// <summary>
        /// Converts the IntPtr result with CwUtil.IntPtrToString. The marshaller therefore never
        /// frees the native text, and this method does not release it either.
        /// </summary>
        public static string FormatConnectionName(int iType, string connectionName)
        {
            IntPtr name = FormatConnectionName_(iType, connectionName);
            return CwUtil.IntPtrToString(name);
        }

        /// <summary>
        /// Maps nullable ref arguments onto optional native pointers. A null stays null and sends
        /// IntPtr.Zero. A value is copied into a temporary unmanaged block, the block address is
        /// passed, the possibly updated value is read back into the caller's variable, and the
        /// block is freed. For example, pScale = 1.0 goes out as an 8-byte block holding 1.0, and
        /// whatever double the native side leaves there comes back.
        /// </summary>
        public static unsafe int ImportModelSpaceView(string connectionName, ref double? pScale, ref SCyRgdBdyTxf? pTxf)
        {
            IntPtr scalePtr = IntPtr.Zero;
            IntPtr txfPtr = IntPtr.Zero;
            // Memory is allocated only for the arguments that have values, so an omitted argument
            // costs nothing and reaches the native side as a null pointer.
            if (pScale.HasValue)
            {
                // Marshal.SizeOf<double> is 8, and StructureToPtr with fDeleteOld false fits
                // freshly allocated memory that holds no previous structure.
                scalePtr = Marshal.AllocHGlobal(Marshal.SizeOf<double>(pScale.Value));
                Marshal.StructureToPtr<double>(pScale.Value, scalePtr, false);
            }
            if (pTxf.HasValue)
            {
                txfPtr = Marshal.AllocHGlobal(Marshal.SizeOf<SCyRgdBdyTxf>(pTxf.Value));
                Marshal.StructureToPtr<SCyRgdBdyTxf>(pTxf.Value, txfPtr, false);
            }
            // The call goes to the IntPtr form of the import. The extern ImportModelSpaceView
            // overload with plain ref parameters would not allow an omitted value.
            int result = ImportModelSpaceView_(connectionName, scalePtr, txfPtr);
            // The same HasValue test that decided the allocation guards the read-back and the
            // free, so each block is read and freed exactly once.
            if (pScale.HasValue)
            {
                pScale = *(double*)scalePtr.ToPointer();
                Marshal.FreeHGlobal(scalePtr);
            }
            if (pTxf.HasValue)
            {
                pTxf = *(SCyRgdBdyTxf*)txfPtr.ToPointer();
                Marshal.FreeHGlobal(txfPtr);
            }
            return result;
        }

        /// <summary>
        /// Follows the same nullable-to-pointer pattern as ImportModelSpaceView, with an extra
        /// interactive flag. Each supplied value is copied in, passed by address, read back into
        /// the caller's variable and freed.
        /// </summary>
        public static unsafe int AddModelSpaceView(bool interactive, string connectionName, ref double? pScale, ref SCyRgdBdyTxf? pTxf)
        {
            IntPtr scalePtr = IntPtr.Zero;
            IntPtr txfPtr = IntPtr.Zero;
            if (pScale.HasValue)
            {
                scalePtr = Marshal.AllocHGlobal(Marshal.SizeOf<double>(pScale.Value));
                Marshal.StructureToPtr<double>(pScale.Value, scalePtr, false);
            }
            if (pTxf.HasValue)
            {
                txfPtr = Marshal.AllocHGlobal(Marshal.SizeOf<SCyRgdBdyTxf>(pTxf.Value));
                Marshal.StructureToPtr<SCyRgdBdyTxf>(pTxf.Value, txfPtr, false);
            }
            // This is the raw form that accepts IntPtr.Zero for an omitted scale or transform.
            int result = AddModelSpaceView_(interactive, connectionName, scalePtr, txfPtr);
            if (pScale.HasValue)
            {
                pScale = *(double*)scalePtr.ToPointer();
                Marshal.FreeHGlobal(scalePtr);
            }
            if (pTxf.HasValue)
            {
                pTxf = *(SCyRgdBdyTxf*)txfPtr.ToPointer();
                Marshal.FreeHGlobal(txfPtr);
            }
            return result;
        }

        /// <summary>
        /// Builds up to three optional pointers from nullable values, calls the pointer form of
        /// ImportModelSpaceView2, and frees each block it allocated. names and poses are passed
        /// through unchanged.
        /// </summary>
        public static unsafe int ImportModelSpaceView2(int nUcs, int current, string[] names, SCyRgdBdyTxf[] poses, int useMSV, string connectionName, double? pScale, double? pDispScale, SCyRgdBdyTxf? pTxf)
        {
            IntPtr scalePtr = IntPtr.Zero;
            IntPtr dispScalePtr = IntPtr.Zero;
            IntPtr txfPtr = IntPtr.Zero;
            if (pScale.HasValue)
            {
                scalePtr = Marshal.AllocHGlobal(Marshal.SizeOf<double>(pScale.Value));
                Marshal.StructureToPtr<double>(pScale.Value, scalePtr, false);
            }
            if (pDispScale.HasValue)
            {
                dispScalePtr = Marshal.AllocHGlobal(Marshal.SizeOf<double>(pDispScale.Value));
                Marshal.StructureToPtr<double>(pDispScale.Value, dispScalePtr, false);
            }
            if (pTxf.HasValue)
            {
                txfPtr = Marshal.AllocHGlobal(Marshal.SizeOf<SCyRgdBdyTxf>(pTxf.Value));
                Marshal.StructureToPtr<SCyRgdBdyTxf>(pTxf.Value, txfPtr, false);
            }
            // The three pointers are IntPtr.Zero for every argument the caller left null.
            int result = ImportModelSpaceView2_(nUcs, current, names, poses, useMSV, connectionName, scalePtr, dispScalePtr, txfPtr);
            if (pScale.HasValue)
            {
                pScale = *(double*)scalePtr.ToPointer();
                Marshal.FreeHGlobal(scalePtr);
            }
            if (pDispScale.HasValue)
            {
                pDispScale = *(double*)dispScalePtr.ToPointer();
                Marshal.FreeHGlobal(dispScalePtr);
            }
            if (pTxf.HasValue)
            {
                pTxf = *(SCyRgdBdyTxf*)txfPtr.ToPointer();
                Marshal.FreeHGlobal(txfPtr);
            }
            return result;
        }

        /// <summary>
        /// The 512-character capacity is not sent to the native call, which takes no length. It is
        /// only the size of the buffer the marshaller provides.
        /// </summary>
        public static int SaveProjectAs(string defaultFilename, out string outputFilename)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = SaveProjectAs(defaultFilename, buffer);
            outputFilename = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Pins the table for the duration of the call and passes its length as the entry count, so
        /// a three-entry array is sent as count 3 with a pointer to its first int.
        /// </summary>
        public static unsafe int SetColormapLUT(int[] rgbTable)
        {
            // fixed stops the garbage collector from moving the array while the native side reads
            // it. A null or empty array gives a null pointer, and a null array then throws on
            // rgbTable.Length.
            fixed (int* table = rgbTable)
            {
                return SetColormapLUT_(rgbTable.Length, (IntPtr)table);
            }
        }

        /// <summary>
        /// Copies the level counts into a managed array. The status from GetLodCounts_ is ignored,
        /// and only lodCount decides the result.
        /// </summary>
        public static unsafe int[] GetLodCounts(int view)
        {
            int lodCount;
            IntPtr lodPtr;
            GetLodCounts_(view, out lodCount, out lodPtr);
            // A zero count returns null rather than an empty array, so callers must check for
            // null.
            if (lodCount == 0)
                return null;

            // The native int array is copied element by element and is not released here, so its
            // ownership stays with the native side.
            int* lodArray = (int*)lodPtr.ToPointer();
            int[] lods = new int[lodCount];
            for (int i = 0; i < lodCount; i++)
                lods[i] = lodArray[i];
            return lods;
        }

        /// <summary>
        /// Clearing the caller's variable makes a second call with the same variable a no-op. Other
        /// copies of the handle elsewhere are not cleared.
        /// </summary>
        public static void FreeHandle(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                FreeHandle_(handle);
                // Runs only after FreeHandle_ returns, so the variable still holds the handle
                // during the native call.
                handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Pins each array in ppChunks and passes a 16-slot table of their addresses, slot i for
        /// chunk i. The arrays are unpinned after the native call. For example, chunks {PNT3D[],
        /// null, byte[]} give slot 0 and slot 2 addresses, and every other slot stays IntPtr.Zero.
        /// </summary>
        public static int QueryMoveNextFields(IntPtr pQuery, int chunkSize, int bmpFormat, object[] ppChunks)
        {
            int chunkCount = ppChunks.Length;
            // The table always has 16 slots, independent of ppChunks.Length. An array at index 16
            // or above makes the assignment below throw IndexOutOfRangeException before the native
            // call.
            IntPtr[] dataPtrs = new IntPtr[16];
            // A default GCHandle reports IsAllocated as false. Slots that were never pinned are
            // therefore skipped safely by the release loop.
            GCHandle[] handles = new GCHandle[chunkCount];
            for (int i = 0; i < chunkCount; i++)
            {
                // Entries that are null or not arrays leave their slot at IntPtr.Zero.
                // GCHandle.Alloc with Pinned throws ArgumentException for arrays of non-blittable
                // elements such as string.
                if (ppChunks[i] != null && ppChunks[i] is Array)
                {
                    handles[i] = GCHandle.Alloc(ppChunks[i], GCHandleType.Pinned);
                    dataPtrs[i] = handles[i].AddrOfPinnedObject();
                }
            }
            // The arrays stay pinned during this call, so the native side can write into them in
            // place.
            int result = QueryMoveNextFields_(pQuery, chunkSize, bmpFormat, dataPtrs);
            for (int i = 0; i < chunkCount; i++)
            {
                // Every pinned handle is freed once. If the native call throws, this loop is not
                // reached and the handles remain allocated.
                if (handles[i].IsAllocated)
                    handles[i].Free();
            }
            return result;
        }

        /// <summary>
        /// Converts each optional vector into a temporary unmanaged copy, or into IntPtr.Zero when
        /// it is null. The slice is then sent, and the copies are freed. The vectors are inputs
        /// only, so nothing is read back.
        /// </summary>
        public static int AddOrChangeNamedSlice(string name, PNT3D? center, PNT3D? normal, double thickness)
        {
            IntPtr centerPtr = IntPtr.Zero;
            IntPtr normalPtr = IntPtr.Zero;
            if (center.HasValue)
            {
                centerPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(center.Value));
                Marshal.StructureToPtr<PNT3D>(center.Value, centerPtr, false);
            }
            if (normal.HasValue)
            {
                normalPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(normal.Value));
                Marshal.StructureToPtr<PNT3D>(normal.Value, normalPtr, false);
            }
            int result = AddOrChangeNamedSlice(name, centerPtr, normalPtr, thickness);
            if (center.HasValue)
                Marshal.FreeHGlobal(centerPtr);
            if (normal.HasValue)
                Marshal.FreeHGlobal(normalPtr);
            return result;
        }

        /// <summary>
        /// Sends the optional radius and axis constraints as pointers, with IntPtr.Zero for an
        /// omitted value, and frees the temporary blocks after the fit.
        /// </summary>
        public static int FitFenceCylinderConstrained(int view, int npoint, int[] ptlist, double rmsError, double? hRadius, PNT3D? hAxis, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double deviation)
        {
            IntPtr radiusPtr = IntPtr.Zero;
            IntPtr axisPtr = IntPtr.Zero;
            if (hRadius.HasValue)
            {
                // A double is 8 bytes. BitConverter.GetBytes produces it in the machine's own byte
                // order, which is the same layout a native double has on that machine, so 0.05
                // arrives as the double 0.05.
                radiusPtr = Marshal.AllocHGlobal(8);
                byte[] radiusBytes = BitConverter.GetBytes(hRadius.Value);
                Marshal.Copy(radiusBytes, 0, radiusPtr, radiusBytes.Length);
            }
            if (hAxis.HasValue)
            {
                axisPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(hAxis.Value));
                Marshal.StructureToPtr<PNT3D>(hAxis.Value, axisPtr, false);
            }
            int result = FitFenceCylinderConstrained_(view, npoint, ptlist, rmsError, radiusPtr, axisPtr, out pStart, out pEnd, out pRadius, out deviation);
            if (hRadius.HasValue)
                Marshal.FreeHGlobal(radiusPtr);
            if (hAxis.HasValue)
                Marshal.FreeHGlobal(axisPtr);
            return result;
        }

        /// <summary>
        /// Uses the same optional radius and axis handling as FitFenceCylinderConstrained, but
        /// grows from seed points instead of a fence.
        /// </summary>
        public static int GrowCylinderConstrainedA(PNT3D[] seeds, int seed, double rmsError, double? hRadius, PNT3D? hAxis, out PNT3D pStart, out PNT3D pEnd, out double pRadius)
        {
            IntPtr radiusPtr = IntPtr.Zero;
            IntPtr axisPtr = IntPtr.Zero;
            if (hRadius.HasValue)
            {
                radiusPtr = Marshal.AllocHGlobal(8);
                byte[] radiusBytes = BitConverter.GetBytes(hRadius.Value);
                Marshal.Copy(radiusBytes, 0, radiusPtr, radiusBytes.Length);
            }
            if (hAxis.HasValue)
            {
                axisPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(hAxis.Value));
                Marshal.StructureToPtr<PNT3D>(hAxis.Value, axisPtr, false);
            }
            int result = GrowCylinderConstrainedA_(seeds, seed, rmsError, radiusPtr, axisPtr, out pStart, out pEnd, out pRadius);
            if (hRadius.HasValue)
                Marshal.FreeHGlobal(radiusPtr);
            if (hAxis.HasValue)
                Marshal.FreeHGlobal(axisPtr);
            return result;
        }

        /// <summary>
        /// ponAxis is optional. When present, it is copied into a temporary PNT3D block whose
        /// address is passed and which is freed after the call; when absent, IntPtr.Zero is sent.
        /// </summary>
        public static int GrowFlangeEx(int view, int px, int py, ref PNT3D axisEstimate, PNT3D? ponAxis, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double pFlangeRadius, out double pFlangeHeight)
        {
            IntPtr axisPointPtr = IntPtr.Zero;
            if (ponAxis.HasValue)
            {
                axisPointPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(ponAxis.Value));
                Marshal.StructureToPtr<PNT3D>(ponAxis.Value, axisPointPtr, false);
            }
            int result = GrowFlangeEx_(view, px, py, ref axisEstimate, axisPointPtr, rmsError, out pStart, out pEnd, out pRadius, out pFlangeRadius, out pFlangeHeight);
            if (ponAxis.HasValue)
                Marshal.FreeHGlobal(axisPointPtr);
            return result;
        }

        /// <summary>
        /// This is the seed-based counterpart of GrowFlangeEx, with the same handling of the
        /// optional point on the axis.
        /// </summary>
        public static int GrowFlangeExA(PNT3D[] seeds, int seed, ref PNT3D axisEstimate, PNT3D? ponAxis, double rmsError, out PNT3D pStart, out PNT3D pEnd, out double pRadius, out double pFlangeRadius, out double pFlangeHeight)
        {
            IntPtr axisPointPtr = IntPtr.Zero;
            if (ponAxis.HasValue)
            {
                axisPointPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(ponAxis.Value));
                Marshal.StructureToPtr<PNT3D>(ponAxis.Value, axisPointPtr, false);
            }
            int result = GrowFlangeExA_(seeds, seed, ref axisEstimate, axisPointPtr, rmsError, out pStart, out pEnd, out pRadius, out pFlangeRadius, out pFlangeHeight);
            if (ponAxis.HasValue)
                Marshal.FreeHGlobal(axisPointPtr);
            return result;
        }

        /// <summary>
        /// Both buffers have a capacity of 80, matching the single maxName of 80 passed to the
        /// import.
        /// </summary>
        public static int LastCatalogSpec(double param, out string item, out string standard)
        {
            StringBuilder itemBuffer = new StringBuilder(80);
            StringBuilder standardBuffer = new StringBuilder(80);
            int result = LastCatalogSpec(param, itemBuffer, standardBuffer, 80);
            item = itemBuffer.ToString();
            standard = standardBuffer.ToString();
            return result;
        }

        /// <summary>
        /// Returns only the text and ignores the native status. A failed call yields whatever the
        /// buffer holds, typically empty.
        /// </summary>
        public static string GetCatalogPath()
        {
            StringBuilder path = new StringBuilder(512);
            GetCatalogPath(path, 512);
            return path.ToString();
        }

        /// <summary>
        /// Uses the same 512-character pattern as GetCatalogPath, selected by secType.
        /// </summary>
        public static string GetSteelCatalogPath(int secType)
        {
            StringBuilder path = new StringBuilder(512);
            GetSteelCatalogPath(secType, path, 512);
            return path.ToString();
        }

        /// <summary>
        /// CwUtil.IntPtrToStringArray produces the string array from the native pointer, and only
        /// then is the pointer handed to CwUtil.FreeMem.
        /// </summary>
        public static int GetSteelCatalogs(int secType, out string[] catalogs)
        {
            IntPtr catalogPtrs;
            int result = GetSteelCatalogs_(secType, out catalogPtrs);
            catalogs = CwUtil.IntPtrToStringArray(catalogPtrs);
            CwUtil.FreeMem(ref catalogPtrs);
            return result;
        }

        /// <summary>
        /// Uses the same 512-character pattern, keyed by catType.
        /// </summary>
        public static string CatalogGetPath(int catType)
        {
            StringBuilder path = new StringBuilder(512);
            CatalogGetPath(catType, path, 512);
            return path.ToString();
        }

        /// <summary>
        /// Converts the standards list, passes the native pointer to CwUtil.FreeMem, and returns
        /// the status.
        /// </summary>
        public static int CatalogGetStandards(int catType, out string[] standards)
        {
            IntPtr standardPtrs;
            int result = CatalogGetStandards_(catType, out standardPtrs);
            standards = CwUtil.IntPtrToStringArray(standardPtrs);
            CwUtil.FreeMem(ref standardPtrs);
            return result;
        }

        /// <summary>
        /// The In and Out attributes on a managed method have no marshaling effect. prms reaches
        /// the extern as the same array instance, and the extern's own attributes handle the
        /// copy-back.
        /// </summary>
        public static int CatalogMatchParams([In, Out] double[] prms, int nParam, out string catalogItem)
        {
            StringBuilder buffer = new StringBuilder(80);
            int result = CatalogMatchParams(prms, nParam, buffer, 80);
            catalogItem = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Serves callers that have no view index. It forwards -1 as the view argument.
        /// </summary>
        public static int LaunchPipeModeler()
        {
            return LaunchPipeModeler(-1);
        }

        /// <summary>
        /// Returns -1 without calling native code when args is null or empty. Otherwise it builds a
        /// VaList from args and passes its address as the single ap argument.
        /// </summary>
        public static int DefectReportV(string extrainfo, params object[] args)
        {
            // The -1 from this early return is indistinguishable from a native status of -1.
            if (args == null || args.Length == 0)
                return -1;

            // The using block disposes argList only after DefectReport_ has returned, so the
            // address stays in use for the whole native call.
            using (VaList argList = new VaList(true, args))
            {
                return DefectReport_(extrainfo, argList.AddrOfPinnedObject());
            }
        }

        /// <summary>
        /// Sends a fixed three-value list with email in the middle position. args is therefore
        /// never empty, and the early return in DefectReportV does not apply.
        /// </summary>
        public static int DefectReport(string extrainfo, string email)
        {
            return DefectReportV(extrainfo, new object[] { 1010, email, 0 });
        }

        /// <summary>
        /// The incoming rValue is never read; it is only replaced with the buffer text. The buffer
        /// and the length argument are both 512.
        /// </summary>
        public static int GetVariable(int vtype, ref string rValue)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = GetVariable(vtype, buffer, 512);
            rValue = buffer.ToString();
            return result;
        }

        /// <summary>
        /// This two-argument form chooses the three-argument extern through overload resolution and
        /// supplies -1 for iRef.
        /// </summary>
        public static int GetVariable(int vtype, ref long rValue)
        {
            return GetVariable(vtype, ref rValue, -1);
        }

        /// <summary>
        /// Each array argument is only a request flag: a null array skips that list, and a non-null
        /// array's contents are ignored. The native return value is both the count and the status.
        /// When it is positive, each requested array is replaced by a new array of that length. For
        /// example, types non-null, names null and a returned count of 3 give a three-element types
        /// array, while names stays null.
        /// </summary>
        public static unsafe int GetModelFiles(string supportedTypes, ref string[] types, ref string[] names, ref string[] fileNames, ref SCyRgdBdyTxf[] txfs)
        {
            IntPtr typePtrs = IntPtr.Zero;
            IntPtr namePtrs = IntPtr.Zero;
            IntPtr fileNamePtrs = IntPtr.Zero;
            IntPtr txfPtrs = IntPtr.Zero;
            // A requested list starts with its local pointer set to a fresh 8-byte block instead
            // of IntPtr.Zero. The pointer is then passed by reference, so the native side can
            // replace it.
            if (types != null)
                typePtrs = Marshal.AllocHGlobal(8);
            if (names != null)
                namePtrs = Marshal.AllocHGlobal(8);
            if (fileNames != null)
                fileNamePtrs = Marshal.AllocHGlobal(8);
            if (txfs != null)
                txfPtrs = Marshal.AllocHGlobal(8);

            // count is the raw native return value. It is returned to the caller unchanged at the
            // end.
            int count = GetModelFiles_(supportedTypes, ref typePtrs, ref namePtrs, ref fileNamePtrs, ref txfPtrs);
            // A count of zero or less leaves every array argument exactly as the caller passed it.
            if (count > 0)
            {
                if (types != null)
                {
                    // The array the caller passed is discarded and replaced by one sized to count.
                    // Its original length has no effect.
                    types = new string[count];
                    CwUtil.IntPtrToStringArray(typePtrs, types);
                }
                if (names != null)
                {
                    names = new string[count];
                    CwUtil.IntPtrToStringArray(namePtrs, names);
                }
                if (fileNames != null)
                {
                    fileNames = new string[count];
                    CwUtil.IntPtrToStringArray(fileNamePtrs, fileNames);
                }
                if (txfs != null)
                {
                    txfs = new SCyRgdBdyTxf[count];
                    SCyRgdBdyTxf* txfArray = (SCyRgdBdyTxf*)txfPtrs.ToPointer();
                    for (int i = 0; i < count; i++)
                        txfs[i] = txfArray[i];
                }
            }

            if (typePtrs != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref typePtrs);
                Marshal.FreeHGlobal(typePtrs);
            }
            if (namePtrs != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref namePtrs);
                Marshal.FreeHGlobal(namePtrs);
            }
            if (fileNamePtrs != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref fileNamePtrs);
                Marshal.FreeHGlobal(fileNamePtrs);
            }
            if (txfPtrs != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref txfPtrs);
                Marshal.FreeHGlobal(txfPtrs);
            }
            return count;
        }

        /// <summary>
        /// Works the same way as GetModelFiles. A null modelNames or modelVis skips that list, and
        /// the returned arrays are sized by numModel when it is positive.
        /// </summary>
        public static unsafe int GetModelVisibles(out int numModel, ref string[] modelNames, ref int[] modelVis)
        {
            IntPtr namePtrs = IntPtr.Zero;
            IntPtr visPtr = IntPtr.Zero;
            if (modelNames != null)
                namePtrs = Marshal.AllocHGlobal(8);
            if (modelVis != null)
                visPtr = Marshal.AllocHGlobal(8);

            // numModel is assigned by the native call, so it is the count that governs the copies
            // below, not the returned status.
            int result = GetModelVisibles_(out numModel, ref namePtrs, ref visPtr);
            // When numModel is zero or less, modelNames and modelVis keep the values the caller
            // passed.
            if (numModel > 0)
            {
                if (modelNames != null)
                {
                    modelNames = new string[numModel];
                    CwUtil.IntPtrToStringArray(namePtrs, modelNames);
                }
                if (modelVis != null)
                {
                    modelVis = new int[numModel];
                    int* visArray = (int*)visPtr.ToPointer();
                    for (int i = 0; i < numModel; i++)
                        modelVis[i] = visArray[i];
                }
            }

            if (namePtrs != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref namePtrs);
                Marshal.FreeHGlobal(namePtrs);
            }
            if (visPtr != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref visPtr);
                Marshal.FreeHGlobal(visPtr);
            }
            return result;
        }

        /// <summary>
        /// The buffer capacity and the maxlen argument are both 512.
        /// </summary>
        public static int GetImageLayerNames(int swId, out string layers)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = GetImageLayerNames(swId, buffer, 512);
            layers = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Fixes bApplyClipping to true. Callers that need false must use the two-argument import.
        /// </summary>
        public static int SetTransformation(ref SCyRgdBdyTxf pTxf)
        {
            return SetTransformation(ref pTxf, true);
        }

        /// <summary>
        /// Converts the 128-character server buffer to a string, while port and version come
        /// straight from the import.
        /// </summary>
        public static int GetServerAndPort(int iType, out string server, out int port, out int version)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = GetServerAndPort(iType, buffer, 128, out port, out version);
            server = buffer.ToString();
            return result;
        }

        /// <summary>
        /// The 512-character error buffer is converted even on success, so errorMsg can be empty
        /// rather than null.
        /// </summary>
        public static int ConnectServer(int iType, string pServerName, int portNum, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = ConnectServer(iType, pServerName, portNum, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same 512-character error buffer pattern as ConnectServer.
        /// </summary>
        public static int DisconnectServer(int iType, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = DisconnectServer(iType, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same error buffer handling as ConnectServer, for the login import.
        /// </summary>
        public static int LoginServer(int iType, string pServerName, int portNum, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = LoginServer(iType, pServerName, portNum, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same 512-character error buffer pattern as ConnectServer.
        /// </summary>
        public static int LogoutServer(int iType, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = LogoutServer(iType, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// token and refreshToken get 128 characters each and errorMsg gets 512. The import
        /// receives no lengths, so these capacities are the only bound on the copied text.
        /// </summary>
        public static int SessionLogin(int iType, string pServerName, int portNum, string appName, string userName, string password, out string token, out string refreshToken, out string errorMsg)
        {
            StringBuilder tokenBuffer = new StringBuilder(128);
            StringBuilder refreshBuffer = new StringBuilder(128);
            StringBuilder error = new StringBuilder(512);
            int result = SessionLogin(iType, pServerName, portNum, appName, userName, password, tokenBuffer, refreshBuffer, error);
            token = tokenBuffer.ToString();
            refreshToken = refreshBuffer.ToString();
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Only the new refresh token and the error text are returned. The input token and
        /// refreshToken strings are passed in as given.
        /// </summary>
        public static int SessionRenew(int iType, string pServerName, int portNum, string appName, string secret, string token, string refreshToken, out string newRefreshToken, out string errorMsg)
        {
            StringBuilder refreshBuffer = new StringBuilder(128);
            StringBuilder error = new StringBuilder(512);
            int result = SessionRenew(iType, pServerName, portNum, appName, secret, token, refreshToken, refreshBuffer, error);
            newRefreshToken = refreshBuffer.ToString();
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the standard 512-character error buffer.
        /// </summary>
        public static int SessionLogout(int iType, string pServerName, int portNum, string token, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = SessionLogout(iType, pServerName, portNum, token, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same error buffer pattern, for the session connect import.
        /// </summary>
        public static int SessionConnect(int iType, string pServerName, int portNum, string token, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = SessionConnect(iType, pServerName, portNum, token, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same error buffer pattern, for the session disconnect import.
        /// </summary>
        public static int SessionDisconnect(int iType, string pServerName, int portNum, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = SessionDisconnect(iType, pServerName, portNum, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same error buffer pattern, for project name verification.
        /// </summary>
        public static int VerifyProjectName(int iType, string pServerName, int portNum, string projectName, out string errorMsg)
        {
            StringBuilder error = new StringBuilder(512);
            int result = VerifyProjectName(iType, pServerName, portNum, projectName, error);
            errorMsg = error.ToString();
            return result;
        }

        /// <summary>
        /// Sizes the result array from pNumLocation, fills it with CwUtil.IntPtrToStringArray, and
        /// then passes the native pointer to CwUtil.FreeMem. A count of zero gives an empty array.
        /// </summary>
        public static int JsWriterVerifyServer(IntPtr writer, string pServerName, int portNum, out int pNumLocation, out string[] ppLocations)
        {
            IntPtr locationPtrs;
            int result = JsWriterVerifyServer_(writer, pServerName, portNum, out pNumLocation, out locationPtrs);
            ppLocations = new string[pNumLocation];
            CwUtil.IntPtrToStringArray(locationPtrs, ppLocations);
            CwUtil.FreeMem(ref locationPtrs);
            return result;
        }

        /// <summary>
        /// Uses the same pinning pattern as QueryMoveNextFields, but the arrays are input data
        /// here. Each non-null array in ppChunks is pinned, its address goes into the same slot of
        /// a 16-slot table, and the pins are released after the call. More than 16 arrays throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static int JsWriterAddPropertyFields(IntPtr writer, int nPoint, object[] ppChunks)
        {
            int chunkCount = ppChunks.Length;
            IntPtr[] dataPtrs = new IntPtr[16];
            GCHandle[] handles = new GCHandle[chunkCount];
            for (int i = 0; i < chunkCount; i++)
            {
                if (ppChunks[i] != null && ppChunks[i] is Array)
                {
                    handles[i] = GCHandle.Alloc(ppChunks[i], GCHandleType.Pinned);
                    dataPtrs[i] = handles[i].AddrOfPinnedObject();
                }
            }
            int result = JsWriterAddPropertyFields_(writer, nPoint, dataPtrs);
            for (int i = 0; i < chunkCount; i++)
            {
                if (handles[i].IsAllocated)
                    handles[i].Free();
            }
            return result;
        }

        /// <summary>
        /// Convenience overload for a coordinate system registered as not active and with no WKT
        /// text.
        /// </summary>
        public static int JsWriterAddCoordSystem(IntPtr writer, string name, ref SCyRgdBdyTxf txf)
        {
            return JsWriterAddCoordSystem(writer, false, name, "", ref txf);
        }

        /// <summary>
        /// Uses a 512-character buffer, with the same capacity passed as maxlen.
        /// </summary>
        public static int JsWriterGetLastError(IntPtr writer, out string error)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = JsWriterGetLastError(writer, buffer, 512);
            error = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Copies the run's vertex path into a managed array. path stays null unless the call
        /// succeeds with at least one vertex. pMetadata is returned as the raw pointer.
        /// </summary>
        public static unsafe int JsReaderMoveNextRun(IntPtr reader, out long trajectoryId, out CYTRAJECTORYINFO info, out int nVertex, out CYTRAJECTORYVERTEX[] path, out IntPtr pMetadata)
        {
            path = null;
            IntPtr pathPtr;
            int result = JsReaderMoveNextRun_(reader, out trajectoryId, out info, out nVertex, out pathPtr, out pMetadata);
            // The success test is a zero status, and the count must be positive. A failed or empty
            // run leaves path null, not empty.
            if (result == 0 && nVertex > 0)
            {
                path = new CYTRAJECTORYVERTEX[nVertex];
                CYTRAJECTORYVERTEX* vertices = (CYTRAJECTORYVERTEX*)pathPtr.ToPointer();
                for (int i = 0; i < nVertex; i++)
                    path[i] = vertices[i];
            }
            return result;
        }

        /// <summary>
        /// Passes the search location as an optional pointer: IntPtr.Zero when absent, otherwise a
        /// temporary PNT3D block that is freed after the call.
        /// </summary>
        public static int JsReaderEnumSetups(IntPtr reader, PNT3D? pLocation, double range, out int pNumSetup)
        {
            IntPtr locationPtr = IntPtr.Zero;
            if (pLocation.HasValue)
            {
                locationPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(pLocation.Value));
                Marshal.StructureToPtr<PNT3D>(pLocation.Value, locationPtr, false);
            }
            int result = JsReaderEnumSetups_(reader, locationPtr, range, out pNumSetup);
            if (pLocation.HasValue)
            {
                pLocation = (PNT3D)Marshal.PtrToStructure(locationPtr, typeof(PNT3D));
                Marshal.FreeHGlobal(locationPtr);
            }
            return result;
        }

        /// <summary>
        /// typeName gets a 128-character buffer. nBytes and lut pass through unchanged as the raw
        /// size and pointer.
        /// </summary>
        public static int JsReaderGetLUTImage(IntPtr reader, out string typeName, out int nBytes, out IntPtr lut)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = JsReaderGetLUTImage(reader, buffer, out nBytes, out lut);
            typeName = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same 128-character type name handling, for one setup selected by setupId.
        /// </summary>
        public static int JsReaderGetLUTImageOfSetup(IntPtr reader, long setupId, out string typeName, out int nBytes, out IntPtr lut)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = JsReaderGetLUTImageOfSetup(reader, setupId, buffer, out nBytes, out lut);
            typeName = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Only the type name is converted. Both image pointers and their byte lengths are returned
        /// raw.
        /// </summary>
        public static int JsReaderGetSetupCameraImage(IntPtr reader, out string typeName, out int lengthInBytes, out IntPtr pImage, out int lengthThumb, out IntPtr pThumbImage)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = JsReaderGetSetupCameraImage(reader, buffer, out lengthInBytes, out pImage, out lengthThumb, out pThumbImage);
            typeName = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Sends the caller's path as the buffer's initial text, so the native side can read it,
        /// and returns whatever text it leaves there. An empty path sends an empty buffer, and a
        /// null path throws on path.Length.
        /// </summary>
        public static int JsReaderExportAsset(IntPtr reader, long assetId, ref string path)
        {
            StringBuilder buffer = new StringBuilder(512);
            // The buffer capacity and maxLenPath are both 512, so a path longer than that cannot
            // be returned in full.
            if (path.Length > 0)
                buffer.Append(path);
            int result = JsReaderExportAsset(reader, assetId, buffer, 512);
            path = buffer.ToString();
            return result;
        }

        /// <summary>
        /// The asset name buffer is 256 characters. The image data comes back as a raw pointer with
        /// its dimensions.
        /// </summary>
        public static int JsGetAssetAsImage(IntPtr reader, long assetId, out string pName, out int width, out int height, out int widthInBytes, out ImagePixelType pixelType, out IntPtr pImage)
        {
            StringBuilder buffer = new StringBuilder(256);
            int result = JsGetAssetAsImage(reader, assetId, buffer, 256, out width, out height, out widthInBytes, out pixelType, out pImage);
            pName = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same pinning pattern as QueryMoveNextFields, with a 16-slot table. The handle
        /// received as writer is forwarded as the reader argument of JsReaderMoveNextFields_.
        /// </summary>
        public static int JsReaderMoveNextFields(IntPtr writer, int chunkSize, int bmpFormat, object[] ppChunks)
        {
            int chunkCount = ppChunks.Length;
            IntPtr[] dataPtrs = new IntPtr[16];
            GCHandle[] handles = new GCHandle[chunkCount];
            for (int i = 0; i < chunkCount; i++)
            {
                if (ppChunks[i] != null && ppChunks[i] is Array)
                {
                    handles[i] = GCHandle.Alloc(ppChunks[i], GCHandleType.Pinned);
                    dataPtrs[i] = handles[i].AddrOfPinnedObject();
                }
            }
            int result = JsReaderMoveNextFields_(writer, chunkSize, bmpFormat, dataPtrs);
            for (int i = 0; i < chunkCount; i++)
            {
                if (handles[i].IsAllocated)
                    handles[i].Free();
            }
            return result;
        }

        /// <summary>
        /// The name buffer is 128 characters and the WKT buffer 1024, each passed with its own
        /// capacity.
        /// </summary>
        public static int JsReaderMoveNextCoordSystems(IntPtr reader, out bool pActive, out string pName, out string pWkt, out SCyRgdBdyTxf pTxf)
        {
            StringBuilder nameBuffer = new StringBuilder(128);
            StringBuilder wktBuffer = new StringBuilder(1024);
            int result = JsReaderMoveNextCoordSystems(reader, out pActive, nameBuffer, 128, wktBuffer, 1024, out pTxf);
            pName = nameBuffer.ToString();
            pWkt = wktBuffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses a 512-character error buffer, with the same capacity passed as maxlen.
        /// </summary>
        public static int JsReaderGetLastError(IntPtr reader, out string error)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = JsReaderGetLastError(reader, buffer, 512);
            error = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses a 512-character description buffer.
        /// </summary>
        public static int JsReaderGetProjectDescription(IntPtr reader, out string pDesc)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = JsReaderGetProjectDescription(reader, buffer, 512);
            pDesc = buffer.ToString();
            return result;
        }

        /// <summary>
        /// The name buffer holds 128 characters, but the import takes no length, so 128 is the only
        /// bound.
        /// </summary>
        public static int MetaMoveNext(IntPtr pMetadata, out string name, out int pType)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = MetaMoveNext(pMetadata, buffer, out pType);
            name = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Reads a string value in at most two calls. The first call uses maxLength units. A
        /// negative result returns an empty string. A positive result is taken as a length: the
        /// buffer is regrown to result + 4 units and the call repeated. For example, a result of
        /// 300 with the default 128 leads to a second call with 304 units.
        /// </summary>
        public static int MetaGetString(IntPtr pMetadata, string name, out string pValue, int maxLength = 128)
        {
            ushort[] buffer = new ushort[maxLength];
            int result = MetaGetString_(pMetadata, name, buffer, maxLength);
            // On a negative result pValue is the empty string, never null.
            if (result < 0)
            {
                pValue = "";
                return result;
            }

            // A result of exactly zero keeps the first buffer and skips the second call.
            if (result > 0)
            {
                // The four extra units are added on top of the reported length before the buffer
                // is reallocated.
                maxLength = result + 4;
                buffer = new ushort[maxLength];
                result = MetaGetString_(pMetadata, name, buffer, maxLength);
            }
            // The text is decoded from whichever buffer was used last, with the current maxLength
            // passed to CwUtil.ArrayToString.
            pValue = CwUtil.ArrayToString(buffer, maxLength);
            return result;
        }

        /// <summary>
        /// CwUtil.StringToArray produces the 16-bit array the import expects. name is still
        /// converted as ANSI by the import.
        /// </summary>
        public static int MetaAddString(IntPtr pMetadata, string name, string pValue)
        {
            ushort[] buffer = CwUtil.StringToArray(pValue);
            return MetaAddString_(pMetadata, name, buffer);
        }

        /// <summary>
        /// The optional database info is copied into a temporary block that lives only for this one
        /// call, and the enumerator handle is returned unchanged. A null dbInfo sends IntPtr.Zero.
        /// </summary>
        public static IntPtr EnumModelSpaceViews(CYDBINFOREF? dbInfo, bool isRegistration, bool shortcutOnly)
        {
            IntPtr dbInfoPtr = IntPtr.Zero;
            if (dbInfo.HasValue)
            {
                dbInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<CYDBINFOREF>(dbInfo.Value));
                Marshal.StructureToPtr<CYDBINFOREF>(dbInfo.Value, dbInfoPtr, false);
            }
            IntPtr enumerator = EnumModelSpaceViews_(dbInfoPtr, isRegistration, shortcutOnly);
            if (dbInfo.HasValue)
                Marshal.FreeHGlobal(dbInfoPtr);
            return enumerator;
        }

        /// <summary>
        /// Drops the flags output for callers that only need the project name.
        /// </summary>
        public static int MoveNextJetProject(IntPtr pEnum, StringBuilder pProject, int maxlen)
        {
            int flags;
            return MoveNextJetProject(pEnum, pProject, maxlen, out flags);
        }

        /// <summary>
        /// Uses a 512-character project buffer, converted to a string, with flags returned
        /// alongside it.
        /// </summary>
        public static int MoveNextJetProject(IntPtr pEnum, out string pProject, out int flags)
        {
            StringBuilder buffer = new StringBuilder(512);
            int result = MoveNextJetProject(pEnum, buffer, 512, out flags);
            pProject = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same copy-and-release pattern as GetScanWorlds. Arrays are sized by numUcs, the
        /// transforms are copied through a pointer, and both native pointers are passed to
        /// CwUtil.FreeMem.
        /// </summary>
        public static unsafe int GetUcsList(string connectionStr, out int numUcs, out int current, out string[] names, out SCyRgdBdyTxf[] txfs)
        {
            IntPtr namePtrs, txfPtrs;
            int result = GetUcsList_(connectionStr, out numUcs, out current, out namePtrs, out txfPtrs);
            names = new string[numUcs];
            txfs = new SCyRgdBdyTxf[numUcs];
            CwUtil.IntPtrToStringArray(namePtrs, names);
            SCyRgdBdyTxf* txfArray = (SCyRgdBdyTxf*)txfPtrs.ToPointer();
            for (int i = 0; i < numUcs; i++)
                txfs[i] = txfArray[i];
            CwUtil.FreeMem(ref namePtrs);
            CwUtil.FreeMem(ref txfPtrs);
            return result;
        }

        /// <summary>
        /// The generated name comes back through a 128-character buffer that the import receives
        /// without a length.
        /// </summary>
        public static int DemolishByLimitBoxes(int nBox, PNT3D[] corners, out string name)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = DemolishByLimitBoxes(nBox, corners, buffer);
            name = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same 128-character name buffer as DemolishByLimitBoxes.
        /// </summary>
        public static int DemolishByClipping(IntPtr filter, out string name)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = DemolishByClipping(filter, buffer);
            name = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Uses the same 128-character name buffer pattern.
        /// </summary>
        public static int DemolishByActiveClippings(out string name)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = DemolishByActiveClippings(buffer);
            name = buffer.ToString();
            return result;
        }

        /// <summary>
        /// corners is passed straight through. The caller allocates it, and the import fills it in
        /// place.
        /// </summary>
        public static int DemolishGetAt(int i, out string name, PNT3D[] corners, out bool bEnabled, out bool bLimitBox)
        {
            StringBuilder buffer = new StringBuilder(128);
            int result = DemolishGetAt(i, buffer, corners, out bEnabled, out bLimitBox);
            name = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Each optional vector becomes a temporary PNT3D block or IntPtr.Zero, and the blocks are
        /// freed after the call. Nothing is read back.
        /// </summary>
        public static int QuickSliceFromSlice(PNT3D? refViewDir, PNT3D? refX)
        {
            IntPtr viewDirPtr = IntPtr.Zero;
            IntPtr refXPtr = IntPtr.Zero;
            if (refViewDir.HasValue)
            {
                viewDirPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(refViewDir.Value));
                Marshal.StructureToPtr<PNT3D>(refViewDir.Value, viewDirPtr, false);
            }
            if (refX.HasValue)
            {
                refXPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(refX.Value));
                Marshal.StructureToPtr<PNT3D>(refX.Value, refXPtr, false);
            }
            int result = QuickSliceFromSlice_(viewDirPtr, refXPtr);
            if (refViewDir.HasValue)
                Marshal.FreeHGlobal(viewDirPtr);
            if (refX.HasValue)
                Marshal.FreeHGlobal(refXPtr);
            return result;
        }

        /// <summary>
        /// Returns an empty string when the native status is nonzero, so callers cannot tell a
        /// failure apart from an empty prompt.
        /// </summary>
        public static string PlineGetPrompt()
        {
            StringBuilder prompt = new StringBuilder(256);
            // Capacity is read from the buffer itself, so the value passed always equals the 256
            // allocated above.
            int result = PlineGetPrompt(prompt, prompt.Capacity);
            return result == 0 ? prompt.ToString() : "";
        }

        /// <summary>
        /// Copies the lengths array and the vertex array out of native memory and passes both
        /// pointers to CwUtil.FreeMem. The two arrays are sized independently: lenCount 2 and
        /// vertexCount 5 give a two-element pLens and a five-element vertices.
        /// </summary>
        public static unsafe int PlineGetWorldDraw(out int[] pLens, out PNT3D[] vertices)
        {
            pLens = null;
            vertices = null;
            int lenCount, vertexCount;
            IntPtr lenPtr, vertexPtr;
            int result = PlineGetWorldDraw(out lenCount, out lenPtr, out vertexCount, out vertexPtr);
            // On a nonzero status, both out arrays are null and the native status is returned as
            // is.
            if (result != 0)
                return result;

            pLens = new int[lenCount];
            int* lenArray = (int*)lenPtr.ToPointer();
            for (int i = 0; i < lenCount; i++)
                pLens[i] = lenArray[i];

            vertices = new PNT3D[vertexCount];
            PNT3D* vertexArray = (PNT3D*)vertexPtr.ToPointer();
            for (int i = 0; i < vertexCount; i++)
                vertices[i] = vertexArray[i];

            // The pointers are released only on the success path, after both copies are complete.
            CwUtil.FreeMem(ref lenPtr);
            CwUtil.FreeMem(ref vertexPtr);
            return 0;
        }

        /// <summary>
        /// Both arrays share vertexCount, so vTypes[i] describes vertices[i]. On a nonzero status
        /// both stay null, and the native pointers are released only after a successful copy.
        /// </summary>
        public static unsafe int PlineGetVertices(out int[] vTypes, out PNT3D[] vertices)
        {
            vTypes = null;
            vertices = null;
            int vertexCount;
            IntPtr typePtr, vertexPtr;
            int result = PlineGetVertices(out vertexCount, out typePtr, out vertexPtr);
            if (result != 0)
                return result;

            vTypes = new int[vertexCount];
            vertices = new PNT3D[vertexCount];
            int* typeArray = (int*)typePtr.ToPointer();
            PNT3D* vertexArray = (PNT3D*)vertexPtr.ToPointer();
            for (int i = 0; i < vertexCount; i++)
            {
                vTypes[i] = typeArray[i];
                vertices[i] = vertexArray[i];
            }
            CwUtil.FreeMem(ref typePtr);
            CwUtil.FreeMem(ref vertexPtr);
            return 0;
        }

        #endregion
    }
}
