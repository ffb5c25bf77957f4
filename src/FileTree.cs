/*
 * Builds a Tree of a folder on disk by recursion. PopulateTree lists the entries of a path and
 * adds a child item under the given parent for each one. It then recurses into each subfolder with
 * that folder's item as the new parent. Files get an icon chosen by extension and keep their full
 * path.
 */
using Godot;
using System.Collections.Generic;

public partial class FileTree : Tree
{
	
	public Dictionary<string, string> icons = new ();
	public override void _Ready()
	{
		HideRoot = false;
		Columns = 1;
	
	}

	public override void _Process(double delta)
	{
		
	}

	public void PopulateTree(string path, TreeItem RootItem)
	{
		DirAccess dir = DirAccess.Open(path);
		
		if (dir == null) return;
		
		dir.ListDirBegin();
		
		string filename = dir.GetNext();
		
		while (filename != "")
		{
			// Skips the self and parent entries, so the recursion only walks downward.
			if (filename != "." && filename != "..")
			{
				string filepath = path.PathJoin(filename);
				
				if (dir.CurrentIsDir())
				{
					TreeItem DirItem = CreateItem(RootItem);
									
					DirItem.SetText(0, filename);
					
					PopulateTree(filepath, DirItem);
				}	
				else 
				{
					string icon;
					switch (filename.GetExtension())
					{
						case "py":
						case "pyc": icon = "python"; break;
						case "png":
						case "jpg": icon = "image"; break;
						case "mp3": 
						case "wav": 
						case "mcx":
						case "acx":
						case "wma": icon = "audio"; break;
						case "lua":
						case "clua":
						case "luau": icon = "lua"; break;
						case "json":
						case "jsonc":
						case "jsonl": icon = "json";break;
						default: icon = "default"; break;
					} 
					TreeItem FileItem = CreateItem(RootItem);
					FileItem.SetText(0, filename);
					FileItem.SetIcon(0, GD.Load<Texture2D>("res://Icons/" + icon + ".svg"));
					FileItem.SetIconMaxWidth(0,32);
					FileItem.SetMetadata(0, filepath);
				}
				
			}
			filename = dir.GetNext();
		}
		
		dir.ListDirEnd();
	}
}
