/*
 * Turns a file extension into an icon through shell and common-controls calls. GetIconIndex asks
 * SHGetFileInfo for the extension's index in the system image list. GetIcon then takes that index
 * and pulls an icon handle of the requested size from the list.
 */
using System;
using System.Runtime.InteropServices;

namespace CynoNo.Helpers
{
    public static class Shell32
    {
        /// <summary>
        /// Used with SHGFI_USEFILEATTRIBUTES so the shell treats the path as a normal file without
        /// touching the disk, which lets a bare extension such as ".docx" work.
        /// </summary>
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const int ILD_TRANSPARENT = 0x1;
        /// <summary>
        /// IID_IImageList, asked of SHGetImageList for the system image list.
        /// </summary>
        private static readonly Guid IID_IImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");

        /// <summary>
        /// The field order and the fixed 260- and 80-character buffers must match the native
        /// structure, or SHGetFileInfo misreads it or writes past it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [Flags]
        public enum SHGFI : uint
        {
            /// <summary>
            /// This flag is zero, so large icons are the default whenever SHGFI_SMALLICON is
            /// absent.
            /// </summary>
            SHGFI_LARGEICON = 0x000000000,
            SHGFI_SMALLICON = 0x000000001,
            SHGFI_USEFILEATTRIBUTES = 0x000000010,
            SHGFI_ICON = 0x000000100,
            SHGFI_SYSICONINDEX = 0x000004000
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// SHGetImageList is exported by ordinal only. The list it gives can be used as a
        /// HIMAGELIST handle.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#727")]
        private static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

        [DllImport("comctl32.dll", SetLastError = true)]
        private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

        public static int GetIconIndex(string extension)
        {
            var shellInfo = new SHFILEINFO();
            SHGetFileInfo(extension, FILE_ATTRIBUTE_NORMAL, ref shellInfo, (uint)Marshal.SizeOf(shellInfo),
                (uint)(SHGFI.SHGFI_SYSICONINDEX | SHGFI.SHGFI_USEFILEATTRIBUTES));
            // The return value of SHGetFileInfo is not checked; on failure iIcon stays 0.
            return shellInfo.iIcon;
        }

        /// <summary>
        /// The returned icon handle must be released with User32.DestroyIcon.
        /// </summary>
        public static IntPtr GetIcon(int index, int size)
        {
            // A local copy is needed because a static readonly field cannot be passed by ref.
            Guid iid = IID_IImageList;
            SHGetImageList(size, ref iid, out IntPtr imageList);
            return ImageList_GetIcon(imageList, index, ILD_TRANSPARENT);
        }
    }
}
