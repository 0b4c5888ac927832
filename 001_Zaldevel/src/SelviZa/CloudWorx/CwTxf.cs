/*
 * Static P/Invoke bindings that pass SCyRgdBdyTxf values by reference to native functions for
 * multiplying, inverting, transforming and rotating.
 */
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    public class CwTxf
    {
        [DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Multiply")]
        public static extern int Multiply(ref SCyRgdBdyTxf A, ref SCyRgdBdyTxf B);

        [DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Invert")]
        public static extern int Invert(ref SCyRgdBdyTxf A);

        /// <summary>
        /// The [In, Out] array is copied to native memory and back, so the native call can write
        /// results into the caller's SCyVec3Dbl array; nv gives the element count.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Transform")]
        public static extern int Transform(ref SCyRgdBdyTxf A, [In, Out] SCyVec3Dbl[] pnts, int nv);

        [DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Rotate")]
        public static extern int Rotate(ref SCyRgdBdyTxf A, [In, Out] SCyVec3Dbl[] pnts, int nv);
    }
}
