using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using CrtImplementationDetails;
using NavisDockPanePlugin.Navisworks_API;
using SelviZa.CloudWorx;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Marks the method the runtime runs when the module loads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute { }
}

/// <summary>
/// The other half of Module1: the module start and exit list of the C++ runtime, the string and
/// allocation helpers it calls, and the point-cloud file loader with its link callbacks.
/// </summary>
internal static partial class Module1
{
	internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
	internal static __scrt_native_startup_state __scrt_current_native_startup_state;
	internal static bool initializedNative;
	internal static bool initializedAppDomain;
	internal static bool startupFlag;
	internal static bool cexitPending;
	internal static int domainCount;
	// The exit list (encoded pointers to its first and past its last entry), kept as void* since
	// Mono cannot compile code that touches fields typed as pointers to function pointers.
	internal static unsafe void* onexitBegin;
	internal static unsafe void* onexitEnd;
	internal static ulong exitListSize;

	/// <summary>
	/// Name of the loader and of the external link it makes for each point-cloud file.
	/// </summary>
	const string LoaderName = "CloudWorx";
	static readonly IntPtr LoaderNameAnsi = Marshal.StringToHGlobalAnsi(LoaderName);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe delegate bool LoadFileCallback(LcNwcLoader__Handle* loader, LcNwcScene__Handle* scene, char* path);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	unsafe delegate void LinkGeometryCallback(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	unsafe delegate void RenderCallback(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom, LcNwcRenderContext__Handle* context);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe delegate bool PickCallback(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom, LcNwcPickContext__Handle* context);

	// Held for the life of the module: the host keeps their function pointers.
	static unsafe readonly LoadFileCallback sLoad = LoadCloudWorxFile;
	static unsafe readonly LinkGeometryCallback sGeometry = OnLinkGeometry;
	static unsafe readonly LinkGeometryCallback sGeometrySecond = OnLinkGeometrySecond;
	static unsafe readonly RenderCallback sRender = RenderLink;
	static unsafe readonly PickCallback sPick = pick_cb;

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl)]
	static extern unsafe void LiNwcLoaderRegister(sbyte* name, [MarshalAs(UnmanagedType.LPStr)] string extension, LoadFileCallback load);

	[DllImport("NWcreate.dll", CallingConvention = CallingConvention.Cdecl)]
	static extern unsafe void LiNwcExternalLinkSetCallbacks(LcNwcExternalLink__Handle* link, LinkGeometryCallback geometry,
		LinkGeometryCallback geometrySecond, RenderCallback render, PickCallback pick);

	/// <summary>
	/// Module start: the C++ runtime start-up, which ends in InitializeModule.
	/// </summary>
	[ModuleInitializer]
	internal static unsafe void ModuleStart()
	{
		LanguageSupport languageSupport;
		AllocateLanguageHandle(&languageSupport);
		try
		{
			InitializeLanguageSupport(&languageSupport);
		}
		finally
		{
			FreeLanguageHandle(&languageSupport);
		}
	}

	/// <summary>
	/// The exit lists with the engine shut-down on them, the unload handler, the points fix and
	/// the point-cloud file loader.
	/// </summary>
	internal static unsafe void InitializeModule(LanguageSupport* a)
	{
		_initatexit_m();
		FailDefaultAppDomainLoad(a);
		RegisterAtExitCallback();
		exitRegistered = 1;
		FailUnloadRegistration(a);
		FixExternalPoints fix;
		CreateFixExternalPoints(&fix);
		LiNwcLoaderRegister((sbyte*)LoaderNameAnsi, Zaldevel.StaticUtility.Extension, sLoad);
		initializedNative = true;
		startupFlag = true;
	}

	internal static bool NeedsProcessInitialization() => true;
	internal static bool NeedsAppDomainInitialization() => true;

	internal static void InitializeDefaultAppDomain()
	{
		initializedAppDomain = true;
	}

	internal static void CleanupProcess()
	{
		unsafe { RunExitCallbacks(null); }
	}

	/// <summary>
	/// Adds func to the process exit list, growing the list when it is full; 0 on success.
	/// </summary>
	internal static unsafe int _atexit_m(delegate*<void> func)
	{
		if (!TryEnterMonitor()) return -1;
		try
		{
			void** begin = (void**)DecodePointer(onexitBegin);
			void** end = (void**)DecodePointer(onexitEnd);
			ulong count = (ulong)(end - begin);
			if (count == exitListSize)
			{
				exitListSize *= 2;
				begin = (void**)Marshal.ReAllocHGlobal((IntPtr)begin, (IntPtr)(long)(exitListSize * (ulong)sizeof(void*))).ToPointer();
			}
			begin[count] = EncodePointer((void*)func);
			onexitBegin = EncodePointer(begin);
			onexitEnd = EncodePointer(begin + count + 1);
			return 0;
		}
		finally
		{
			ExitMonitor();
		}
	}

	/// <summary>
	/// Runs the process exit list from its last entry to its first, then frees it.
	/// </summary>
	internal static unsafe void _exit_callback()
	{
		if (onexitBegin == null) return;
		void** begin = (void**)DecodePointer(onexitBegin);
		void** end = (void**)DecodePointer(onexitEnd);
		onexitBegin = onexitEnd = null;
		while (--end >= begin)
			((delegate*<void>)DecodePointer(*end))();
		Marshal.FreeHGlobal((IntPtr)begin);
	}

	/// <summary>
	/// Nothing is registered for the application domain alone: its list is never set up.
	/// </summary>
	internal static void _app_exit_callback() { }

	internal static unsafe object GetLockObject()
	{
		return managedHandleSlot == null ? null : GCHandle.FromIntPtr(new IntPtr(managedHandleSlot)).Target;
	}

	internal static unsafe void ReleaseLockObject()
	{
		if (managedHandleSlot != null)
		{
			GCHandle.FromIntPtr(new IntPtr(managedHandleSlot)).Free();
			managedHandleSlot = null;
		}
	}

	internal static unsafe void StoreManagedHandleValue(object value)
	{
		managedHandleSlot = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	/// <summary>
	/// A short string lives in the buffer itself, a longer one behind the pointer.
	/// </summary>
	internal static unsafe sbyte* GetStringPointer(std.StringValue* a)
	{
		return a->_Myres >= 16 ? a->_Bx._Ptr : a->_Bx._Buf;
	}

	internal static unsafe void* AllocateLarge(ulong bytes)
	{
		return @new(bytes);
	}

	/// <summary>
	/// Destroys count elements of size bytes each, the last first.
	/// </summary>
	internal static unsafe void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
	{
		while (count-- > 0)
			destructor((byte*)ptr + count * size);
	}

	/// <summary>
	/// Opens a point-cloud file as a scene: one geometry node whose external geometry is drawn
	/// and picked through this plug-in's link.
	/// </summary>
	static unsafe bool LoadCloudWorxFile(LcNwcLoader__Handle* loaderHandle, LcNwcScene__Handle* sceneHandle, char* path)
	{
		CloudWorxProjectData* data = (CloudWorxProjectData*)@new((ulong)sizeof(CloudWorxProjectData));
		CreateCloudWorxBridge(data);
		if (!OpenCloudWorxProject(data, path))
		{
			DestroyProjectData(data, 1);
			return false;
		}

		LinkData* linkData = InitLinkData((LinkData*)@new((ulong)sizeof(LinkData)));
		linkData->project = data;
		LcNwcExternalLink link;
		link.handle = LiNwcExternalLinkCreate();
		SetExternalLinkUserData(&link, linkData);
		SetExternalLinkName(&link, (sbyte*)LoaderNameAnsi);
		LiNwcExternalLinkSetCallbacks(GetExternalLinkHandle(&link), sGeometry, sGeometrySecond, sRender, sPick);
		LcNwcLoader loader;
		WrapLoader(&loader, loaderHandle);
		AddLoaderLink(&loader, GetExternalLinkHandle(&link));

		LcNwcExternalGeometry external;
		external.handle = LiNwcExternalGeometryCreate();
		SetExternalGeometryUri(&external, path);
		SetExternalGeometryFileLoader(&external, (sbyte*)LoaderNameAnsi);
		SetExternalGeometryLinkName(&external, (sbyte*)LoaderNameAnsi);

		// The points are drawn relative to the origin offset, which the stream moves back.
		PNT3D offset = CloudworxBridge.mHandle.GetOffset();
		Geometry geometry;
		CreateGeometry(&geometry);
		LcNwcGeometryStream stream;
		WrapGeometryStream(&stream, OpenGeometryStream(&geometry));
		MultiplyStreamTranslation(&stream, offset.x, offset.y, offset.z);
		StreamExternalGeometry(&stream, GetExternalGeometryHandle(&external));
		CloseGeometryStream(&geometry, GetGeometryStreamHandle(&stream));
		LiNwcExternalGeometryDestroy(GetExternalGeometryHandle(&external));

		fixed (char* name = "Point Cloud")
			SetNodeClassName((Node*)&geometry, name, (sbyte*)LoaderNameAnsi);
		Scene scene;
		scene.handle = sceneHandle;
		SetSceneLinearUnits(&scene, LtNwcLinearUnits__tag.Meters);
		SetSceneUpVector(&scene, 0, 0, 1);
		AddSceneNode(&scene, (LcNwcNode__Handle*)GetGeometryHandle(&geometry));
		return true;
	}

	/// <summary>
	/// The link's geometry is loaded: it carries the project and the box of the visible points.
	/// </summary>
	internal static unsafe void HandleLinkGeometry(LinkData* link, LcNwcExternalGeometry__Handle* geom)
	{
		LcNwcExternalGeometry external;
		external.handle = geom;
		link->state = 1;
		SetExternalGeometryUserData(&external, link->project);
		CYBBOX box = CloudworxBridge.mHandle.GetWorldBox();
		double* min = stackalloc double[3] { box.minCorner.x, box.minCorner.y, box.minCorner.z };
		double* max = stackalloc double[3] { box.maxCorner.x, box.maxCorner.y, box.maxCorner.z };
		SetExternalGeometryBoundingBox(&external, min, max);
		SetExternalGeometryPrimitiveTypes(&external, (uint)LtNwcPrimitiveType__tag.Points);
	}

	/// <summary>
	/// The link's geometry is unloaded: the project is disconnected and its data released.
	/// </summary>
	internal static unsafe void HandleLinkGeometrySecond(LinkData* link, LcNwcExternalGeometry__Handle* geom)
	{
		if (link->state == 0) return;
		link->state = 0;
		LcNwcExternalGeometry external;
		external.handle = geom;
		DisconnectCloudWorxProject(link->project, GetExternalGeometryUri(&external));
		DestroyProjectData(link->project, 1);
	}

	/// <summary>
	/// Draws the points into the render context, seen through the host's camera.
	/// </summary>
	static unsafe void RenderLink(LcNwcExternalLink__Handle* link, LcNwcExternalGeometry__Handle* geom, LcNwcRenderContext__Handle* context)
	{
		if (CloudworxBridge.mHandle == null) return;
		SyncCamera(context);
		LcNwcRenderContext renderContext;
		WrapRenderContext(&renderContext, context);
		CloudworxBridge.mHandle.DrawPoints(new NavisDrawPoints(&renderContext));
	}
}
