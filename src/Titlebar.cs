/*
 * Lets a custom title bar drag and control its window: a left press stores the mouse's screen
 * offset from the window origin, each frame then moves the window to keep that offset until
 * release, and the buttons minimize, toggle maximize, or quit.
 */
using Godot;
using System;

public partial class Titlebar : PanelContainer
{
	private bool _dragging = false;
	private Vector2I _dragOffset;
	private bool _isMaximized = false;

	public override void _Ready()
	{
		// Prevent locking window constraints dynamically
		CustomMaximumSize = new Vector2(-1, -1);
	}

	public override void _GuiInput(InputEvent @event)
	{
		if (@event is InputEventMouseButton mouseEvent)
		{
			if (mouseEvent.ButtonIndex == MouseButton.Left && !_isMaximized)
			{
				_dragging = mouseEvent.Pressed;
				// Screen-space offset, e.g. mouse (500,300) minus window (400,250) gives (100,50),
				// so the grabbed point stays under the cursor.
				_dragOffset = DisplayServer.MouseGetPosition() - GetWindow().Position;
			}
		}
	}

	public override void _Process(double delta)
	{
		// Keep section moving smoothly if dragged & NOT maximized
		if (_dragging && !_isMaximized)
		{
			Vector2I currentMousePos = DisplayServer.MouseGetPosition();
			GetWindow().Position = currentMousePos - _dragOffset;
		}
	}

	// Minimize Action
	public void _OnMinimizePressed()
	{
		GetWindow().Mode = Window.ModeEnum.Minimized;
	}

	// Maximize / Restore Toggle
	public void _OnMaximizePressed()
	{
		Window window = GetWindow();
		if (_isMaximized)
		{
			window.Mode = Window.ModeEnum.Windowed;
			window.Size = new Vector2I(1152, 648);

			Vector2I screenSize = DisplayServer.ScreenGetSize();

			// Centers the restored window: a 1920x1080 screen minus 1152x648 gives (768,432),
			// halved to (384,216).
			window.Position = (screenSize - window.Size) / 2;
			_isMaximized = false;
		}
		else
		{
			window.Mode = Window.ModeEnum.Maximized;
			_isMaximized = true;
		}
	}

	// Close Action
	public void _OnClosePressed()
	{
		GetWindow().GetTree().Quit();
	}
}
