/*
 * Gets shell icons for file extensions at chosen sizes, and reads the system's default icon width
 * and spacing. Each icon method copies the native icon into a managed Icon and then destroys the
 * native handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CynoNo.Helpers
{
    public static class ShellFileIcons
    {
        public enum IconSize
        {
            Large = 0,
            Small = 1,
            ExtraLarge = 2,
            SysSmall = 3,
            Jumbo = 4
        }

        public static Icon GetIconForExtension(string extension, Shell32.SHGFI iconSize)
        {
            var shellInfo = new Shell32.SHFILEINFO();

            Shell32.SHGetFileInfo(extension, 0, ref shellInfo, (uint)Marshal.SizeOf(shellInfo),
                (uint)(Shell32.SHGFI.SHGFI_ICON | Shell32.SHGFI.SHGFI_USEFILEATTRIBUTES | iconSize));

            // Icon.FromHandle does not own the handle, so the clone keeps the image valid after
            // DestroyIcon frees the handle below.
            var icon = (Icon)Icon.FromHandle(shellInfo.hIcon).Clone();

            User32.DestroyIcon(shellInfo.hIcon);

            return icon;
        }

        public static Icon GetHighResolutionIconForExtension(string extension, IconSize iconSize)
        {
            var hi = Shell32.GetIcon(Shell32.GetIconIndex(extension), (int)iconSize);

            var icon = (Icon)Icon.FromHandle(hi).Clone();

            User32.DestroyIcon(hi);

            return icon;
        }


        /// <summary>
        /// Both methods return system metrics in pixels: the default icon width and the horizontal
        /// spacing of large-icon cells.
        /// </summary>
        public static int GetDefaultIconWidth()
        {
            return User32.GetSystemMetrics(User32.SM_CXICON);
        }

        public static int GetDefaultIconSpacing()
        {
            return User32.GetSystemMetrics(User32.SM_CXICONSPACING);
        }
    }
}
