/*
 * Declares entry points into the native dvdlibx_x64.dll: start authoring from a script file, abort
 * it, and poll progress and status.
 */
using System;
using System.Runtime.InteropServices;

namespace Soldevik
{
  public class AuthorDvd
  {
    [DllImport("dvdlibx_x64.dll")]
    public static extern void fuAuthor_Script_VB(IntPtr hwnd, string file);
    [DllImport("dvdlibx_x64.dll")]
    public static extern void fuAbort_VB();
    [DllImport("dvdlibx_x64.dll")]
    public static extern int fuProgress();
    [DllImport("dvdlibx_x64.dll")]
    public static extern int fuStatus();
  }
}
