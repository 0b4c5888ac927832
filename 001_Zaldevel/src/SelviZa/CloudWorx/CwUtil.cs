/*
 * Wraps native entry points of CwControls.2022.dll for printing, dialogs, logging, timing, temp
 * files, paths, file selection and resource strings, and converts between managed strings and
 * zero-terminated UTF-16 buffers. Variadic printing packs a params array into a VaList, and a
 * separate non-variadic entry point is used when there are no arguments. Native calls that fill a
 * caller buffer are fronted by managed overloads that supply a 512-character StringBuilder. Calls
 * that return a wide-string pointer are copied into a managed string up to the first zero, and
 * several helpers walk lists in which each string ends in 0 and an extra 0 ends the list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
   /// <summary>
   /// Every member is static, so calls share no managed state; any state lives in the native
   /// library.
   /// </summary>
   public class CwUtil
    {
       [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int CwPrintf(String format);
       /// <summary>
       /// With no arguments the plain CwRscPrintf entry point is called. Otherwise args go into a
       /// VaList whose pinned address is passed to CwRscPrintfV, and the using block disposes the
       /// VaList as soon as that call returns.
       /// </summary>
       public static int CwRscPrintf(int rscID, params object[] args)
       {
          if (args == null || args.Length == 0)
             return CwRscPrintf_(rscID);
          using (VaList vaList = new VaList(true, args))
          {
             return CwRscPrintfV_(rscID, vaList.AddrOfPinnedObject());
          }
       }

       /// <summary>
       /// EntryPoint binds these underscore-suffixed names to the native functions, which leaves
       /// the plain names free for the managed wrappers.
       /// </summary>
       [DllImport("CwControls.2022.dll", EntryPoint = "CwRscPrintf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int CwRscPrintf_(int rscID);
       [DllImport("CwControls.2022.dll", EntryPoint = "CwRscPrintfV", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int CwRscPrintfV_(int rscID, IntPtr ap);

       [DllImport("CwControls.2022.dll", EntryPoint = "dlg_printf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int dlg_Printf(IntPtr parentWnd, int eType, String title, String message);
       /// <summary>
       /// Same split as CwRscPrintf: the non-variadic native call when args is null or empty,
       /// otherwise a VaList that lives only for the duration of the call.
       /// </summary>
       public static int dlg_rscPrintf(IntPtr parentWnd, int eType, String title, int rscID, params object[] args)
       {
          if (args == null || args.Length == 0)
             return dlg_rscPrintf_(parentWnd, eType, title, rscID);
          using (VaList vaList = new VaList(true, args))
          {
             return dlg_rscPrintfV_(parentWnd, eType, title, rscID, vaList.AddrOfPinnedObject());
          }
       }
       [DllImport("CwControls.2022.dll", EntryPoint = "dlg_rscPrintf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int dlg_rscPrintf_(IntPtr parentWnd, int eType, String title, int rscID);
       [DllImport("CwControls.2022.dll", EntryPoint = "dlg_rscPrintfV", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int dlg_rscPrintfV_(IntPtr parentWnd, int eType, String title, int rscID, IntPtr ap);

       [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int ccprintf(String format);

       [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int ccprintf2(String format);

       [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode)]
       public static extern int CwGetLogFileNames(StringBuilder currfn, StringBuilder prevfn);
       /// <summary>
       /// Both builders have capacity 512 for the native side to write into, and the native return
       /// value is passed back unchanged.
       /// </summary>
       public static int CwGetLogFileNames(out String currFn, out String prevFn)
       {
          StringBuilder currFnStr = new StringBuilder(512);
          StringBuilder prevFnStr = new StringBuilder(512);
          int rv = CwGetLogFileNames(currFnStr, prevFnStr);
          currFn = currFnStr.ToString();
          prevFn = prevFnStr.ToString();
          return rv;
       }
       [DllImport("CwControls.2022.dll", EntryPoint = "CwLogCommand", CharSet = CharSet.Unicode)]
       public static extern int LogCommand(
           int prefix,
           string command);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwLogTimeMessage", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int LogTimeMessage(String format);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwLogPrintf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int LogPrintf(String format);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwLogPrintf2", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int LogPrintf2(String format);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetCultureId")]
       public static extern int GetCultureId();

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetApplicationPath", CharSet = CharSet.Unicode)]
       public static extern IntPtr GetApplicationPath_();
       /// <summary>
       /// Treats the returned pointer as a zero-terminated UTF-16 string and copies it into a new
       /// managed string; the native buffer is not freed here.
       /// </summary>
       public static unsafe String GetApplicationPath()
       {
          IntPtr ptr = GetApplicationPath_();
          char* p = (char*)ptr.ToPointer();
          return new string(p);
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetCurrentTimeString", CharSet = CharSet.Unicode)]
       public static extern IntPtr GetCurrentTimeString_();
       /// <summary>
       /// Same pointer-to-string copy as GetApplicationPath.
       /// </summary>
       public static unsafe String GetCurrentTimeString()
       {
          IntPtr ptr = GetCurrentTimeString_();
          char* p = (char*)ptr.ToPointer();
          return new string(p);
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetCurrentDateString", CharSet = CharSet.Unicode)]
       public static extern IntPtr GetCurrentDateString_();
       /// <summary>
       /// Same pointer-to-string copy as GetApplicationPath.
       /// </summary>
       public static unsafe String GetCurrentDateString()
       {
          IntPtr ptr = GetCurrentDateString_();
          char* p = (char*)ptr.ToPointer();
          return new string(p);
       }

       /// <summary>
       /// The handle returned here is what TimeGetLapse, TimeGetLapseStr and TimeEnd take. TimeEnd
       /// receives it by ref, so the native side can change the caller's variable.
       /// </summary>
       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeStart")]
       public static extern IntPtr TimeStart();

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeGetLapse")]
       public static extern double TimeGetLapse(IntPtr ptime);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeGetLapseStr", CharSet = CharSet.Unicode)]
       public static extern IntPtr TimeGetLapseStr_(IntPtr ptime, int format);
       /// <summary>
       /// Passes format through to the native call and copies the zero-terminated result into a
       /// managed string.
       /// </summary>
       public static unsafe String TimeGetLapseStr(IntPtr ptime, int format)
       {
          IntPtr ptr = TimeGetLapseStr_(ptime, format);
          char* p = (char*)ptr.ToPointer();
          return new string(p);
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeEnd")]
       public static extern int TimeEnd(ref IntPtr ptime);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_Sleep")]
       public static extern int Sleep(int millisec);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetTempFileName", CharSet = CharSet.Unicode)]
       public static extern int GetTempFileName(String path, String prefix, StringBuilder fn);
       public static String GetTempFileName(String path, String prefix)
       {
          // The 512-character builder receives the generated name from the native call.
          StringBuilder fnStr = new StringBuilder(512);
          int rv = GetTempFileName(path, prefix, fnStr);
          return fnStr.ToString();
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetTempPath", CharSet = CharSet.Unicode)]
       public static extern int GetTempPath(StringBuilder fn,
            int maxlen);
       public static String GetTempPath()
       {
          StringBuilder pathStr = new StringBuilder(512);
          // maxlen is 512, which matches the builder's capacity.
          int rv = GetTempPath(pathStr, 512);
          return pathStr.ToString();
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_DeleteFile", CharSet = CharSet.Unicode)]
       public static extern int DeleteFile(String fn);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetRelativePath", CharSet = CharSet.Unicode)]
       public static extern int GetRelativePath(String inPath, int inIsDir, String refPath, int refIsDir, StringBuilder outPath, int maxlen);
       public static String GetRelativePath(String inPath, int inIsDir, String refPath, int refIsDir)
       {
          StringBuilder outPath = new StringBuilder(512);
          int rv = GetRelativePath(inPath, inIsDir, refPath, refIsDir, outPath, 512);
          return outPath.ToString();
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_SetWaitCursor")]
       public static extern int SetWaitCursor(int setp);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_AllocMem")]
       public static extern IntPtr AllocMem(int size);

       /// <summary>
       /// Takes the pointer by ref, so the caller's variable can be updated. It pairs with
       /// AllocMem, which StringArrayToIntPtrArray uses for each string.
       /// </summary>
       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_FreeMem")]
       public static extern void FreeMem(ref IntPtr pMemory);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_RepeatInformation", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
       public static extern int RepeatInformation(string dotcontrol, String format);

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_SelectFile", CharSet = CharSet.Unicode)]
       public static extern int SelectFile(
           [MarshalAs(UnmanagedType.LPWStr)] string title,
           [MarshalAs(UnmanagedType.LPWStr)] string filter,
           [MarshalAs(UnmanagedType.LPWStr)] string ext,
            [MarshalAs(UnmanagedType.LPWStr)][In, Out] System.Text.StringBuilder path,
           [MarshalAs(UnmanagedType.Bool)] bool forSave,
           [MarshalAs(UnmanagedType.Bool)]bool mustExist);

       /// <summary>
       /// path is read through Length, so it must not be null. A non-empty path is passed in
       /// through the [In, Out] builder, and whatever the native call leaves there is written back
       /// to path.
       /// </summary>
       public static int SelectFile(string title, string filter, string ext, ref String path, bool forSave, bool mustExist)
       {
          System.Text.StringBuilder pathStr = new System.Text.StringBuilder(512);
          if (path.Length > 0) pathStr.Append(path);
          int rv = SelectFile(title, filter, ext, pathStr, forSave, mustExist);
          path = pathStr.ToString();
          return rv;
       }

       [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_RscGetString", CharSet = CharSet.Unicode)]
       public static extern IntPtr _RscGetString(int id);

       /// <summary>
       /// Looks up a resource string by id and copies the zero-terminated native result into a
       /// managed string.
       /// </summary>
       public static unsafe String RscGetString(int id)
       {
          IntPtr ptr = _RscGetString(id);
          char* p = (char*)ptr.ToPointer();
          return new string(p);
       }

       /// <summary>
       /// Resolves the title and filter resource ids to text, then calls the native SelectFile
       /// directly with the caller's builder.
       /// </summary>
       public static int SelectFile(int title, int filter, string ext, System.Text.StringBuilder path, bool forSave, bool mustExist)
       {
          String titleStr = RscGetString(title);
          String filterStr = RscGetString(filter);
          return SelectFile(titleStr, filterStr, ext, path, forSave, mustExist);
       }

       /// <summary>
       /// Does what the ref String overload does, but first turns the title and filter resource ids
       /// into text.
       /// </summary>
       public static int SelectFile(int title, int filter, string ext, ref String path, bool forSave, bool mustExist){
          String titleStr = RscGetString(title);
          String filterStr = RscGetString(filter);
          System.Text.StringBuilder pathStr = new System.Text.StringBuilder(512);
          if (path.Length > 0) pathStr.Append(path);
          int rv = SelectFile(titleStr, filterStr, ext, pathStr, forSave, mustExist);
          path = pathStr.ToString();
          return rv;
       }

       /// <summary>
       /// Splits a list of zero-terminated strings into at most numItem entries. Each pass copies
       /// up to a 0 and skips it, and a second 0 right after ends the list early. Example:
       /// {'a',0,'b','c',0,0} with numItem 5 sets strs[0]="a" and strs[1]="bc", then returns 2.
       /// strs always has numItem slots, so the unused ones stay null.
       /// </summary>
       public static unsafe int ArrayToStringArray(ushort[] array, int numItem, out String[] strs)
       {
          strs = new String[numItem];
          int arrayLen = array.Length;
          int i = 0;
          for (int j = 0; j < numItem; j++)
          {
             StringBuilder sb = new StringBuilder(1024);
             while (array[i] != 0)
             {
                sb.Append(System.Convert.ToChar(array[i]));
                i++;
             }
             i++;
             strs[j] = sb.ToString();
             if (array[i] == 0)
                return j + 1;
          }
          return numItem;
       }

       /// <summary>
       /// Walks native memory with the same list rules as ArrayToStringArray. strs.Length caps how
       /// many strings are read, and the count actually filled is returned.
       /// </summary>
       public static unsafe int IntPtrToStringArray(IntPtr ptr, string[] strs)
       {
          short* p = (short*)ptr.ToPointer();
          int i = 0;
          int num = strs.Length;
          for (int j = 0; j < num; j++)
          {
             StringBuilder sb = new StringBuilder(128);
             while (p[i] != 0)
             {
                sb.Append((char)p[i]);
                i++;
             }
             i++;
             strs[j] = sb.ToString();
             if (p[i] == 0)
                return j + 1;
          }
          return num;
       }
       /// <summary>
       /// Reads until a string starts with 0, so an empty string ends the list and cannot appear
       /// inside it. Example: "x",0,"yz",0,0 gives {"x","yz"}, and a pointer to 0 gives an empty
       /// array.
       /// </summary>
       public static unsafe String[] IntPtrToStringArray(IntPtr ptr)
       {
          const int DFLT_NUM = 32;
          List<String> list = new List<String>(DFLT_NUM);
          short* p = (short*)ptr.ToPointer();
          int i = 0;
          while (p[i] != 0)
          {
             StringBuilder sb = new StringBuilder(128);
             while (p[i] != 0)
             {
                sb.Append((char)p[i]);
                i++;
             }
             i++;
             list.Add(sb.ToString());
          }
          return list.ToArray();
       }

       /// <summary>
       /// Copies up to the first 0 or maxLength characters, whichever comes first; a maxLength of
       /// zero or less means the whole array. The second loop moves i to the terminator, so the
       /// check below catches strings of maxLength characters or more. For those, the last four
       /// copied characters are replaced by "...". Example: "abcdefgh" with maxLength 6 copies
       /// "abcdef", i ends at 8, and the result is "ab...".
       /// </summary>
       public static String ArrayToString(ushort[] array, int maxLength = -1)
       {
          if (maxLength <= 0)
             maxLength = array.Length;
          StringBuilder sb = new StringBuilder(maxLength);
          int i = 0;
          while (i < maxLength && array[i] != 0)
          {
             sb.Append(System.Convert.ToChar(array[i]));
             i++;
          }
          while (array[i] != 0)
          {
             i++;
          }
          if (i >= maxLength)
          {
             sb.Remove(maxLength - 4, 4);
             sb.Append("...");
          }
          return sb.ToString();
       }

       /// <summary>
       /// The result has one extra slot for the terminating 0. Example: "ab" gives {97,98,0}.
       /// </summary>
       public static ushort[] StringToArray(string value)
       {
          char[] chars = value.ToCharArray();
          int length = chars.Length;
          ushort[] array = new ushort[length + 1];
          for (int i = 0; i < length; ++i)
             array[i] = chars[i];
          array[length] = 0;
          return array;
       }

       /// <summary>
       /// Copies at most array.Length-1 characters so the terminator always fits, and longer input
       /// is cut short. Example: a 4-element array and "hello" give 'h','e','l',0.
       /// </summary>
       public static void StringToArray(string value, ref ushort[] array)
       {
          char[] chars = value.ToCharArray();
          int len = Math.Min(array.Length - 1, chars.Length);
          for (int i = 0; i < len; ++i)
             array[i] = chars[i];
          array[len] = 0;
       }

       /// <summary>
       /// A zero pointer yields an empty string instead of a dereference.
       /// </summary>
       public static unsafe String IntPtrToString(IntPtr ptr)
       {
          if (ptr == System.IntPtr.Zero)
             return "";
          ushort* p = (ushort*)ptr.ToPointer();
          int i = 0;
          StringBuilder sb = new StringBuilder(128);
          while (p[i] != 0)
          {
             sb.Append(Convert.ToChar(p[i]));
             i++;
          }
          return sb.ToString();
       }

       /// <summary>
       /// Reads the bytes at the start of the double slot as a bool rather than converting the
       /// double's numeric value. fixed keeps the element in place while the pointer is read.
       /// </summary>
       public static unsafe bool BoolFromDcbPointer(ref DCB_Data cbData, int index)
       {
          fixed (double* dp = &cbData.dlist[index])
          {
             return *((bool*)dp) == true;
          }
       }

       /// <summary>
       /// Reinterprets the first four bytes of the slot as an int, so a slot holding the double 3.0
       /// would not come back as 3.
       /// </summary>
       public static unsafe int IntFromDcbPointer(ref DCB_Data cbData, int index)
       {
          fixed (double* dp = &cbData.dlist[index])
          {
             return *((int*)dp);
          }
       }

       /// <summary>
       /// Each string is copied into a native buffer of (length+1)*2 bytes from AllocMem, which
       /// holds the UTF-16 characters and a 0. Example: "ab" takes 6 bytes. The buffers are not
       /// freed here, so the caller holds them, for example until FreeMem. With trailing0 the array
       /// gets one more slot, set to a zero pointer, to mark its end.
       /// </summary>
       public static unsafe IntPtr[] StringArrayToIntPtrArray(string[] strs, bool trailing0=false)
       {
           IntPtr[] ptrs;
            if(trailing0)
                ptrs = new IntPtr[strs.Length+1];
            else
                ptrs = new IntPtr[strs.Length];
           int i = 0;
           foreach (String s in strs)
           {
               ushort* p = (ushort*)AllocMem((s.Length + 1) * 2).ToPointer();
               int k = 0;
               foreach (ushort c in s.ToCharArray())
               {
                   p[k] = c;
                   k++;
               }
               p[k] = 0;
               ptrs[i] = (IntPtr)p;
               i++;
           }
            if (trailing0)
                ptrs[strs.Length] = (IntPtr)0;
           return ptrs;
       }
   }
}
