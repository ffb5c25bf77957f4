/*
 * Tests the terminal against a real PowerShell process: keys go in through PushInput, and WaitFor
 * runs frames until the shell's output shows up. The last line of text is where the prompt and the
 * typed input sit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Godot;
using Xunit;

namespace ReEdit.Tests;

public class TerminalTests : SceneTest
{
	private TerminalTextEdit Terminal => Node<TerminalTextEdit>("HBoxContainer/VSplitContainer/Terminal");

	private string LastLine => Terminal.GetLine(Terminal.GetLineCount() - 1);

	private void Type(string text)
	{
		foreach (var character in text) Terminal.PushInput(new InputEventKey { Pressed = true, Unicode = character });
	}

	private void Press(Key key) => Terminal.PushInput(new InputEventKey { Pressed = true, Keycode = key });

	[Fact]
	public void PowerShellAnswersTypedLines()
	{
		Load();
		var header = Terminal.Text;
		Assert.StartsWith("ReEdit Terminal - 0.1.3\n", header);
		WaitFor(() => LastLine.StartsWith("PS "));
		Type("1+2");
		Press(Key.Enter);
		// Waits for the result line and a new prompt; the caret must then sit at the end of the
		// last line.
		WaitFor(() => Terminal.Text.Split('\n').Contains("3") && LastLine.StartsWith("PS "));
		Assert.Equal((Terminal.GetLineCount() - 1, LastLine.Length), (Terminal.GetCaretLine(), Terminal.GetCaretColumn()));

		// Enter with the caret clicked onto an earlier, shorter line sends the prompt's line and leaves the rest.
		Type("2+3");
		Terminal.SetCaretLine(3);
		Press(Key.Enter);
		WaitFor(() => Terminal.Text.Split('\n').Contains("5") && LastLine.StartsWith("PS "));
		Assert.StartsWith(header, Terminal.Text);

		// Reads the private field by reflection to get the shell's pid, then checks that quitting
		// the scene ends the shell within ten seconds.
		var process = typeof(TerminalTextEdit).GetField("_psProcess", BindingFlags.NonPublic | BindingFlags.Instance);
		using var powerShell = Process.GetProcessById((int)((Godot.Collections.Dictionary)process.GetValue(Terminal))["pid"]);
		Quit();
		Assert.True(powerShell.WaitForExit(10000));
	}

	[Fact]
	public void BackspaceStopsAtThePrompt()
	{
		Load();
		var header = Terminal.Text;
		// With nothing typed, Backspace must not eat into the header.
		Press(Key.Backspace);
		Assert.Equal(header, Terminal.Text);
		Type("x");
		Assert.Equal(header + "x", Terminal.Text);
		Press(Key.Backspace);
		Assert.Equal(header, Terminal.Text);
	}

	[Fact]
	public void MissingPowerShellIsReported()
	{
		var path = Environment.GetEnvironmentVariable("PATH");
		// An empty temporary folder as PATH leaves no shell to start; the finally block restores
		// PATH even if Load throws.
		Environment.SetEnvironmentVariable("PATH", Directory.CreateTempSubdirectory().FullName);
		try
		{
			Load();
		}
		finally
		{
			Environment.SetEnvironmentVariable("PATH", path);
		}
		Assert.EndsWith("\n[Error: Failed to initialize PowerShell process.]\n", Terminal.Text);
		var lines = Terminal.GetLineCount();
		Press(Key.Enter);
		Assert.Equal(lines + 1, Terminal.GetLineCount());
	}
}
