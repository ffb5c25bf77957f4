/*
 * Pairs a window mode with a handle object; neither handle class holds state.
 */
using Godot;

namespace ReEdit;

public class HWND
{
    public Window.ModeEnum mode;
    public C_HwndGetHandle handle_;
}


public class C_HwndHandle
{
    
}

public class C_HwndGetHandle
{
    public C_HwndGetHandle(C_HwndHandle C_Handle)
    {
        
    }
}
