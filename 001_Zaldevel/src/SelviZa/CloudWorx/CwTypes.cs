//
// Value types and delegates of the CloudWorx C interface, laid out as the native side reads them.
//

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PNT3D
    {
        public double x;
        public double y;
        public double z;
        public PNT3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static PNT3D operator -(PNT3D p)
        {
            return new PNT3D(-p.x, -p.y, -p.z);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PNT2D
    {
        public double x;
        public double y;
        public PNT2D(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUA4D
    {
        public double a, b, c, d;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SCyVec3Dbl
    {
        public double x, y, z;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CYBBOX
    {
        public PNT3D minCorner;
        public PNT3D maxCorner;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CYRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Rigid body transform: a row-major 3x3 rotation followed by the translation.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct SCyRgdBdyTxf
    {
        public fixed double rotation[9];
        public fixed double translation[3];
        /// <summary>
        /// init 0 gives the identity transform.
        /// </summary>
        public SCyRgdBdyTxf(int init)
        {
            for (int i = 0; i < 9; i++)
                rotation[i] = (init == 0 && i % 4 == 0) ? 1.0 : 0.0;
            for (int i = 0; i < 3; i++)
                translation[i] = 0.0;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CYPICKPNT
    {
        public int hasPick;
        public PNT3D point;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CYUPDATEVIEW
    {
        public int view;
        public int hWnd;
        public int bkColor;
        public PNT3D position;
        public PNT3D target;
        public PNT3D upVec;
        public double angle;
        public double nearCP;
        public double farCP;
        public CYRECT window;
        public PNT2D ll;
        public PNT2D ur;
        public int yup;
        public uint perspective;
        public uint clipNear;
        public uint clipFar;
        public int scalePolicy;
        public int panoImage;
        public int bmpFormat;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CYPROJECTION { }

    /// <summary>
    /// Payload of a document callback: the values of the event, in the order each event type
    /// defines.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DCB_Data
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public double[] dlist;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int DocumentCallback(int cbType, ref DCB_Data cbData);

    public enum ImagePixelType { }

    // Structs that only appear in signatures of entry points this project never calls.
    [StructLayout(LayoutKind.Sequential)] public struct CYASSET { }
    [StructLayout(LayoutKind.Sequential)] public struct CYCOLORMAP { }
    [StructLayout(LayoutKind.Sequential)] public struct CYDBINFOREF { }
    [StructLayout(LayoutKind.Sequential)] public struct CYGEOTAG { }
    [StructLayout(LayoutKind.Sequential)] public struct CYMODELINFO { }
    [StructLayout(LayoutKind.Sequential)] public struct CYMODELNODEINFO { }
    [StructLayout(LayoutKind.Sequential)] public struct CYMSVIEWREF { }
    [StructLayout(LayoutKind.Sequential)] public struct CYSETUPCAMERAINFO { }
    [StructLayout(LayoutKind.Sequential)] public struct CYSETUPINFO { }
    [StructLayout(LayoutKind.Sequential)] public struct CYTARGETINFO { }
    [StructLayout(LayoutKind.Sequential)] public struct CYTRAJECTORYINFO { }
    [StructLayout(LayoutKind.Sequential)] public struct CYTRAJECTORYVERTEX { }

    /// <summary>
    /// A C va_list as the native side walks it: one 8-byte slot per argument. Integers are
    /// widened, floats and doubles stored as doubles, strings copied to native memory (UTF-16 when
    /// unicode, else ANSI) and passed by pointer. The slots stay pinned until Dispose, which also
    /// frees the strings.
    /// </summary>
    public class VaList : IDisposable
    {
        private readonly long[] mSlots;
        private readonly List<IntPtr> mStrings = new List<IntPtr>();
        private GCHandle mHandle;

        public VaList(bool unicode, params object[] args)
        {
            mSlots = new long[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object arg = args[i];
                if (arg is string)
                {
                    IntPtr str = unicode ? Marshal.StringToHGlobalUni((string)arg) : Marshal.StringToHGlobalAnsi((string)arg);
                    mStrings.Add(str);
                    mSlots[i] = str.ToInt64();
                }
                else if (arg is double || arg is float)
                    mSlots[i] = BitConverter.DoubleToInt64Bits(Convert.ToDouble(arg));
                else if (arg is IntPtr)
                    mSlots[i] = ((IntPtr)arg).ToInt64();
                else if (arg is bool)
                    mSlots[i] = (bool)arg ? 1 : 0;
                else
                    mSlots[i] = Convert.ToInt64(arg);
            }
            mHandle = GCHandle.Alloc(mSlots, GCHandleType.Pinned);
        }

        public IntPtr AddrOfPinnedObject()
        {
            return mHandle.AddrOfPinnedObject();
        }

        public void Dispose()
        {
            if (mHandle.IsAllocated)
                mHandle.Free();
            foreach (IntPtr str in mStrings)
                Marshal.FreeHGlobal(str);
            mStrings.Clear();
        }
    }
}
