/*
 * Declares Windows constants and P/Invoke entry points from user32 and kernel32. They cover
 * posting window messages, showing scroll bars, loading a DLL, resolving its exports, freeing it
 * again, and formatting system error text.
 */
using System;
using System.Runtime.InteropServices;

namespace IxriVia.Win32
{
    /// <summary>
    /// Win32 API declares
    /// </summary>
    public static class Win32API
    {
        // window messages
        public const int WM_NCCALCSIZE = 0x0083;
        /// <summary>
        /// For this message, wParam carries one of the SC_ command values below.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;

        // window parameters
        public const int SC_MINIMIZE = 0xF020;
        public const int SC_MAXIMIZE = 0xF030;
        public const int SC_RESTORE = 0xF120;
        public const int SC_NEXTWINDOW = 0xF040;
        public const int SC_PREVWINDOW = 0xF050;

        // ShowScrollBar
        public const int SB_BOTH = 0x3;

        #region PostMessage
        /// <summary>
        /// PostMessage queues the message and returns without waiting for it to be handled. Nonzero
        /// means success.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = false)]
        public static extern int PostMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// With SB_BOTH, this shows or hides both the horizontal and vertical scroll bars.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
        public static extern int ShowScrollBar(IntPtr hWnd, int wBar, int bShow);

        #endregion

        #region LoadLibrary/FreeLibrary/GetProcAddress/FormatMessage
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a zero handle
        /// comes back.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string LibFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// kernel32 exports only an ANSI GetProcAddress. With no CharSet, the name is marshaled as
        /// ANSI, which matches it.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string ProcName);

        /*
         FormatMessage flags
        */
        public const uint FORMAT_MESSAGE_FROM_HMODULE = 0x00000800;
        /// <summary>
        /// With this flag the system allocates MsgBuffer itself, and the caller must release it
        /// with LocalFree.
        /// </summary>
        public const uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        public const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        public const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

        /// <summary>
        /// This binds the wide-character export, so MsgBuffer holds UTF-16 text, readable with
        /// Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FormatMessageW")]
        public static extern int FormatMessage(
            uint dwFormatFlags,
            IntPtr lpSource,
            int dwMessageId,
            int dwLanguageId,
            out IntPtr MsgBuffer,
            int nSize,
            IntPtr Arguments);

        #endregion

    }
}
