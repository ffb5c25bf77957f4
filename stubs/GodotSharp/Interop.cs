// Stand-in for the Godot engine and its C# API: collections and the hooks the engine starts a game assembly through.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Godot.Collections
{
	public class Dictionary : System.Collections.Generic.Dictionary<Variant, Variant> { }
}

namespace Godot.Bridge
{
	// The stand-in has no native library, so every import is left to the runtime's own lookup.
	public class GodotDllImportResolver
	{
		public GodotDllImportResolver(IntPtr godotDllHandle) { }

		public IntPtr OnResolveDllImport(string libraryName, Assembly assembly, DllImportSearchPath? searchPath) => IntPtr.Zero;
	}

	public static class ManagedCallbacks
	{
		public static void Create(IntPtr outManagedCallbacks) { }
	}

	public static class ScriptManagerBridge
	{
		public static void LookupScriptsInAssembly(Assembly assembly) { }
	}
}

namespace Godot.NativeInterop
{
	public enum godot_bool : byte { False, True }

	public static class NativeFuncs
	{
		public static void Initialize(IntPtr unmanagedCallbacks, int unmanagedCallbacksSize) { }
	}
}
