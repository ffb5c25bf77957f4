// Stand-in for the Godot engine and its C# API: controls and input events, with no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot;

public class Control : Node
{
	public enum LayoutPreset { CenterLeft, CenterRight, TopWide, BottomWide, FullRect }
	public enum CursorShape { Hsize, Vsize }
	public enum MouseFilterEnum { Stop, Ignore }

	private Vector2 _size;
	private Vector2 _customMinimumSize;
	private bool _accepted;

	public event Action<InputEvent> GuiInput;
	public event Action Resized, ItemRectChanged;

	public Vector2 GlobalPosition { get; set; }
	public Vector2 CustomMaximumSize { get; set; }
	public MouseFilterEnum MouseFilter { get; set; }
	public CursorShape MouseDefaultCursorShape { get; set; }

	public Vector2 Size
	{
		get => _size;
		set
		{
			if (value == _size) return;
			_size = value;
			Resized?.Invoke();
			ItemRectChanged?.Invoke();
		}
	}

	// Laid out as a box container lays out a child that doesn't expand: a set minimum is its size.
	public Vector2 CustomMinimumSize
	{
		get => _customMinimumSize;
		set
		{
			_customMinimumSize = value;
			Size = new Vector2(value.X != 0 ? value.X : _size.X, value.Y != 0 ? value.Y : _size.Y);
		}
	}

	public virtual void _GuiInput(InputEvent @event) { }

	public virtual void _Draw() { }

	public void AcceptEvent() => _accepted = true;

	public Vector2 GetGlobalMousePosition() => DisplayServer.MouseGetPosition() - GetWindow().Position;

	/// <summary>
	/// Always zero in this stub, while Godot reports the size that a control's theme and content
	/// need.
	/// </summary>
	public Vector2 GetMinimumSize() => Vector2.Zero;

	public void SetAnchorsAndOffsetsPreset(LayoutPreset preset)
	{
		// Only FullRect under a Control parent does anything in this stub, copying the parent's
		// position and size; Godot sets anchors and offsets for every preset.
		if (preset != LayoutPreset.FullRect || GetParent() is not Control parent) return;
		GlobalPosition = parent.GlobalPosition;
		Size = parent.Size;
	}

	// Input handed to this control by the host: the GuiInput signal, _GuiInput, then the control's own handling.
	public void PushInput(InputEvent @event)
	{
		_accepted = false;
		GuiInput?.Invoke(@event);
		_GuiInput(@event);
		if (!_accepted) HandleInput(@event);
	}

	private protected virtual void HandleInput(InputEvent @event) { }
}

public class PanelContainer : Control { }

public class ColorRect : Control
{
	public Color Color { get; set; }
}

public class Button : Control
{
	public event Action Pressed;

	public void EmitSignalPressed() => Pressed?.Invoke();
}

public class MenuButton : Button
{
	private readonly PopupMenu _popup = new();

	public PopupMenu GetPopup() => _popup;
}

public class PopupMenu : GodotObject
{
	public event Action<long> IdPressed;

	public void EmitSignalIdPressed(long id) => IdPressed?.Invoke(id);
}

public class FileDialog : Window
{
	public event Action<string> DirSelected, FileSelected;

	public void EmitSignalDirSelected(string dir) => DirSelected?.Invoke(dir);

	public void EmitSignalFileSelected(string path) => FileSelected?.Invoke(path);
}

public class TextEdit : Control
{
	private string _text = "";
	private int _caretLine;
	private int _caretColumn;

	public event Action TextChanged;

	public bool Editable { get; set; } = true;

	public string Text
	{
		get => _text;
		set
		{
			_text = value;
			SetCaretLine(_caretLine);
		}
	}

	public int GetLineCount() => _text.Split('\n').Length;

	public string GetLine(int line) => _text.Split('\n')[line];

	public int GetCaretLine() => _caretLine;

	public int GetCaretColumn() => _caretColumn;

	public void SetCaretLine(int line)
	{
		_caretLine = Math.Clamp(line, 0, GetLineCount() - 1);
		SetCaretColumn(_caretColumn);
	}

	public void SetCaretColumn(int column) => _caretColumn = Math.Clamp(column, 0, GetLine(_caretLine).Length);

	public void InsertTextAtCaret(string text) => Replace(CaretOffset(), 0, text);

	private int CaretOffset() => _text.Split('\n').Take(_caretLine).Sum(line => line.Length + 1) + _caretColumn;

	private void Replace(int offset, int length, string text)
	{
		_text = _text.Remove(offset, length).Insert(offset, text);
		var before = _text[..(offset + text.Length)].Split('\n');
		_caretLine = before.Length - 1;
		_caretColumn = before[^1].Length;
		TextChanged?.Invoke();
	}

	private protected override void HandleInput(InputEvent @event)
	{
		// Handles only Backspace, Enter, keypad Enter and keys with a Unicode value; Godot's
		// TextEdit also handles arrows, Delete, selection and shortcuts, which are ignored here.
		if (!Editable || @event is not InputEventKey { Pressed: true } key) return;
		if (key.Keycode == Key.Backspace)
		{
			if (CaretOffset() > 0) Replace(CaretOffset() - 1, 1, "");
		}
		else if (key.Keycode is Key.Enter or Key.KpEnter) InsertTextAtCaret("\n");
		else if (key.Unicode != 0) InsertTextAtCaret(char.ConvertFromUtf32((int)key.Unicode));
	}
}

public class CodeEdit : TextEdit { }

public class TabBar : Control
{
	private readonly List<(string Title, Variant Metadata)> _tabs = new();
	private int _currentTab = -1;

	public event Action<long> TabClosePressed, TabChanged, TabClicked;

	public int TabCount => _tabs.Count;

	public int CurrentTab
	{
		get => _currentTab;
		set
		{
			if (value == _currentTab) return;
			_currentTab = value;
			TabChanged?.Invoke(value);
		}
	}

	public void AddTab(string title) => _tabs.Add((title, default));

	public void RemoveTab(int tabIdx)
	{
		_tabs.RemoveAt(tabIdx);
		_currentTab = Math.Min(_currentTab, _tabs.Count - 1);
	}

	public string GetTabTitle(int tabIdx) => _tabs[tabIdx].Title;

	public void SetTabMetadata(int tabIdx, Variant metadata) => _tabs[tabIdx] = (_tabs[tabIdx].Title, metadata);

	public Variant GetTabMetadata(int tabIdx) => _tabs[tabIdx].Metadata;

	public void EmitSignalTabClosePressed(long tab) => TabClosePressed?.Invoke(tab);

	public void EmitSignalTabClicked(long tab) => TabClicked?.Invoke(tab);
}

public class Tree : Control
{
	private TreeItem _root;

	public bool HideRoot { get; set; }
	public int Columns { get; set; } = 1;

	// With no parent the first item is the root; later ones go under it.
	public TreeItem CreateItem(TreeItem parent = null)
	{
		var item = new TreeItem();
		if (parent == null && _root == null) _root = item;
		else (parent ?? _root).GetChildren().Add(item);
		return item;
	}

	public void Clear() => _root = null;

	public TreeItem GetRoot() => _root;
}

// One column's text, icon and metadata: ReEdit's tree has one column.
public class TreeItem : GodotObject
{
	private readonly List<TreeItem> _children = new();
	private string _text;
	private Texture2D _icon;
	private Variant _metadata;

	public List<TreeItem> GetChildren() => _children;

	public void SetText(int column, string text) => _text = text;

	public string GetText(int column) => _text;

	public void SetIcon(int column, Texture2D texture) => _icon = texture;

	public Texture2D GetIcon(int column) => _icon;

	/// <summary>
	/// Does nothing in this stub, while Godot limits the icon's drawn width.
	/// </summary>
	public void SetIconMaxWidth(int column, int width) { }

	public void SetMetadata(int column, Variant meta) => _metadata = meta;

	public Variant GetMetadata(int column) => _metadata;
}

public class InputEvent : GodotObject { }

public class InputEventKey : InputEvent
{
	public bool Pressed { get; set; }
	public Key Keycode { get; set; }
	public long Unicode { get; set; }
}

public class InputEventMouseButton : InputEvent
{
	public MouseButton ButtonIndex { get; set; }
	public bool Pressed { get; set; }
}

public class InputEventMouseMotion : InputEvent { }

public enum Key { None, Backspace, Enter, KpEnter }

public enum MouseButton { None, Left }
