/*
 * Win32 calls for freeing icon handles and for reading system metrics such as icon width and icon
 * spacing.
 */
using System;
using System.Runtime.InteropServices;

namespace CynoNo.Helpers
{
    public static class User32
    {
        public const int SM_CXICON = 11;
        public const int SM_CXICONSPACING = 38;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool DestroyIcon(IntPtr hIcon);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetSystemMetrics(int nIndex);
    }
}
