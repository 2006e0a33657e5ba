using System;
using System.Windows.Forms;

namespace TestNet
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：PDF签章测试窗口 Form1。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}

// Form1 imports this namespace and uses no type from it: it is declared here, where it is imported.
namespace Zalriza.SESeal.pkcs
{
}
