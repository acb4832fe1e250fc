// Stand-in for the web engine's value types, enums and input events.
using System;

namespace Awesomium.Core
{
    public struct AweRect
    {
        public AweRect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
    }

    /// <summary>
    /// Middle is missing here, unlike Awesomium's MouseButton, which also has it.
    /// </summary>
    public enum MouseButton { Left, Right }

    /// <summary>
    /// Only two of Awesomium's cursor types are here, so the cursor can only be reported as a
    /// pointer or a hand.
    /// </summary>
    public enum CursorType { Pointer, Hand }

    [Flags]
    public enum Modifiers { ShiftKey = 1, ControlKey = 2, AltKey = 4 }

    public enum WebKeyboardEventType { KeyDown, KeyUp, Char }

    public struct WebKeyboardEvent
    {
        public WebKeyboardEventType Type { get; set; }
        public VirtualKey VirtualKeyCode { get; set; }
        public Modifiers Modifiers { get; set; }
        public string KeyIdentifier { get; set; }
        public string Text { get; set; }
    }

    // Windows virtual-key codes.
    public enum VirtualKey
    {
        /// <summary>
        /// Only a subset of the virtual-key codes is listed, fewer than Awesomium's VirtualKey has.
        /// </summary>
        None = 0, Back = 8, Tab = 9, Clear = 12, Return = 13, Menu = 18, Pause = 19, Capital = 20, Escape = 27,
        Space = 32, Prior = 33, Next = 34, End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40,
        Print = 42, Insert = 45, Delete = 46, Help = 47,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LWin = 91, RWin = 92,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 106, Add = 107, Separator = 108, Subtract = 109, Decimal = 110, Divide = 111,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        NumLock = 144, Scroll = 145, LShift = 160, RShift = 161, LControl = 162, RControl = 163, LMenu = 164, RMenu = 165,
        Oem1 = 186, OemPlus = 187, OemComma = 188, OemMinus = 189, OemPeriod = 190, OemQuestion = 191, Oemtilde = 192,
        Oem4 = 219, Oem6 = 221, Oem7 = 222, OemBackslash = 226
    }
}
