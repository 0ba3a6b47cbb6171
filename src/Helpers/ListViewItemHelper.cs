/*
 * Reads and sets a list view's icon spacing by sending Win32 list-view messages, with width and
 * height in the two 16-bit halves of one value.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CynoNo.Helpers
{
    public class ListViewItemHelper
    {
        private const int LVM_FIRST = 0x1000;
        private const int LVM_GETITEMSPACING = LVM_FIRST + 51;
        private const int LVM_SETICONSPACING = LVM_FIRST + 53;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static int MakeLong(int lowPart, int highPart)
        {
            // Width goes in the low word and height in the high word, so 80 and 90 give 80 | (90
            // << 16) = 5898320.
            return (int)(((ushort)lowPart) | (uint)(highPart << 16));
        }

        public static Size GetSpacing(ListView listview)
        {
            int retVal = SendMessage(listview.Handle, LVM_GETITEMSPACING, IntPtr.Zero, IntPtr.Zero);
            // Unpacks the reply the same way: the low word is the width and the high word is the
            // height.
            return new Size(retVal & 0xFFFF, retVal >> 16);
        }

        public static void SetSpacing(ListView listview, Size spacing)
        {
            SendMessage(listview.Handle, LVM_SETICONSPACING, IntPtr.Zero, new IntPtr(MakeLong(spacing.Width, spacing.Height)));
        }
    }
}
