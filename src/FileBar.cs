using Godot;
using System;

public partial class FileBar : TabBar
{
	public CodeEdit EditorWindow;
	// The tab whose text the editor shows, so its edits go back into it before another is shown.
	private int ShownTabID = -1;
	public override void _Ready()
	{
		TabClosePressed += OnTabClosePressed;
		TabChanged += OnTabChanged;
		TabClicked += OnTabChanged;
	}

	/// <summary>
	/// Adds the tab before reading, so an unreadable path still leaves an empty tab with no
	/// metadata, and the editor keeps its old text.
	/// </summary>
	public void OpenFileAsTab(string path)
	{
		AddTab(path.GetFile());
		int CurrentTabID = TabCount - 1;

		using FileAccess f = FileAccess.Open(path, FileAccess.ModeFlags.Read);
		
		if (f != null)
		{
			SetTabMetadata(CurrentTabID, f.GetAsText());
			GD.Print(f.GetAsText());
			CurrentTab = CurrentTabID;
			OnTabChanged(CurrentTabID);
		}
		
	}

	/// <summary>
	/// After removal, selects the tab left of the closed one; closing the first tab blanks the
	/// editor instead.
	/// </summary>
	private void OnTabClosePressed(long tabIndex)
	{
		// Keeps the edits of the shown tab, unless it is the one closing, before the tabs move.
		if (ShownTabID >= 0 && ShownTabID != tabIndex) SetTabMetadata(ShownTabID, EditorWindow.Text);
		ShownTabID = -1;
		RemoveTab((int)tabIndex);


		if (tabIndex != 0)
		{
			CurrentTab = (int)tabIndex - 1;
			OnTabChanged(tabIndex - 1);
		}
		else
		{
			EditorWindow.Text = "";
		}
	}

	private void OnTabChanged(long index)
	{
		// Tabs whose file failed to open have Nil metadata and leave the editor unchanged.
		if (GetTabMetadata((int)index).VariantType != Variant.Type.Nil)
		{
			if (ShownTabID >= 0) SetTabMetadata(ShownTabID, EditorWindow.Text);
			EditorWindow.Text = GetTabMetadata((int)index).ToString();
			ShownTabID = (int)index;
		}
	}

}
