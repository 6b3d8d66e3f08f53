/*
 * Declares user32 calls to register a named window message and post it.
 */
using System;
using System.Runtime.InteropServices;

namespace AMDER.Classes
{
    class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Set at type initialization; the system returns the same id to every process registering
        /// this string.
        /// </summary>
        public static readonly int WM_SHOWME =
            NativeMethods.RegisterWindowMessage("WM_SHOWME");

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);

    }
}
