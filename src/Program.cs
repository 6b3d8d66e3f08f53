using System;
using System.Windows.Forms;
using AMDER.Classes;
using System.Threading;

namespace AMDER {
	static class Program {
		/// <summary>
		/// Named mutex shared by all processes, requested as initially owned.
		/// </summary>
		private static Mutex mutex = new Mutex(true, AmderMain.APP_MUTEX_NAME);

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main() {
            // Only the first instance gets the mutex. A later one broadcasts WM_SHOWME to all
            // top-level windows and exits without opening a form.
            if (mutex.WaitOne(TimeSpan.Zero, true)) {
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new AmderMain());
            } else {
                // AmderMain was active already, use WindowMessage to find it
                NativeMethods.PostMessage(
                    (IntPtr)NativeMethods.HWND_BROADCAST,
                    NativeMethods.WM_SHOWME,
                    IntPtr.Zero,
                    IntPtr.Zero);
            }
        }
	}
}
