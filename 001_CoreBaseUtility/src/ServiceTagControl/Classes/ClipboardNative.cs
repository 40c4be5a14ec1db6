/*
 * Puts a string on the Windows clipboard as Unicode text through user32 calls: open with no owner
 * window, hand over an unmanaged copy of the string, then close.
 */
namespace CoreBaseUtility.ServiceTagControl.Classes
{
    using System;
    using System.Runtime.InteropServices;

    public static class ClipboardNative
    {
        private const uint CF_UNICODETEXT = 13u;

        [DllImport("user32.dll")]
        static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        static extern bool CloseClipboard();

        [DllImport("user32.dll")]
        static extern bool SetClipboardData(uint uFormat, IntPtr data);

        public static bool CopyTextToClipboard(String text)
        {
            // Returns false without writing anything if the clipboard cannot be opened.
            if (!OpenClipboard(IntPtr.Zero))
            {
                return false;
            }

            var hGlobal = Marshal.StringToHGlobalUni(text);
            SetClipboardData(CF_UNICODETEXT, hGlobal);
            CloseClipboard();
            return true;
        }
    }
}
