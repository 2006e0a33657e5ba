/*
 * Starts the application by running the main window, frmSESealClient, on a single-threaded
 * apartment thread.
 */
using System;
using System.Windows.Forms;

namespace JhSESealClient
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：主界面 frmSESealClient。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new frmSESealClient());
        }
    }
}
