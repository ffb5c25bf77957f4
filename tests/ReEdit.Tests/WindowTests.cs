/*
 * Tests the titlebar's drag and window buttons and the tree view's resize handle. Mouse events are
 * fed to the controls, and the mouse is moved through DisplayServer, which GetGlobalMousePosition
 * reads.
 */
using Godot;
using Xunit;

namespace ReEdit.Tests;

public class WindowTests : SceneTest
{
	private static InputEventMouseButton LeftButton(bool pressed) => new() { ButtonIndex = MouseButton.Left, Pressed = pressed };

	private void Drag(string handle, int by)
	{
		var control = Node<Control>("HBoxContainer/" + handle);
		DisplayServer.WarpMouse(new Vector2I(300, 100));
		control.PushInput(LeftButton(true));
		DisplayServer.WarpMouse(new Vector2I(300 + by, 100));
		control.PushInput(new InputEventMouseMotion());
		control.PushInput(LeftButton(false));
	}

	[Fact]
	public void TitlebarDragsAndSizesTheWindow()
	{
		Load();
		var window = Tree.Root;
		var titlebar = Node<Titlebar>("titlebar");
		window.Position = new Vector2I(400, 250);
		DisplayServer.WarpMouse(new Vector2I(500, 300));
		titlebar.PushInput(LeftButton(true));
		DisplayServer.WarpMouse(new Vector2I(700, 400));
		Frame();
		// Pressed at (500, 300) and moved to (700, 400), the mouse moves by (200, 100), so the
		// window moves from (400, 250) to (600, 350).
		Assert.Equal(new Vector2I(600, 350), window.Position);
		titlebar.PushInput(LeftButton(false));
		DisplayServer.WarpMouse(new Vector2I(900, 500));
		Frame();
		Assert.Equal(new Vector2I(600, 350), window.Position);

		var buttons = "titlebar/HBoxContainer/ActionButtons/";
		Node<Button>(buttons + "Maximize").EmitSignalPressed();
		Assert.Equal(Window.ModeEnum.Maximized, window.Mode);
		titlebar.PushInput(LeftButton(true));
		DisplayServer.WarpMouse(new Vector2I(100, 100));
		Frame();
		// A maximized window doesn't move when dragged.
		Assert.Equal(new Vector2I(600, 350), window.Position);
		DisplayServer.ScreenSize = new Vector2I(1920, 1080);
		Node<Button>(buttons + "Maximize").EmitSignalPressed();
		// A restored window is centered on the screen: (1920 - 1152) / 2 = 384 and (1080 - 648) /
		// 2 = 216.
		Assert.Equal((Window.ModeEnum.Windowed, new Vector2I(1152, 648), new Vector2I(384, 216)), (window.Mode, window.Size, window.Position));
		Node<Button>(buttons + "Minimize").EmitSignalPressed();
		Assert.Equal(Window.ModeEnum.Minimized, window.Mode);
		Node<Button>(buttons + "Close").EmitSignalPressed();
		Assert.True(Tree._Process(1.0 / 60));
	}

	[Fact]
	public void ResizerDragsThePanelBothWays()
	{
		Load();
		Frame();
		var row = Node<Control>("HBoxContainer");
		var handle = (Control)row.GetChild(row.GetChildCount() - 1);
		Assert.Equal("ResizeHandle_CenterRight", handle.Name);
		// The 15-wide handle is centered on the 250-wide panel's right edge: 250 - 15 / 2 = 242.5.
		Assert.Equal((new Vector2(242.5f, 0), 15f), (handle.GlobalPosition, handle.Size.X));

		var treeView = Node<Control>("HBoxContainer/TreeView");
		Drag(handle.Name, 100);
		Assert.Equal(350, treeView.CustomMinimumSize.X);
		Assert.Equal(342.5f, handle.GlobalPosition.X);
		Drag(handle.Name, -50);
		Assert.Equal(300, treeView.CustomMinimumSize.X);
		Drag(handle.Name, -500);
		// Dragging 500 to the left stops at a width of 200.
		Assert.Equal(200, treeView.CustomMinimumSize.X);
	}

	[Fact]
	public void LeftHandleGrowsThePanelOutward()
	{
		// Set before Load, so the left handle exists once the component is ready; dragging it 30
		// to the left widens the panel from 250 to 280.
		Node<UIResizerComponent>("HBoxContainer/TreeView/UIResizerComponent").EnableLeft = true;
		Load();
		Frame();
		Drag("ResizeHandle_CenterLeft", -30);
		Assert.Equal(280, Node<Control>("HBoxContainer/TreeView").Size.X);
	}
}
