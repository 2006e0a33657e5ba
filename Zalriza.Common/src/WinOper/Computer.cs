using Microsoft.Win32;

namespace Zalriza.Common.WinOper
{
    public class Computer
    {
        /// <summary>
        /// True when the COM class is registered (HKEY_CLASSES_ROOT\CLSID\{clsid}).
        /// </summary>
        public static bool CheckRegistredOcx(string clsid)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("CLSID\\{" + clsid + "}"))
            {
                return key != null;
            }
        }
    }
}
