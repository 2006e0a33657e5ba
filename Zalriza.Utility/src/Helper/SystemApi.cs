/*
 * Declares user32's GetDesktopWindow, which returns the desktop window handle.
 */
using System.Runtime.InteropServices;

namespace Zalriza.Utility.Helper
{
    static class SystemApi
    {
        [DllImport("user32.dll")]
        internal static extern System.IntPtr GetDesktopWindow();

    }
}
