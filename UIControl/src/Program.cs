using System;
using System.Threading;
using System.Windows.Forms;
using ComicDown.Model;

namespace UIControl
{
    static class Program
    {
        /// <summary>
        /// Applies the saved proxy choice (0: the system's, 1: none, 2: the given server), sends
        /// unhandled errors to the program's error log and runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += (o, e) => SaveError(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (o, e) => SaveError(e.ExceptionObject as Exception);
            Settings.ApplyProxy();
            var form = new ComicMainForm();
            // Mono marks the thread that owns a window only once its handle exists, and
            // OnLoad's workers Invoke on the form; so the handle is made before it is shown.
            IntPtr handle = form.Handle;
            Application.Run(form);
        }

        static void SaveError(Exception e)
        {
            if (e == null) return;
            Log.Add(e);
            Log.SaveLocal(e);
        }
    }
}
