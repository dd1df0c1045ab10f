/*
 * Declares a sequential tree-view item record and a user32 SendMessage import that takes it by
 * reference. Its fields follow the Win32 TVITEM order, and CharSet.Auto picks the character width
 * used to marshal the text pointer.
 */
#region Win32
internal struct Win32
{
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    public struct TVITEM_X
    {
        public int mask;
        public global::System.IntPtr hItem;
        public int state;
        public int stateMask;
        public string lpszText;
        public int cchTextMax;
        public int iImage;
        public int iSelectedImage;
        public int cChildren;
        public global::System.IntPtr lParam;
    }

    /// <summary>
    /// Passing the struct by ref marshals it to native memory for the call and copies it back
    /// afterward, so values written by the target window return to the caller.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.ForwardRef)]
    public static extern global::System.IntPtr SendMessage(global::System.IntPtr hWnd, int msg, int wParam, ref TVITEM_X lparam);
}
#endregion
