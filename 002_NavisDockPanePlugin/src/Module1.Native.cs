// Native types of the decompiled C++/CLI half (Module1): the loader API's opaque handles and
// the one-handle wrappers around them, the plug-in's own native structs, the C++ library and
// runtime start-up types, in the plainest form the code needs.
using System;
using System.Runtime.InteropServices;

// Opaque handles of the host's native loader API, used only as pointers.
internal struct LcNwcAttribute__Handle { }
internal struct LcNwcAutodeskAssetData__Handle { }
internal struct LcNwcBRepEntity__Handle { }
internal struct LcNwcCommonLight__Handle { }
internal struct LcNwcCurve2d__Handle { }
internal struct LcNwcCurve__Handle { }
internal struct LcNwcData__Handle { }
internal struct LcNwcExternalGeometry__Handle { }
internal struct LcNwcExternalLink__Handle { }
internal struct LcNwcGeneratePrimitivesContext__Handle { }
internal struct LcNwcGeomStream__Handle { }
internal struct LcNwcGeometry__Handle { }
internal struct LcNwcGridLevel__Handle { }
internal struct LcNwcGridLine__Handle { }
internal struct LcNwcGridSystem__Handle { }
internal struct LcNwcGuid__Handle { }
internal struct LcNwcImageHeader__Handle { }
internal struct LcNwcLoader__Handle { }
internal struct LcNwcNode__Handle { }
internal struct LcNwcOptionSet__Handle { }
internal struct LcNwcPickContext__Handle { }
internal struct LcNwcPlotArcSegment__Handle { }
internal struct LcNwcPlotCanvasStyle__Handle { }
internal struct LcNwcPlotCircleSegment__Handle { }
internal struct LcNwcPlotEllipseSegment__Handle { }
internal struct LcNwcPlotEmbeddedFont__Handle { }
internal struct LcNwcPlotFontStyle__Handle { }
internal struct LcNwcPlotPaperStyle__Handle { }
internal struct LcNwcPlotPathFigureStyle__Handle { }
internal struct LcNwcPlotPathStreamStyle__Handle { }
internal struct LcNwcPlotPathStyle__Handle { }
internal struct LcNwcPlotStroke__Handle { }
internal struct LcNwcPlotTextStyle__Handle { }
internal struct LcNwcPlotViewportStyle__Handle { }
internal struct LcNwcPresenterData__Handle { }
internal struct LcNwcProgress__Handle { }
internal struct LcNwcRenderContext__Handle { }
internal struct LcNwcScene__Handle { }
internal struct LcNwcSchemaBuilder__Handle { }
internal struct LcNwcSchemaField__Handle { }
internal struct LcNwcSurface__Handle { }
internal struct LcNwcTextStyle__Handle { }
internal struct LtNwcPlotBrush__Handle { }

// Wrappers holding one handle.
internal unsafe struct LcNwcAttribute { public void* handle; }
internal unsafe struct LcNwcAutodeskAssetData { public void* handle; }
internal unsafe struct LcNwcBRepEntity { public void* handle; }
internal unsafe struct LcNwcCommonLight { public void* handle; }
internal unsafe struct LcNwcCurve2d { public void* handle; }
internal unsafe struct LcNwcExternalGeometry { public void* handle; }
internal unsafe struct LcNwcExternalLink { public void* handle; }
internal unsafe struct LcNwcGeneratePrimitivesContext { public void* handle; }
internal unsafe struct LcNwcGeometryStream { public void* handle; }
internal unsafe struct LcNwcGridLine { public void* handle; }
internal unsafe struct LcNwcImageHeader { public void* handle; }
internal unsafe struct LcNwcLoader { public void* handle; }
internal unsafe struct LcNwcOptionSet { public void* handle; }
internal unsafe struct LcNwcPickContext { public void* handle; }
internal unsafe struct LcNwcPlotArcSegment { public void* handle; }
internal unsafe struct LcNwcPlotCanvasStyle { public void* handle; }
internal unsafe struct LcNwcPlotCircleSegment { public void* handle; }
internal unsafe struct LcNwcPlotEllipseSegment { public void* handle; }
internal unsafe struct LcNwcPlotEmbeddedFont { public void* handle; }
internal unsafe struct LcNwcPlotFontStyle { public void* handle; }
internal unsafe struct LcNwcPlotPaperStyle { public void* handle; }
internal unsafe struct LcNwcPlotPathFigureStyle { public void* handle; }
internal unsafe struct LcNwcPlotPathStreamStyle { public void* handle; }
internal unsafe struct LcNwcPlotPathStyle { public void* handle; }
internal unsafe struct LcNwcPlotStroke { public void* handle; }
internal unsafe struct LcNwcPlotTextStyle { public void* handle; }
internal unsafe struct LcNwcPlotViewportStyle { public void* handle; }
internal unsafe struct LcNwcPresenterData { public void* handle; }
internal unsafe struct LcNwcProgress { public void* handle; }
internal unsafe struct LcNwcRenderContext { public void* handle; }
internal unsafe struct LcNwcSchemaBuilder { public void* handle; }
internal unsafe struct LcNwcSchemaField { public void* handle; }
internal unsafe struct LcNwcSurface { public void* handle; }
internal unsafe struct LcNwcTextStyle { public void* handle; }
internal unsafe struct Curve { public void* handle; }
internal unsafe struct DataBlock { public void* handle; }
internal unsafe struct Geometry { public void* handle; }
internal unsafe struct GridLevel { public void* handle; }
internal unsafe struct GridSystem { public void* handle; }
internal unsafe struct GuidValue { public void* handle; }
internal unsafe struct Node { public void* handle; }
internal unsafe struct PlotBrush { public void* handle; }
internal unsafe struct Scene { public void* handle; }
internal unsafe struct Schema { public void* handle; }

internal enum LtNwcLinearUnits__tag { Meters = 0, Centimeters, Millimeters, Feet, Inches }
internal enum LtNwcPrimitiveType__tag { Points = 1, Lines = 2, Triangles = 4 }
internal enum LtNwcXRefStatus__tag { Resolved = 0, NotFound = 1 }

/// <summary>
/// Per-file data of the point-cloud loader.
/// </summary>
internal struct CloudWorxProjectData { public int state; }

/// <summary>
/// User data of an external link; the first int is zeroed by InitLinkData.
/// </summary>
internal unsafe struct LinkData { public int state; public CloudWorxProjectData* project; }

/// <summary>
/// Constructing it runs the points fix; it holds no state.
/// </summary>
internal struct FixExternalPoints { }

internal struct HWND__ { }
internal struct _EXCEPTION_POINTERS { }
internal struct __std_exception_data { }
internal struct _s__ThrowInfo { }

namespace std
{
	internal struct AllocatorTag { }
	internal struct CharAllocator { }
	internal unsafe struct StringValue
	{
		public _Bxty _Bx;
		public ulong _Mysize;
		public ulong _Myres;
		[StructLayout(LayoutKind.Explicit)]
		internal unsafe struct _Bxty
		{
			[FieldOffset(0)] public fixed sbyte _Buf[16];
			[FieldOffset(0)] public sbyte* _Ptr;
		}
	}
	internal struct CharString { public StringValue _Mypair; }
	internal struct StringPair { public StringValue _Myval2; }
	internal struct _Container_base0 { }
	internal struct _Fake_allocator { }
	internal struct _Fake_proxy_ptr_impl { }
	internal unsafe struct _Iterator_base12 { public void* _Myproxy; }
	internal unsafe struct exception_ptr { public void* _Data1; public void* _Data2; }
}

namespace CrtImplementationDetails
{
	internal enum Progress { NotStarted = 0, Started = 1, Finished = 2 }
	internal enum __scrt_native_startup_state { uninitialized = 0, initializing = 1, initialized = 2 }

	/// <summary>
	/// Holds the GC handle of the load-failure message while the module starts.
	/// </summary>
	internal unsafe struct LanguageSupport { public void* message; }
	internal unsafe struct GcStringRoot { public void* handle; }
	internal struct ExitCaller { }
	internal class ThisModule { }
	internal static class ClrPlacementNew { internal struct __clr_placement_new_t { } }
	internal static class ClrPlacementNewAlt { internal struct __clr_placement_new_t { } }

	internal class ModuleLoadException : Exception
	{
		public ModuleLoadException(string message) : base(message) { }
		public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
	}

	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		public Exception NestedException { get; }
		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}
	}

	/// <summary>
	/// Runs the module's unload handlers when the application domain goes away.
	/// </summary>
	internal static class ModuleUninitializer
	{
		internal static class _ModuleUninitializer
		{
			internal static void AddHandler(EventHandler handler)
			{
				AppDomain.CurrentDomain.DomainUnload += handler;
				AppDomain.CurrentDomain.ProcessExit += handler;
			}
		}
	}
}
