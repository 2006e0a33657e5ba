// Example host of the SESealClientOcx control. In a browser a page loads the control by its ProgId and calls
// ISESealClient from script; here a form holds the control and the method named on the command line is called
// with the arguments that follow it, as script calls it by name, and its result is printed.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SESealClientOcx;

namespace SESealClientHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            MethodInfo method = args.Length == 0 ? null : typeof(ISESealClient).GetMethods()
                .FirstOrDefault(m => m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
            if (method == null)
            {
                Console.Error.WriteLine("usage: SESealClientHost <ISESealClient method> [arguments...]");
                return 2;
            }
            object[] values = method.GetParameters()
                .Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType)).ToArray();

            Form page = new Form { Text = "SESealClientHost" };
            SESealControl control = new SESealControl();
            page.Controls.Add(control);
            page.Shown += (s, e) =>
            {
                Console.WriteLine(method.Invoke(control, values));
                page.Close();
            };
            Application.Run(page);
            return 0;
        }
    }
}
