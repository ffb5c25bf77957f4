// Stand-in for the Godot engine and its C# API: nodes, the scene tree and its loop, values, with no rendering.
using System;
using System.Collections.Generic;
using System.IO;

namespace Godot;

public class GodotObject : IDisposable
{
	/// <summary>
	/// Only a null check here; Godot also gives false for an object that has been freed.
	/// </summary>
	public static bool IsInstanceValid(GodotObject instance) => instance != null;

	// The stand-in holds no native object or open file to release.
	public void Dispose() { }
}

public class Node : GodotObject
{
	private readonly List<Node> _children = new();
	private Node _parent;
	private SceneTree _tree;

	public string Name { get; set; } = "";

	public Node GetParent() => _parent;

	public Node GetChild(int index) => _children[index];

	public int GetChildCount() => _children.Count;

	/// <summary>
	/// No check here that the node has no parent yet or that its name is unique among its siblings;
	/// Godot refuses the first and renames on the second.
	/// </summary>
	public void AddChild(Node node)
	{
		node._parent = this;
		_children.Add(node);
		if (_tree != null) node.EnterTree(_tree);
	}

	public void MoveChild(Node childNode, int toIndex)
	{
		_children.Remove(childNode);
		_children.Insert(toIndex, childNode);
	}

	public T GetNode<T>(string path) where T : class
	{
		Node node = this;
		// Resolves only child names separated by '/'; Godot's '..', absolute and unique-name paths
		// find nothing here.
		foreach (var name in path.Split('/')) node = node?._children.Find(child => child.Name == name);
		return node as T;
	}

	public bool IsInsideTree() => _tree != null;

	public SceneTree GetTree() => _tree;

	public Window GetWindow() => _tree?.Root;

	public virtual void _Ready() { }

	public virtual void _Process(double delta) { }

	public virtual void _ExitTree() { }

	internal void EnterTree(SceneTree tree)
	{
		_tree = tree;
		foreach (var child in _children) child.EnterTree(tree);
		// _Ready runs on every entry here, children first; Godot runs it only on the first entry
		// unless another is requested.
		_Ready();
	}

	internal void ProcessFrame(double delta)
	{
		_Process(delta);
		foreach (var child in _children) child.ProcessFrame(delta);
	}

	internal void ExitTree()
	{
		foreach (var child in _children) child.ExitTree();
		_ExitTree();
		_tree = null;
	}
}

public class SceneTree : GodotObject
{
	private volatile bool _quitting;

	public Window Root { get; } = new();

	public SceneTree() => Root.EnterTree(this);

	public void Quit() => _quitting = true;

	// One frame: every node's _Process, then the deferred calls; true once the tree quits.
	public bool _Process(double delta)
	{
		Root.ProcessFrame(delta);
		while (Callable.Deferred.TryDequeue(out var call)) call();
		return _quitting;
	}

	public void _Finalize() => Root.ExitTree();
}

public class Window : Node
{
	public enum ModeEnum { Windowed, Minimized, Maximized }

	public Vector2I Position { get; set; }
	public Vector2I Size { get; set; }
	public ModeEnum Mode { get; set; }
	public bool Visible { get; set; }

	public void PopupCentered()
	{
		Visible = true;
		Position = (GetTree().Root.Size - Size) / 2;
	}
}

public readonly struct Callable
{
	internal static readonly Queue<Action> Deferred = new();
	private readonly Action _action;

	private Callable(Action action) => _action = action;

	public static Callable From(Action action) => new(action);

	public void CallDeferred() => Deferred.Enqueue(_action);
}

public readonly record struct Variant(object Obj)
{
	public enum Type { Nil, Int, String, Object }

	public Type VariantType => Obj switch { null => Type.Nil, int => Type.Int, string => Type.String, _ => Type.Object };

	public override string ToString() => Obj?.ToString() ?? "<null>";

	public static implicit operator Variant(string from) => new(from);

	public static explicit operator GodotObject(Variant from) => (GodotObject)from.Obj;

	public static explicit operator int(Variant from) => (int)from.Obj;
}

public record struct Vector2(float X, float Y)
{
	public static readonly Vector2 Zero = new(0, 0);

	public static Vector2 operator -(Vector2 left, Vector2 right) => new(left.X - right.X, left.Y - right.Y);
}

public record struct Vector2I(int X, int Y)
{
	public static Vector2I operator -(Vector2I left, Vector2I right) => new(left.X - right.X, left.Y - right.Y);

	public static Vector2I operator /(Vector2I left, int right) => new(left.X / right, left.Y / right);

	public static implicit operator Vector2(Vector2I from) => new(from.X, from.Y);
}

public record struct Color(float R, float G, float B, float A);

public static class Mathf
{
	public static float Max(float a, float b) => Math.Max(a, b);

	public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}

public static class GD
{
	public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));

	public static void PrintErr(params object[] what) => Console.Error.WriteLine(string.Concat(what));

	// res:// is the program's output folder; a file that isn't there loads as null.
	public static T Load<T>(string path) where T : Resource, new() =>
		File.Exists(Path.Join(AppContext.BaseDirectory, path["res://".Length..])) ? new T { ResourcePath = path } : null;
}

public class Resource : GodotObject
{
	public string ResourcePath { get; internal set; }
}

public class Texture2D : Resource { }

public static class StringExtensions
{
	public static string GetFile(this string instance) => Path.GetFileName(instance);

	public static string PathJoin(this string instance, string file) => Path.Join(instance, file);

	public static string GetExtension(this string instance) => Path.GetExtension(instance).TrimStart('.');
}

public class ToolAttribute : Attribute { }

public class GlobalClassAttribute : Attribute { }

public class ExportAttribute : Attribute { }

public class ExportGroupAttribute : Attribute
{
	public ExportGroupAttribute(string name) { }
}
