/*
 * Lets the user resize a Control by dragging its edges. Edge handles are added as siblings of the
 * target and laid over its edges, and they move whenever the target moves or resizes. Size is
 * applied through CustomMinimumSize, so a parent container grows the target rather than it being
 * sized directly. All handles share one set of drag fields: a press records the starting mouse
 * position and size, and each motion applies the mouse offset along the pressed handle's
 * direction, clamped to the limits.
 */
using Godot;

[GlobalClass]
public partial class UIResizerComponent : Node
{
    // --- Configurable Exported Properties ---
    [ExportGroup("Target")]
    [Export]
    public Control TargetNode { get; set; }

    [ExportGroup("Active Edges")]
    [Export] public bool EnableLeft { get; set; } = false;
    [Export] public bool EnableRight { get; set; } = true;
    [Export] public bool EnableTop { get; set; } = false;
    [Export] public bool EnableBottom { get; set; } = false;

    [ExportGroup("Constraints")]
    [Export] public float MinWidth { get; set; } = 200.0f;
    [Export] public float MaxWidth { get; set; } = 9999.0f;
    [Export] public float MinHeight { get; set; } = 50.0f;
    [Export] public float MaxHeight { get; set; } = 9999.0f;

    // --- Cache / Internal State ---
    private Control _target;
    private bool _isDragging = false;
    private Vector2 _activeDirections = Vector2.Zero;
    private Vector2 _initialMouseGlobalPos = Vector2.Zero;
    private Vector2 _initialTargetMinSize = Vector2.Zero;

    [ExportGroup("Handle Settings")]
    [Export] public float HandleThickness { get; set; } = 15.0f;
    [Export] public bool MakeHandlesVisibleForDebugging { get; set; } = false;

    public override void _Ready()
    {
        // An explicit TargetNode takes priority; otherwise the parent is used only if it is a
        // Control.
        _target = TargetNode ?? GetParent() as Control;

        if (_target is null)
        {
            GD.PrintErr($"UIResizerComponent on '{Name}' requires a Control node!");
            return;
        }

        // Deferred because Godot refuses new children on a parent that is still setting up its
        // children during ready.
        Callable.From(InitializeHandles).CallDeferred();
    }

    private void InitializeHandles()
    {
        // Handles live in the target's parent, not inside the target, so no handles are made when
        // that parent is not a Control.
        var canvasContext = _target.GetParent() as Control;
        if (canvasContext is null) return;

        if (EnableLeft)   CreateHandle(canvasContext, Control.LayoutPreset.CenterLeft,  Control.CursorShape.Hsize,  new Vector2(-1, 0));
        if (EnableRight)  CreateHandle(canvasContext, Control.LayoutPreset.CenterRight, Control.CursorShape.Hsize,  new Vector2(1, 0));
        if (EnableTop)    CreateHandle(canvasContext, Control.LayoutPreset.TopWide,     Control.CursorShape.Vsize,  new Vector2(0, -1));
        if (EnableBottom) CreateHandle(canvasContext, Control.LayoutPreset.BottomWide,  Control.CursorShape.Vsize,  new Vector2(0, 1));
    }

    private void CreateHandle(Control canvasContext, Control.LayoutPreset preset, Control.CursorShape cursor, Vector2 dragDirection)
    {
        var handle = new Control
        {
            Name = $"ResizeHandle_{preset}"
        };

        canvasContext.AddChild(handle);
        // As the last child it is drawn above its siblings and is first to receive mouse input.
        canvasContext.MoveChild(handle, canvasContext.GetChildCount() - 1);

        // Stop makes the handle consume mouse events, so its GuiInput fires instead of passing
        // through.
        handle.MouseFilter = Control.MouseFilterEnum.Stop;
        handle.MouseDefaultCursorShape = cursor;

        if (MakeHandlesVisibleForDebugging)
        {
            var colorRect = new ColorRect
            {
                Color = new Color(1, 0, 0, 0.4f),
                MouseFilter = Control.MouseFilterEnum.Ignore
            };
            // The debug rect ignores the mouse so clicks still reach the handle beneath it.
            handle.AddChild(colorRect);
            colorRect.SetAnchorsAndOffsetsPreset(Control.LayoutPreset.FullRect);
        }

        handle.GuiInput += (@event) => OnHandleGuiInput(@event, dragDirection);

        // Update geometry whenever the target resizes or moves
        void updatePosition() => UpdateHandleGeometry(handle, preset);
        updatePosition();
        // The first call places the handle at once; these signals keep it on the edge afterwards.
        _target.Resized += () => updatePosition();
        _target.ItemRectChanged += () => updatePosition();
    }

    // ROBUST WORKAROUND: Calculate absolute overlays for flat boxes manually
    private void UpdateHandleGeometry(Control handle, Control.LayoutPreset preset)
    {
        if (!GodotObject.IsInstanceValid(_target) || !_target.IsInsideTree()) return;

        var pos = _target.GlobalPosition;
        var size = _target.Size;

        switch (preset)
        {
            case Control.LayoutPreset.CenterLeft:
                // Each handle straddles its edge, half its thickness on each side: a target at
                // x=100 with width 300 and thickness 15 gets a right handle from 392.5 to 407.5.
                handle.GlobalPosition = new Vector2(pos.X - (HandleThickness / 2.0f), pos.Y);
                handle.Size = new Vector2(HandleThickness, size.Y);
                break;
            case Control.LayoutPreset.CenterRight:
                handle.GlobalPosition = new Vector2(pos.X + size.X - (HandleThickness / 2.0f), pos.Y);
                handle.Size = new Vector2(HandleThickness, size.Y);
                break;
            case Control.LayoutPreset.TopWide:
                handle.GlobalPosition = new Vector2(pos.X, pos.Y - (HandleThickness / 2.0f));
                handle.Size = new Vector2(size.X, HandleThickness);
                break;
            case Control.LayoutPreset.BottomWide:
                handle.GlobalPosition = new Vector2(pos.X, pos.Y + size.Y - (HandleThickness / 2.0f));
                handle.Size = new Vector2(size.X, HandleThickness);
                break;
        }
    }

    private void OnHandleGuiInput(InputEvent @event, Vector2 direction)
    {
        if (@event is InputEventMouseButton mouseButtonEvent && mouseButtonEvent.ButtonIndex == MouseButton.Left)
        {
            // A press starts the drag and a release ends it and clears the direction.
            _isDragging = mouseButtonEvent.Pressed;
            _activeDirections = _isDragging ? direction : Vector2.Zero;

            if (_isDragging)
            {
                _initialMouseGlobalPos = _target.GetGlobalMousePosition();
                // A zero custom minimum falls back to the current Size, so the first drag starts
                // from the visible size rather than from zero.
                _initialTargetMinSize = _target.CustomMinimumSize == Vector2.Zero
                    ? _target.Size
                    : _target.CustomMinimumSize;
            }
        }
        // Matching the stored direction means only the handle that was pressed responds to motion.
        if (@event is InputEventMouseMotion && _isDragging && _activeDirections == direction)
        {
            var globalMouse = _target.GetGlobalMousePosition();
            var deltaMouse = globalMouse - _initialMouseGlobalPos;

            // A negative direction flips the offset: moving the mouse +50 grows the right edge
            // from 300 to 350 but shrinks the left edge from 300 to 250.
            var targetWidth = _initialTargetMinSize.X + (deltaMouse.X * _activeDirections.X);
            var targetHeight = _initialTargetMinSize.Y + (deltaMouse.Y * _activeDirections.Y);

            var inherentMin = _target.GetMinimumSize();
            // The lower bound is the larger of the setting and the control's own minimum, e.g.
            // MinWidth 200 with content needing 240 gives 240.
            var usableMinWidth = Mathf.Max(MinWidth, inherentMin.X);
            var usableMinHeight = Mathf.Max(MinHeight, inherentMin.Y);

            var clampedWidth = Mathf.Clamp(targetWidth, usableMinWidth, MaxWidth);
            var clampedHeight = Mathf.Clamp(targetHeight, usableMinHeight, MaxHeight);

            // Only the dragged axis is written; the other keeps its current custom minimum.
            _target.CustomMinimumSize = new Vector2(
                (_activeDirections.X != 0.0f) ? clampedWidth : _target.CustomMinimumSize.X,
                (_activeDirections.Y != 0.0f) ? clampedHeight : _target.CustomMinimumSize.Y
            );
        }
    }
}
