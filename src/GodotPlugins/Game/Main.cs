/*
 * Native entry point that sets up managed interop when the engine loads the game assembly. The
 * steps run in order: P/Invokes in the assembly holding GodotObject are resolved against the
 * passed engine handle, native functions are read from the unmanaged callback table, and managed
 * callbacks are written back to the engine. Script types in this assembly are then registered.
 */
#pragma warning disable IDE1006 // Naming rule violation

using System;
using System.Runtime.InteropServices;
using Godot;
using Godot.Bridge;
using Godot.NativeInterop;

namespace GodotPlugins.Game
{
    internal static class Main
    {
        [UnmanagedCallersOnly(EntryPoint = "godotsharp_game_main_init")]
        private static godot_bool InitializeFromGameProject(IntPtr godotDllHandle, IntPtr outManagedCallbacks,
            IntPtr unmanagedCallbacks, int unmanagedCallbacksSize)
        {
            try
            {
                var resolver = new DllImportResolver(new GodotDllImportResolver(godotDllHandle).OnResolveDllImport);
                NativeLibrary.SetDllImportResolver(typeof(GodotObject).Assembly, resolver);
                NativeFuncs.Initialize(unmanagedCallbacks, unmanagedCallbacksSize);
                ManagedCallbacks.Create(outManagedCallbacks);
                ScriptManagerBridge.LookupScriptsInAssembly(typeof(Main).Assembly);

                return godot_bool.True;
            }
            catch (Exception e)
            {
                // Any failure is printed to standard error and reported as False rather than
                // thrown across the native boundary.
                Console.Error.WriteLine(e);
                return godot_bool.False;
            }
        }
    }
}
