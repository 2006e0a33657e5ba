/*
 * Starts the application with the SESealClient form as the main window. STAThread gives the UI
 * thread the single-threaded apartment that Windows Forms needs.
 */
using System;
using System.Windows.Forms;

namespace SESealClient
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：Zalriza.SESeal 的主界面 SESealClient。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Zalriza.SESeal.SESealClient());
        }
    }
}
