/*
 * Wraps message boxes and file path handling for the add-in. Two native functions are declared:
 * SHMessageBoxCheck from shlwapi, which shows an info box the user can turn off, and
 * GetShortPathName from kernel32. GetShortPath wraps GetShortPathName, and OfficePath uses it to
 * fit long paths under a per-application length limit. ValidatePathLength applies general path
 * limits and then OfficePath, signalling failure only by exception. NormalizePath and the two
 * Equate methods compare full paths or single names without regard to case.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CynoNo.Domain.Enums;

namespace CynoNo.Helpers
{
    public class DialogHelper
    {
        [DllImport(@"shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int SHMessageBoxCheck
            (
            [In] IntPtr hwnd,
            [In] string pszText,
            [In] string pszTitle,
            [In] MessageBoxCheckFlags uType,
            [In] int iDefault,
            [In] string pszRegVal);

        public enum MessageBoxCheckFlags : uint
        {
            MB_OK = 0x00000000,
            MB_OKCANCEL = 0x00000001,
            MB_YESNO = 0x00000004,
            MB_ICONHAND = 0x00000010,
            MB_ICONQUESTION = 0x00000020,
            MB_ICONEXCLAMATION = 0x00000030,
            MB_ICONINFORMATION = 0x00000040
        }

        /// <summary>
        /// This is the capacity given both to the StringBuilder and to the native call as the
        /// buffer length.
        /// </summary>
        private const int MAX_PATH = 255;
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
		    string path,
            [MarshalAs(UnmanagedType.LPTStr)]
		    StringBuilder shortPath,
            int shortPathLength
            );

        public static string GetShortPath(string path)
        {
            // The native call fills the builder in place. A short form can only be produced for a
            // path that exists on disk, which is why OfficePath creates the directory first. When
            // the call fails or the short form does not fit, the path is returned unchanged.
            StringBuilder shortPath = new StringBuilder(MAX_PATH);
            int length = GetShortPathName(path, shortPath, MAX_PATH);
            return length > 0 && length < MAX_PATH ? shortPath.ToString() : path;
        }

        /// <summary>
        /// Returns the normalized version of the given path.
        /// In the normalized path:
        /// - all letters are upper case, no matter if they are
        /// part of a directory name or a file name
        /// - Any alternate directory separator characters are converted
        /// to the regular directory separator character
        /// - Any terminating directory separator character is removed
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string NormalizePath(string path)
        {
            // For example, "c:/Docs/A.docx/" becomes "c:\Docs\A.docx\" after the full-path and Uri
            // round trip, and then "C:\DOCS\A.DOCX" after trimming and upper-casing.
            return Path.GetFullPath(new Uri(Path.GetFullPath(path)).LocalPath)
                .TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar })
                .ToUpperInvariant();
        }

        public static bool EquatePathNames(string path1, string path2)
        {
            path1 = NormalizePath(path1);
            path2 = NormalizePath(path2);
            // Both sides are normalized before an ordinal comparison, so "c:\a\" and "C:/A"
            // compare equal.
            return path1.Equals(path2);
        }

        public static bool EquatePathComponent(string component1, string component2)
        {
            // No normalization is applied here, so only letter case is ignored and separators
            // still have to match.
            return component1.Equals(component2, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string OfficePath(string filePathname, ApplicationTypes applicationType)
        {
            // Excel gets the lower limit, 218, and every other application type gets 242.
            int maxPath = CheckingHelper.IsExcel(applicationType) ? 218 : 242;

            if (filePathname.Length <= maxPath)
            {
                return filePathname;
            }
            else
            {
                // For a longer path, the directory is created if needed and replaced by its short
                // form, and the original file name is appended. For example, a 230-character Excel
                // path whose short form has 150 characters returns the short form, while one still
                // over 218 throws.
                string path = Path.GetDirectoryName(filePathname);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string shortPath = GetShortPath(path);

                string shortFilePathname = shortPath + Path.DirectorySeparatorChar + Path.GetFileName(filePathname);

                if (shortFilePathname.Length > maxPath)
                {
                    throw new PathTooLongException();
                }
                return shortFilePathname;
            }
        }

        public static void ValidatePathLength(string filePathname, ApplicationTypes applicationType)
        {
            // The check throws when the directory length plus one reaches 248 or the whole path
            // reaches 260. A 247-character directory already fails.
            if ((Path.GetDirectoryName(filePathname).Length + 1 >= 248) || (filePathname.Length >= 260))
            {
                throw new PathTooLongException();
            }

            // The result is discarded, so this call only adds OfficePath's length check. It can
            // also create the directory as a side effect.
            OfficePath(filePathname, applicationType);
        }

        public static void ShowErrorMessage(string message)
        {
            // A new TopMost owner form keeps the box in front of other windows.
            using (Form owner = new Form() { TopMost = true })
            {
                MessageBox.Show(owner, message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void ShowInfoMessage(string message, string caption = "Info")
        {
            using (Form owner = new Form() { TopMost = true })
            {
                MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public static void ShowInfoMessageBoxCheck(string message, string caption = "Info")
        {
            try
            {
                // The last argument names the registry value that stores the user's "don't show
                // again" choice, so once it is set, later calls return without showing anything.
                // Any native failure is swallowed so the notice never interrupts the caller.
                SHMessageBoxCheck(IntPtr.Zero, message, caption, MessageBoxCheckFlags.MB_ICONINFORMATION, 0, "{53C85A3C-F16F-4A82-A867-03F4DAA35CBA}.FentaVik.SavedSuccessfully");
            }
            catch (Exception)
            {
            }
        }
    }
}
