using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class Program
{
    /// <summary>
    /// Every extern names the library "*": it is libstubs.so, built from stubs/ and copied beside
    /// the assembly. A module initializer, so that tests calling Module directly get it too.
    /// </summary>
    [ModuleInitializer]
    internal static void MapNativeLibrary()
    {
        NativeLibrary.SetDllImportResolver(typeof(Program).Assembly, (name, assembly, searchPath) =>
            name == "*" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libstubs.so")) : IntPtr.Zero);
    }

    internal static unsafe int Main(string[] args)
    {
        // argv as a C start hands it on: the program name first, then the arguments, then null.
        int argc = args.Length + 1;
        sbyte** argv = stackalloc sbyte*[argc + 1];
        argv[0] = (sbyte*)Marshal.StringToCoTaskMemUTF8(Environment.GetCommandLineArgs()[0]);
        for (int index = 1; index < argc; index++)
        {
            argv[index] = (sbyte*)Marshal.StringToCoTaskMemUTF8(args[index - 1]);
        }
        argv[argc] = null;
        return Module.main(argc, argv);
    }
}
