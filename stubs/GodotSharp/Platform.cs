// Stand-in for the Godot engine and its C# API: files, folders, processes and the display, with no rendering.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Godot.Collections;

namespace Godot;

// A file's bytes, or a process's standard input and the output it printed that no one has read yet.
public class FileAccess : GodotObject
{
	public enum ModeFlags { Read = 1 }

	private readonly List<byte> _bytes = new();
	private readonly Process _process;

	private FileAccess(byte[] bytes) => _bytes.AddRange(bytes);

	internal FileAccess(Process process)
	{
		_process = process;
		new Thread(() =>
		{
			var buffer = new byte[4096];
			int read;
			while ((read = process.StandardOutput.BaseStream.Read(buffer)) > 0)
				lock (_bytes) _bytes.AddRange(buffer[..read]);
		}) { IsBackground = true }.Start();
	}

	public static FileAccess Open(string path, ModeFlags flags)
	{
		try
		{
			return new FileAccess(File.ReadAllBytes(path));
		}
		catch (SystemException)
		{
			return null;
		}
	}

	public long GetLength()
	{
		lock (_bytes) return _bytes.Count;
	}

	public string GetAsText()
	{
		lock (_bytes)
		{
			var text = Encoding.UTF8.GetString(_bytes.ToArray());
			if (_process != null) _bytes.Clear();
			return text;
		}
	}

	public void StoreLine(string line) => _process.StandardInput.WriteLine(line);
}

public class DirAccess : GodotObject
{
	private readonly string[] _entries;
	private int _next;

	private DirAccess(string[] entries) => _entries = entries;

	public static DirAccess Open(string path)
	{
		try
		{
			return new DirAccess(Directory.GetFileSystemEntries(path));
		}
		catch (SystemException)
		{
			return null;
		}
	}

	public void ListDirBegin() => _next = 0;

	public string GetNext() => _next < _entries.Length ? Path.GetFileName(_entries[_next++]) : "";

	public bool CurrentIsDir() => Directory.Exists(_entries[_next - 1]);

	public void ListDirEnd() => _next = _entries.Length;
}

public static class OS
{
	public static Dictionary ExecuteWithPipe(string path, string[] arguments)
	{
		var info = new ProcessStartInfo(path, arguments) { RedirectStandardInput = true, RedirectStandardOutput = true };
		// A pipe is no terminal, so the program is told not to write terminal control codes into it.
		info.Environment["TERM"] = "dumb";
		try
		{
			var process = Process.Start(info);
			return new Dictionary { ["stdio"] = new Variant(new FileAccess(process)), ["pid"] = new Variant(process.Id) };
		}
		catch (Win32Exception)
		{
			return new Dictionary();
		}
	}

	public static void Kill(int pid)
	{
		try
		{
			Process.GetProcessById(pid).Kill();
		}
		catch (ArgumentException)
		{
		}
	}
}

// The host sets the mouse with WarpMouse and the screen with ScreenSize.
public static class DisplayServer
{
	public enum WindowFlags { Transparent }

	private static readonly HashSet<WindowFlags> Flags = new();
	private static Vector2I _mousePosition;

	public static Vector2I ScreenSize { get; set; } = new(1920, 1080);

	public static void WindowSetFlag(WindowFlags flag, bool enabled)
	{
		if (enabled) Flags.Add(flag);
		else Flags.Remove(flag);
	}

	public static bool WindowGetFlag(WindowFlags flag) => Flags.Contains(flag);

	public static void WarpMouse(Vector2I position) => _mousePosition = position;

	public static Vector2I MouseGetPosition() => _mousePosition;

	public static Vector2I ScreenGetSize() => ScreenSize;
}
