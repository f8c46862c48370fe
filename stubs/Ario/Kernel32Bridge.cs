// Part of the kernel32 stand-in (kernel32.c): hands the native LoadLibrary a reader of the managed
// process environment, since .NET on Linux keeps Environment.SetEnvironmentVariable changes (Ario
// extends PATH with its Plugins folder) out of the native environment.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    static class Kernel32Bridge
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr EnvReader([MarshalAs(UnmanagedType.LPUTF8Str)] string name);
        static readonly EnvReader reader = name =>
        {
            var v = Environment.GetEnvironmentVariable(name);
            return v == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUTF8(v);
        };

        [DllImport("kernel32")] static extern void Kernel32_SetEnvironmentReader(EnvReader r);

        [ModuleInitializer]
        internal static void Register()
        {
            try { Kernel32_SetEnvironmentReader(reader); }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }
    }
}
