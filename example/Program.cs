/*
 * Starts the game assembly through its reflected entry point, builds the editor's scene in code,
 * attaches it to a new scene tree and runs frames until the tree quits. It returns 1 if the start
 * fails and 0 otherwise. Ctrl+C doesn't end the process; it asks the tree to quit, so Run's loop
 * ends and _Finalize still takes every node out of the tree.
 */
using System;
using System.Reflection;
using System.Threading;
using Godot;
using Godot.NativeInterop;

if (!Program.Initialize()) return 1;
var tree = Program.Load(Program.BuildScene());
Console.CancelKeyPress += (_, e) =>
{
	// Without this the runtime would end the process at once, and _Finalize would never run.
	e.Cancel = true;
	tree.Quit();
};
Program.Run(tree);
return 0;

// The engine's part: start the game assembly, instance the main scene, run frames.
public partial class Program
{
	public static unsafe bool Initialize()
	{
		var entry = typeof(Main).Assembly.GetType("GodotPlugins.Game.Main")
			.GetMethod("InitializeFromGameProject", BindingFlags.NonPublic | BindingFlags.Static);
		var init = (delegate* unmanaged<IntPtr, IntPtr, IntPtr, int, godot_bool>)entry.MethodHandle.GetFunctionPointer();
		return init(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0) == godot_bool.True;
	}

	public static Main BuildScene()
	{
		var titlebar = Make<Titlebar>("titlebar", Make<Control>("HBoxContainer", Make<Control>("ActionButtons",
			Make<MenuButton>("MenuButton"), Make<Button>("Minimize"), Make<Button>("Maximize"), Make<Button>("Close"))));
		// These paths are relative to titlebar and must match the names given to Make above.
		var buttons = "HBoxContainer/ActionButtons/";
		titlebar.GetNode<Button>(buttons + "Minimize").Pressed += titlebar._OnMinimizePressed;
		titlebar.GetNode<Button>(buttons + "Maximize").Pressed += titlebar._OnMaximizePressed;
		titlebar.GetNode<Button>(buttons + "Close").Pressed += titlebar._OnClosePressed;

		var treeView = Make<PanelContainer>("TreeView",
			Make<Control>("VBoxContainer", Make<FileTree>("Tree")), Make<UIResizerComponent>("UIResizerComponent"));
		// Setting the custom minimum also sets Size here, so the panel starts 250 wide.
		treeView.CustomMinimumSize = new Vector2(250, 0);

		return Make<Main>("Main", titlebar, Make<FileDialog>("OpenFolder"), Make<FileDialog>("OpenFile"),
			Make<Control>("HBoxContainer", treeView, Make<Control>("VSplitContainer",
				Make<Control>("PanelContainer2", Make<Control>("VBoxContainer", Make<FileBar>("TabBar"), Make<CodeEdit>("CodeEdit"))),
				Make<TerminalTextEdit>("Terminal"))));
	}

	public static SceneTree Load(Main scene)
	{
		var tree = new SceneTree();
		// The root is sized before AddChild because adding to the root, which is already in the
		// tree, runs every node's _Ready at once.
		tree.Root.Size = new Vector2I(1152, 648);
		tree.Root.AddChild(scene);
		return tree;
	}

	// Frames until the tree quits; then every node leaves it.
	public static void Run(SceneTree tree)
	{
		while (!tree._Process(1.0 / 60)) Thread.Sleep(16);
		tree._Finalize();
	}

	private static T Make<T>(string name, params Node[] children) where T : Node, new()
	{
		var node = new T { Name = name };
		foreach (var child in children) node.AddChild(child);
		return node;
	}
}
