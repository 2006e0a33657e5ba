/*
 * Declares two stdcall entry points in HWControl.dll that take a parent window, pen width and pen
 * colour. They return an int and fill in a bitmap buffer pointer and a Rect by reference.
 * AddHandWritePop also takes a page mode and window width and height.
 */
using System.Runtime.InteropServices;

namespace Zalriza.Utility.Helper
{
    [ComVisible(false)]
    static class HwControlApi
    {
        [DllImport("HWControl.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddHandWrite(System.IntPtr hParentWindow, int penWidth,
            int penColor, ref System.IntPtr bitmapBuffer, ref Rect rect);

        [DllImport("HWControl.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddHandWritePop(System.IntPtr hParentWindow, int penWidth,
            int penColor, int pageMode, int windowWidth, int windowHeight, ref System.IntPtr bitmapBuffer, ref Rect rect);

    }

    [ComVisible(false)]
    [StructLayout(LayoutKind.Explicit)]
    struct Rect
    {
        /// <summary>
        /// Explicit 4-byte offsets give the 16-byte Win32 RECT layout of left, top, right, bottom.
        /// </summary>
        [FieldOffset(0)]
        public int Left;
        [FieldOffset(4)]
        public int Top;
        [FieldOffset(8)]
        public int Right;
        [FieldOffset(12)]
        public int Bottom;
    }
}
