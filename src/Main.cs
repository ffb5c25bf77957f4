/*
 * Wires up the editor window: it finds the menu, dialogs, tree, tab bar and code editor by node
 * path. File menu item 0 opens the folder dialog, whose pick clears the tree and rebuilds it under
 * a new root. Item 1 opens the file dialog, whose pick opens that file as a tab. Each frame, the
 * editor is writable only while it holds text.
 */
using Godot;

public partial class Main : Control
{
	public MenuButton File;
	public FileTree tree;
	public FileBar bar;
	public CodeEdit EditWnd;
	public FileDialog OpenFolder;
	public FileDialog OpenFile;
	public override void _Ready()
	{
		DisplayServer.WindowSetFlag(DisplayServer.WindowFlags.Transparent, true);
		File = GetNode<MenuButton>("titlebar/HBoxContainer/ActionButtons/MenuButton");
		
		OpenFolder = GetNode<FileDialog>("OpenFolder");
		OpenFile = GetNode<FileDialog>("OpenFile");
		
		tree = GetNode<FileTree>("HBoxContainer/TreeView/VBoxContainer/Tree");

		bar = GetNode<FileBar>("HBoxContainer/VSplitContainer/PanelContainer2/VBoxContainer/TabBar");
		EditWnd = GetNode<CodeEdit>("HBoxContainer/VSplitContainer/PanelContainer2/VBoxContainer/CodeEdit");
		
		// This must be set before any tab opens, because FileBar reads and writes this editor's
		// text.
		bar.EditorWindow = EditWnd;
		
		OpenFolder.DirSelected += (dirpath) =>
		{
			tree.Clear();
			
			TreeItem root = tree.CreateItem();
			root.SetText(0, "Root");
			
			tree.PopulateTree(dirpath, root);
		};
		
		OpenFile.FileSelected += (filepath) =>
		{
			bar.OpenFileAsTab(filepath);
		};
		
		File.GetPopup().IdPressed += _OnItemPressed;
	}

	public override void _Draw()
	{
		base._Draw();

	}
	
	internal void OpenFolderC()
	{
		OpenFolder.PopupCentered();
	}
	
	internal void OpenFileC()
	{
		OpenFile.PopupCentered();
	}
	private void _OnItemPressed(long id)
	{
		switch (id)
		{
			case 0: OpenFolderC(); break;
			case 1: OpenFileC(); break;
			default: break;
		}
	}
	
	public override void _Process(double delta)
	{
		
		if (EditWnd.Text != "")
		{
			EditWnd.Editable = true;
		}
		else
		{
			EditWnd.Editable = false;
		}
	}
	
	
}
