/*
 * Declares user32 functions for calling from managed code; the combo box's WndProc uses
 * SetWindowPos to move its drop-down list.
 */
using System;
using System.Runtime.InteropServices;

internal class Module1
{
    /// <summary>
    /// Returns false on failure; with SetLastError false, Marshal.GetLastWin32Error is not reliable
    /// after these calls.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern Boolean SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, UInt32 uFlags);

    /// <summary>
    /// The W entry point is named explicitly and the string is marshaled as Unicode.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "AppendMenuW", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern Int32 AppendMenuW(Int32 hMenu, Int32 Flagsw, Int32 IDNewItem, String lpNewItem);

    [DllImport("user32.dll", EntryPoint = "GetMenuItemID", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern UInt32 GetMenuItemID(Int32 hMenu, Int32 nPos);

    [DllImport("user32.dll", EntryPoint = "GetMenuItemCount", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern Int32 GetMenuItemCount(Int32 hMenu);

    [DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern Int32 GetSystemMenu(Int32 hwnd, Int32 bRevert);
}
