using Godot;
using System;

[Tool]
public partial class TerminalTextEdit : TextEdit
{
	// PowerShell process handles
	private Godot.Collections.Dictionary _psProcess = new();
	private FileAccess _psOutputPipe;
	private FileAccess _psInputPipe;

	private int _protectedLine;
	private int _protectedColumn;
	private bool _isUpdatingText = false;

	public override void _Ready()
	{
		// Set up initial header text
		Text = "ReEdit Terminal - 0.1.3\n" +
			   "Windows PowerShell\n" +
			   "Copyright (C) Microsoft Corporation. All rights reserved.\n\n" +
			   "Try the new cross-platform PowerShell https://aka.ms/pscore6\n\n";

		// Initialize protection bounds to end of the current prompt
		_protectedLine = GetLineCount() - 1;
		// The header ends with a newline, so the last line is empty and the prompt starts at
		// column 0.
		_protectedColumn = GetLine(_protectedLine).Length;

		// Lock caret to current prompt area
		SetCaretLine(_protectedLine);
		SetCaretColumn(_protectedColumn);

		// Connect text changed event
		TextChanged += OnTextChanged;

		// Launch instance of Windows PowerShell
		StartPowerShell();
	}

	private void StartPowerShell()
	{
		// Configure PowerShell process parameters
		string[] args = { "-NoExit", "-NoProfile", "-Command", "$OutputEncoding = [System.Text.Encoding]::UTF8" };
		_psProcess = OS.ExecuteWithPipe("powershell.exe", args);

		// An empty dictionary means the launch failed; the pipes stay null, so _Process and Enter
		// skip all pipe work.
		if (_psProcess.Count == 0)
		{
			AppendSystemText("\n[Error: Failed to initialize PowerShell process.]\n");
			return;
		}

		// Godot returns one "stdio" pipe that serves both reading output and writing input.
		_psOutputPipe = (FileAccess)_psProcess["stdio"];
		_psInputPipe = (FileAccess)_psProcess["stdio"];
	}

	public override void _GuiInput(InputEvent @event)
	{
		if (@event is InputEventKey keyEvent && keyEvent.Pressed)
		{
			// Protect against backspace deleting past the current prompt
			if (keyEvent.Keycode == Key.Backspace)
			{
				int currentLine = GetCaretLine();
				int currentColumn = GetCaretColumn();

				// Check if backspace would cross the permission barrier
				if (currentLine < _protectedLine ||
				   (currentLine == _protectedLine && currentColumn <= _protectedColumn))
				{
					// Consuming the event stops TextEdit's own backspace, so the caret at or
					// before the prompt start cannot erase protected text.
					AcceptEvent();
					return;
				}
			}

			// Handle newline submission
			if (keyEvent.Keycode == Key.Enter || keyEvent.Keycode == Key.KpEnter)
			{
				// Grab the command typed on the prompt line, wherever the caret was clicked
				string currentLineText = GetLine(_protectedLine).Substring(_protectedColumn).Trim();

				if (!string.IsNullOrWhiteSpace(currentLineText))
				{
					// Pipe the lines to ps commands
					if (_psInputPipe != null)
					{
						_psInputPipe.StoreLine(currentLineText);
					}
				}

				// Move editor line manually before execution
				_isUpdatingText = true;
				// The new line goes at the end, so earlier read-only lines are not split.
				SetCaretLine(GetLineCount() - 1);
				SetCaretColumn(GetLine(GetLineCount() - 1).Length);
				InsertTextAtCaret("\n");
				// The new last line becomes the prompt, so everything above it is now read-only.
				_protectedLine = GetLineCount() - 1;
				_protectedColumn = 0;
				_isUpdatingText = false;

				// Consumed so TextEdit does not add a second newline.
				AcceptEvent();
			}
		}
	}

	private void OnTextChanged()
	{
		// Skips changes made by this class itself, which move the caret on purpose.
		if (_isUpdatingText) return;

		int currentLine = GetCaretLine();
		int currentColumn = GetCaretColumn();

		// Ensure cursor remains within editable bounds
		if (currentLine < _protectedLine || (currentLine == _protectedLine && currentColumn < _protectedColumn))
		{
			_isUpdatingText = true;
			SetCaretLine(_protectedLine);
			// Snaps to the end of the prompt line, not to the protected column.
			SetCaretColumn(GetLine(_protectedLine).Length);
			_isUpdatingText = false;
		}
	}

	public override void _Process(double delta)
	{
		// Check if there is output waiting on the PowerShell stream
		if (_psOutputPipe != null && _psOutputPipe.GetLength() > 0)
		{
			string incomingText = _psOutputPipe.GetAsText();
			if (!string.IsNullOrEmpty(incomingText))
			{
				AppendSystemText(incomingText);
			}
		}
	}

	private void AppendSystemText(string incoming)
	{
		_isUpdatingText = true;

		// Move cursor to the very end to safely insert system outputs
		SetCaretLine(GetLineCount() - 1);
		SetCaretColumn(GetLine(GetLineCount() - 1).Length);

		// Output always goes at the end of the text, and the prompt is then re-marked after it.
		InsertTextAtCaret(incoming);

		// Relock protection trackers to the newly drawn prompt line
		_protectedLine = GetLineCount() - 1;
		_protectedColumn = GetLine(_protectedLine).Length;

		SetCaretLine(_protectedLine);
		SetCaretColumn(_protectedColumn);

		_isUpdatingText = false;
	}

	// Clean up background process on close
	public override void _ExitTree()
	{
		// The "pid" key exists only if the launch succeeded.
		if (_psProcess.Count > 0 && _psProcess.ContainsKey("pid"))
		{
			OS.Kill((int)_psProcess["pid"]);
		}
	}
}
