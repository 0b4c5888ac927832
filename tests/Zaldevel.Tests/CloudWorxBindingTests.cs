/*
 * Checks the marshalling helpers between managed code and the point-cloud engine: string lists
 * laid out with a zero after each string and a second zero at the end, fixed-size text buffers,
 * integers and flags read from the double slots of DCB_Data, the 8-byte argument slots of VaList,
 * and the equality and ordering of ModelItemObjectId. None of these tests uses the Host window.
 */
using System;
using System.Runtime.InteropServices;
using SelviZa.CbcIO;
using SelviZa.CloudWorx;
using Xunit;

namespace Zaldevel.Tests
{
    public class CloudWorxBindingTests
    {
        [Fact]
        public void StringArraysRoundTripThroughTheDoubleZeroLayout()
        {
            // "ab" and "c" each end in a zero, and the extra zero closes the list.
            ushort[] buffer = { 'a', 'b', 0, 'c', 0, 0 };
            // The count is 2, and the unused slots of the five-slot output stay null.
            Assert.Equal(2, CwUtil.ArrayToStringArray(buffer, 5, out string[] strs));
            Assert.Equal(new[] { "ab", "c", null, null, null }, strs);

            // The buffer is pinned so its address stays fixed while native-style readers walk it.
            GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                Assert.Equal(new[] { "ab", "c" }, CwUtil.IntPtrToStringArray(pin.AddrOfPinnedObject()));
                string[] two = new string[1];
                // With a one-slot array only the first string fits, and the returned count is 1.
                Assert.Equal(1, CwUtil.IntPtrToStringArray(pin.AddrOfPinnedObject(), two));
                Assert.Equal("ab", CwUtil.IntPtrToString(pin.AddrOfPinnedObject()));
            }
            finally { pin.Free(); }
            // A null pointer reads as an empty string.
            Assert.Equal("", CwUtil.IntPtrToString(IntPtr.Zero));
        }

        [Fact]
        public void ArrayToStringCutsLongTextWithAnEllipsis()
        {
            Assert.Equal("abc", CwUtil.ArrayToString(CwUtil.StringToArray("abc")));
            // With a limit of 10, six characters plus the three dots are kept.
            Assert.Equal("abcdef...", CwUtil.ArrayToString(CwUtil.StringToArray("abcdefghijkl"), 10));
            ushort[] small = new ushort[5];
            CwUtil.StringToArray("abcdefg", ref small);
            // A five-slot buffer takes four characters and a terminating zero.
            Assert.Equal(new ushort[] { 'a', 'b', 'c', 'd', 0 }, small);
        }

        [Fact]
        public void DcbReadersReinterpretTheDoubleSlot()
        {
            DCB_Data data = new DCB_Data { dlist = new double[16] };
            // The low 32 bits of this pattern hold 1 and the high bits hold 7. The int reader
            // returns the low half, 1, and any non-zero slot reads as true. Slot 4 is still zero,
            // so it reads as false.
            data.dlist[3] = BitConverter.Int64BitsToDouble(0x0000000700000001L);
            Assert.Equal(1, CwUtil.IntFromDcbPointer(ref data, 3));
            Assert.True(CwUtil.BoolFromDcbPointer(ref data, 3));
            Assert.False(CwUtil.BoolFromDcbPointer(ref data, 4));
            // The struct is exactly 16 doubles, 128 bytes, with no padding.
            Assert.Equal(16 * sizeof(double), Marshal.SizeOf(typeof(DCB_Data)));
        }

        [Fact]
        public void VaListBuildsOneSlotPerArgument()
        {
            // Each argument gets one 8-byte slot: the int widened to 64 bits, a pointer to the
            // string, the double's bits, and the bool as 1. The leading flag picks wide strings,
            // and the second list below shows false giving ANSI.
            using (VaList list = new VaList(true, 1010, "mail", 2.5, true))
            {
                IntPtr p = list.AddrOfPinnedObject();
                Assert.Equal(1010L, Marshal.ReadInt64(p, 0));
                Assert.Equal("mail", Marshal.PtrToStringUni(new IntPtr(Marshal.ReadInt64(p, 8))));
                Assert.Equal(2.5, BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p, 16)));
                Assert.Equal(1L, Marshal.ReadInt64(p, 24));
            }
            using (VaList ansi = new VaList(false, "x"))
                Assert.Equal("x", Marshal.PtrToStringAnsi(new IntPtr(Marshal.ReadInt64(ansi.AddrOfPinnedObject()))));
        }

        [Fact]
        public void ModelItemObjectIdComparesByFileIndexAndName()
        {
            ModelItemObjectId a = new ModelItemObjectId("f.nwd", 2, "Pipe");
            ModelItemObjectId same = new ModelItemObjectId("f.nwd", 2, "Pipe");
            Assert.True(a == same);
            Assert.Equal(a.GetHashCode(), same.GetHashCode());
            Assert.True(a != new ModelItemObjectId("f.nwd", 3, "Pipe"));
            Assert.True((ModelItemObjectId)null == null);
            Assert.False(a == null);
            // A non-null id sorts after null. Ordering compares the file name first ("f" before
            // "g"), then the index (2 after 1 even though "Pipe" comes before "Z"), then the name
            // ("Pipe" before "Q").
            Assert.Equal(1, a.CompareTo(null));
            Assert.True(a.CompareTo(new ModelItemObjectId("g.nwd", 1, "A")) < 0);
            Assert.True(a.CompareTo(new ModelItemObjectId("f.nwd", 1, "Z")) > 0);
            Assert.True(a.CompareTo(new ModelItemObjectId("f.nwd", 2, "Q")) < 0);
        }
    }
}
