/*
 * Tests opening folders and files through Main's menu and dialog signals, on files written to a
 * temporary folder that each test instance creates. Menu ids 0 and 1 show the folder and file
 * dialogs, and the tests raise the dialogs' selection signals themselves. Each file holds "text
 * of" and its name, so the editor's text shows which file is loaded.
 */
using System.IO;
using System.Linq;
using Godot;
using Xunit;

namespace ReEdit.Tests;

public class FileTests : SceneTest
{
	private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

	private string Write(string name)
	{
		var path = Path.Join(_folder, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, "text of " + name);
		return path;
	}

	private void OpenFile(string path)
	{
		Scene.File.GetPopup().EmitSignalIdPressed(1);
		Scene.OpenFile.EmitSignalFileSelected(path);
	}

	[Fact]
	public void OpenFolderFillsTheTree()
	{
		// The nested sub/e.lua checks that folders become child items; the upper-case b.PNG is
		// expected to get the default icon, like d.txt.
		foreach (var name in new[] { "sub/e.lua", "a.py", "b.PNG", "c.json", "d.txt" }) Write(name);
		Load();
		Scene.File.GetPopup().EmitSignalIdPressed(0);
		Scene.OpenFolder.EmitSignalDirSelected(_folder);

		var root = Scene.tree.GetRoot();
		Assert.Equal("Root", root.GetText(0));
		var items = root.GetChildren().ToDictionary(item => item.GetText(0));
		// Sorted because the listing order isn't asserted.
		Assert.Equal(["a.py", "b.PNG", "c.json", "d.txt", "sub"], items.Keys.Order());
		Assert.Equal("e.lua", Assert.Single(items["sub"].GetChildren()).GetText(0));
		foreach (var (name, icon) in new[] { ("a.py", "python"), ("b.PNG", "default"), ("c.json", "json"), ("d.txt", "default") })
		{
			Assert.Equal($"res://Icons/{icon}.svg", items[name].GetIcon(0).ResourcePath);
			Assert.Equal(Path.Join(_folder, name), items[name].GetMetadata(0).ToString());
		}

		Scene.OpenFolder.EmitSignalDirSelected(Path.Join(_folder, "sub"));
		Assert.Equal("e.lua", Assert.Single(Scene.tree.GetRoot().GetChildren()).GetText(0));
		// Selecting another folder replaces the tree, and a missing one leaves a root with no
		// children.
		Scene.OpenFolder.EmitSignalDirSelected(Path.Join(_folder, "missing"));
		Assert.Empty(Scene.tree.GetRoot().GetChildren());
	}

	[Fact]
	public void OpenFilesAddSelectedTabs()
	{
		Load();
		OpenFile(Write("a.txt"));
		OpenFile(Write("b.txt"));
		Assert.Equal(["a.txt", "b.txt"], Enumerable.Range(0, Scene.bar.TabCount).Select(Scene.bar.GetTabTitle));
		Assert.Equal(1, Scene.bar.CurrentTab);
		Assert.Equal("text of b.txt", Scene.EditWnd.Text);

		// A file that can't be read still gets a tab, the third, with no metadata, and the editor
		// keeps the text of b.txt.
		OpenFile(Path.Join(_folder, "missing.txt"));
		Assert.Equal(3, Scene.bar.TabCount);
		Assert.Equal(Variant.Type.Nil, Scene.bar.GetTabMetadata(2).VariantType);
		Assert.Equal("text of b.txt", Scene.EditWnd.Text);
	}

	[Fact]
	public void TabsSwitchCloseAndLockTheEditor()
	{
		Load();
		OpenFile(Write("a.txt"));
		OpenFile(Write("b.txt"));
		Frame();
		// Types '!' into b.txt's text; switching away and back shows the edit again, so edits are
		// kept per tab.
		Scene.EditWnd.PushInput(new InputEventKey { Pressed = true, Unicode = '!' });
		var edited = Scene.EditWnd.Text;
		Scene.bar.CurrentTab = 0;
		Assert.Equal("text of a.txt", Scene.EditWnd.Text);
		Scene.bar.CurrentTab = 1;
		Assert.Equal(edited, Scene.EditWnd.Text);

		Scene.bar.EmitSignalTabClosePressed(1);
		Assert.Equal(0, Scene.bar.CurrentTab);
		Assert.Equal("text of a.txt", Scene.EditWnd.Text);

		OpenFile(Path.Join(_folder, "b.txt"));
		Scene.bar.EmitSignalTabClicked(0);
		Assert.Equal("text of a.txt", Scene.EditWnd.Text);
		// A tab whose file couldn't be read leaves the editor as it is.
		OpenFile(Path.Join(_folder, "missing.txt"));
		Scene.bar.EmitSignalTabClicked(2);
		Assert.Equal("text of a.txt", Scene.EditWnd.Text);

		// Closing tab 0 empties the editor; the following frames show that it is locked while its
		// text is empty and unlocked once it has text.
		Scene.bar.EmitSignalTabClosePressed(0);
		Assert.Equal("", Scene.EditWnd.Text);
		Frame();
		Assert.False(Scene.EditWnd.Editable);
		Scene.EditWnd.Text = "x";
		Frame();
		Assert.True(Scene.EditWnd.Editable);
	}
}
