/*
 * Wraps one native library handle: LoadDll opens it, Function resolves an export into a delegate,
 * and each skf_ method calls through that delegate. LoadDll releases any earlier library first, so
 * an instance holds at most one library. Exports are looked up on every call. When nothing is
 * loaded or the export is missing, the wrapper returns SAR_FAIL instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zalriza.Common.gm
{
    /// <summary>
    /// An SKF (GM/T 0016) USB-key library loaded at run time by path: LoadLibrary on Windows, dlopen on Linux,
    /// where a "X.dll" path also finds "libX.so" beside it, as Mono does for DllImport.
    /// </summary>
    public class UkeyOper
    {
        private const int SAR_FAIL = 0x0A000001;

        /// <summary>
        /// Winapi means stdcall on Windows and the platform default elsewhere.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        private delegate int SKF_EnumDev(bool bPresent, byte[] szNameList, ref uint pulSize);
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        private delegate int SKF_WaitForDevEvent(byte[] szDevName, ref uint pulDevNameLen, ref uint pulEvent);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string path);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr module);
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string path, int flags);
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr handle, string name);
        [DllImport("libdl.so.2")]
        private static extern int dlclose(IntPtr handle);

        /// <summary>
        /// Selects kernel32 or libdl; imports are bound only when first called, so the other
        /// platform's library need not exist.
        /// </summary>
        private static readonly bool IsUnix = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
        private IntPtr hModule = IntPtr.Zero;

        public void LoadDll(string path)
        {
            UnLoadDll();
            if (!IsUnix)
            {
                hModule = LoadLibrary(path);
                return;
            }
            // Flag 2 is RTLD_NOW, which resolves all symbols at load time.
            hModule = dlopen(path, 2);
            if (hModule == IntPtr.Zero && path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                // E.g. /opt/key/Skf.dll falls back to /opt/key/libSkf.so; a bare name combines
                // with "" and is searched by dlopen's usual rules.
                string lib = "lib" + Path.GetFileNameWithoutExtension(path) + ".so";
                hModule = dlopen(Path.Combine(Path.GetDirectoryName(path) ?? "", lib), 2);
            }
        }

        public void UnLoadDll()
        {
            if (hModule != IntPtr.Zero)
            {
                if (IsUnix) { dlclose(hModule); } else { FreeLibrary(hModule); }
                // Clearing the handle makes a repeated UnLoadDll a no-op and lets Function report
                // that nothing is loaded.
                hModule = IntPtr.Zero;
            }
        }

        private T Function<T>(string name) where T : class
        {
            if (hModule == IntPtr.Zero) { return null; }
            IntPtr proc = IsUnix ? dlsym(hModule, name) : GetProcAddress(hModule, name);
            // A missing export gives null, which callers turn into SAR_FAIL.
            return proc == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        public int skf_EnumDev(bool bPresent, byte[] szNameList, ref uint pulSize)
        {
            SKF_EnumDev f = Function<SKF_EnumDev>("SKF_EnumDev");
            return f == null ? SAR_FAIL : f(bPresent, szNameList, ref pulSize);
        }

        public int skf_WaitForDevEvent(byte[] szDevName, ref uint pulDevNameLen, ref uint pulEvent)
        {
            SKF_WaitForDevEvent f = Function<SKF_WaitForDevEvent>("SKF_WaitForDevEvent");
            return f == null ? SAR_FAIL : f(szDevName, ref pulDevNameLen, ref pulEvent);
        }
    }
}
