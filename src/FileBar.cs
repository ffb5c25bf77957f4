using Godot;
using System;

public partial class FileBar : TabBar
{
	public CodeEdit EditorWindow;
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

		FileAccess f = FileAccess.Open(path, FileAccess.ModeFlags.Read);
		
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
			EditorWindow.Text = GetTabMetadata((int)index).ToString();
		}
	}

}
