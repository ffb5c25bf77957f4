using Godot;
using Xunit;

namespace ReEdit.Tests;

public class StartTests : SceneTest
{
	[Fact]
	public void EntryStartsOnceAndMainWiresTheScene()
	{
		Assert.True(Program.Initialize());
		// A DLL-import resolver can be set only once, so a second start fails.
		Assert.False(Program.Initialize());

		DisplayServer.WindowSetFlag(DisplayServer.WindowFlags.Transparent, false);
		Load();
		Assert.True(DisplayServer.WindowGetFlag(DisplayServer.WindowFlags.Transparent));
		Scene.File.GetPopup().EmitSignalIdPressed(0);
		Assert.True(Scene.OpenFolder.Visible);
		Assert.False(Scene.OpenFile.Visible);
		Scene.File.GetPopup().EmitSignalIdPressed(1);
		Assert.True(Scene.OpenFile.Visible);
	}
}
