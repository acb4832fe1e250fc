/*
 * Converts Unity input into Awesomium input types and adds a few small interop helpers.
 * GetKeyboardEvent is the main path: it takes a Unity GUI Event and builds a WebKeyboardEvent,
 * calling MapKeys for the virtual key code and MapModifiers for the modifier flags. GetMouseButton
 * instead polls Unity's Input state directly rather than reading an event. The remaining members
 * look up a WebUIComponent on a GameObject, check the operating system, test native pointers for
 * zero and wrap them in HandleRef values. Nothing here keeps state, so the methods can be called
 * in any order and on any frame.
 */
using System.Runtime.CompilerServices;
using Awesomium.Core;
using UnityEngine;

namespace Awesomium.Unity {
    /// <summary>
    /// Static class with no fields; GetKeyboardEvent and GetWebUIComponent are extension methods,
    /// so they can be called as e.GetKeyboardEvent() or gameObject.GetWebUIComponent().
    /// </summary>
    public static class Utilities {
        /// <summary>
        /// The left button wins when both buttons are held, and the middle button is never checked.
        /// Nothing pressed or released also returns Left, so the result alone cannot tell "no button" from a
        /// left click.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static MouseButton GetMouseButton ()
        {
            MouseButton result;
            // GetMouseButtonUp is checked as well as GetMouseButton because on the frame a button
            // is released the held check is already false; without it a release would fall through
            // to the next test.
            if (Input.GetMouseButton (0) || Input.GetMouseButtonUp (0)) {
                result = MouseButton.Left;
            } else if (Input.GetMouseButton (1) || Input.GetMouseButtonUp (1)) {
                result = MouseButton.Right;
            } else {
                result = MouseButton.Left;
            }
            return result;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public static WebKeyboardEvent GetKeyboardEvent (this Event e)
        {
            // A freshly constructed event is the result for every event type other than KeyUp and
            // KeyDown, which leave through the early return below with no fields set.
            WebKeyboardEvent result = new WebKeyboardEvent ();
            // A key release carries only the mapped virtual key and modifiers, never text.
            if (e.type == EventType.KeyUp) {
                result.Type = WebKeyboardEventType.KeyUp;
                result.VirtualKeyCode = MapKeys (e);
                result.Modifiers = MapModifiers (e);
                // Tab is the one key given an explicit key identifier; "U+0009" is the Unicode
                // code point form of the tab character.
                if (result.VirtualKeyCode == VirtualKey.Tab) {
                    result.KeyIdentifier = "U+0009";
                }
            } else {
                // Any non-key event, such as a mouse or repaint event, stops here and returns the
                // empty result.
                if (e.type != EventType.KeyDown) {
                    return result;
                }
                // A KeyDown with a non-zero character becomes a Char event that carries text but
                // no virtual key code. A KeyDown with '\0' becomes a KeyDown event that carries
                // the mapped key code but no text.
                if (e.character != '\0') {
                    char c;
                    // A typed newline is delivered as a carriage return, so Enter produces "\r" as
                    // text.
                    if (e.character == '\n') {
                        c = '\r';
                    } else {
                        c = e.character;
                    }
                    result.Type = WebKeyboardEventType.Char;
                    // Text is always four characters long: the typed character followed by three
                    // '\0' padding characters. Typing 'a' gives "a\0\0\0" with Length 4.
                    result.Text = new string (new char[] {
                        c,
                        '\0',
                        '\0',
                        '\0'
                    });
                    result.Modifiers = MapModifiers (e);
                } else {
                    // Keys that carry no character, such as arrows, F-keys or Delete, take this
                    // branch and arrive as KeyDown.
                    result.Type = WebKeyboardEventType.KeyDown;
                    result.VirtualKeyCode = MapKeys (e);
                }
                // Only the KeyDown branch sets VirtualKeyCode, so this matches when that branch
                // mapped KeyCode.Tab.
                if (result.VirtualKeyCode == VirtualKey.Tab) {
                    result.KeyIdentifier = "U+0009";
                }
                // Runs for both the Char and the KeyDown result, so the KeyDown branch gets its
                // modifiers here rather than inside its own block.
                result.Modifiers = MapModifiers (e);
            }
            return result;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Modifiers MapModifiers (Event e)
        {
            // Builds a bit mask with shift = 1, control = 2 and alt = 4, combined by OR. For
            // example, Ctrl+Shift gives 3 and Ctrl+Alt+Shift gives 7. No keys held gives 0. The
            // integer is cast straight to Modifiers, so these bit values are what the result
            // carries.
            int num = 0;
            if (e.control) {
                num |= 2;
            }
            if (e.alt) {
                num |= 4;
            }
            if (e.shift) {
                num |= 1;
            }
            return (Modifiers)num;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public static VirtualKey MapKeys (Event e)
        {
            // Pure lookup of e.keyCode with no use of e.character, so the result is the same
            // whether or not Shift is held.
            KeyCode keyCode = e.keyCode;

            // Several Unity key codes share one virtual key: shifted symbols map to the key that
            // types them on a US layout. For example, Exclaim gives D1, At gives D2, and Colon and
            // Semicolon both give Oem1.
            switch (keyCode) {
            case KeyCode.Backspace:
                return VirtualKey.Back;
            case KeyCode.Delete:
                return VirtualKey.Delete;
            case KeyCode.Tab:
                return VirtualKey.Tab;
            case KeyCode.Clear:
                return VirtualKey.Clear;
            case KeyCode.Return:
                return VirtualKey.Return;
            case KeyCode.Pause:
                return VirtualKey.Pause;
            case KeyCode.Escape:
                return VirtualKey.Escape;
            case KeyCode.Space:
                return VirtualKey.Space;
            case KeyCode.Keypad0:
                return VirtualKey.NumPad0;
            case KeyCode.Keypad1:
                return VirtualKey.NumPad1;
            case KeyCode.Keypad2:
                return VirtualKey.NumPad2;
            case KeyCode.Keypad3:
                return VirtualKey.NumPad3;
            case KeyCode.Keypad4:
                return VirtualKey.NumPad4;
            case KeyCode.Keypad5:
                return VirtualKey.NumPad5;
            case KeyCode.Keypad6:
                return VirtualKey.NumPad6;
            case KeyCode.Keypad7:
                return VirtualKey.NumPad7;
            case KeyCode.Keypad8:
                return VirtualKey.NumPad8;
            case KeyCode.Keypad9:
                return VirtualKey.NumPad9;
            case KeyCode.KeypadPeriod:
                return VirtualKey.Decimal;
            case KeyCode.KeypadDivide:
                return VirtualKey.Divide;
            case KeyCode.KeypadMultiply:
                return VirtualKey.Multiply;
            case KeyCode.KeypadMinus:
                return VirtualKey.Subtract;
            case KeyCode.KeypadPlus:
                return VirtualKey.Add;
            // The keypad Enter key maps to Separator, not Return, so it is reported differently
            // from the main Enter key.
            case KeyCode.KeypadEnter:
                return VirtualKey.Separator;
            // KeypadEquals, AltGr and SysReq are listed but deliberately return None, the same
            // value as unlisted keys.
            case KeyCode.KeypadEquals:
                return VirtualKey.None;
            case KeyCode.UpArrow:
                return VirtualKey.Up;
            case KeyCode.DownArrow:
                return VirtualKey.Down;
            case KeyCode.RightArrow:
                return VirtualKey.Right;
            case KeyCode.LeftArrow:
                return VirtualKey.Left;
            case KeyCode.Insert:
                return VirtualKey.Insert;
            case KeyCode.Home:
                return VirtualKey.Home;
            case KeyCode.End:
                return VirtualKey.End;
            case KeyCode.PageUp:
                return VirtualKey.Prior;
            case KeyCode.PageDown:
                return VirtualKey.Next;
            case KeyCode.F1:
                return VirtualKey.F1;
            case KeyCode.F2:
                return VirtualKey.F2;
            case KeyCode.F3:
                return VirtualKey.F3;
            case KeyCode.F4:
                return VirtualKey.F4;
            case KeyCode.F5:
                return VirtualKey.F5;
            case KeyCode.F6:
                return VirtualKey.F6;
            case KeyCode.F7:
                return VirtualKey.F7;
            case KeyCode.F8:
                return VirtualKey.F8;
            case KeyCode.F9:
                return VirtualKey.F9;
            case KeyCode.F10:
                return VirtualKey.F10;
            case KeyCode.F11:
                return VirtualKey.F11;
            case KeyCode.F12:
                return VirtualKey.F12;
            case KeyCode.F13:
                return VirtualKey.F13;
            case KeyCode.F14:
                return VirtualKey.F14;
            case KeyCode.F15:
                return VirtualKey.F15;
            case KeyCode.Numlock:
                return VirtualKey.NumLock;
            case KeyCode.CapsLock:
                return VirtualKey.Capital;
            case KeyCode.ScrollLock:
                return VirtualKey.Scroll;
            case KeyCode.RightShift:
                return VirtualKey.RShift;
            case KeyCode.LeftShift:
                return VirtualKey.LShift;
            case KeyCode.RightControl:
                return VirtualKey.RControl;
            case KeyCode.LeftControl:
                return VirtualKey.LControl;
            case KeyCode.RightAlt:
                return VirtualKey.RMenu;
            case KeyCode.LeftAlt:
                return VirtualKey.LMenu;
            // The Apple and Windows command keys on each side map to the same LWin or RWin virtual
            // key.
            case KeyCode.RightApple:
                return VirtualKey.RWin;
            case KeyCode.LeftApple:
                return VirtualKey.LWin;
            case KeyCode.RightWindows:
                return VirtualKey.RWin;
            case KeyCode.LeftWindows:
                return VirtualKey.LWin;
            case KeyCode.AltGr:
                return VirtualKey.None;
            case KeyCode.Help:
                return VirtualKey.Help;
            case KeyCode.Print:
                return VirtualKey.Print;
            case KeyCode.SysReq:
                return VirtualKey.None;
            // Break shares the Pause virtual key, so the two cannot be told apart after mapping.
            case KeyCode.Break:
                return VirtualKey.Pause;
            case KeyCode.Menu:
                return VirtualKey.Menu;
            case KeyCode.Alpha0:
                return VirtualKey.D0;
            case KeyCode.Alpha1:
                return VirtualKey.D1;
            case KeyCode.Alpha2:
                return VirtualKey.D2;
            case KeyCode.Alpha3:
                return VirtualKey.D3;
            case KeyCode.Alpha4:
                return VirtualKey.D4;
            case KeyCode.Alpha5:
                return VirtualKey.D5;
            case KeyCode.Alpha6:
                return VirtualKey.D6;
            case KeyCode.Alpha7:
                return VirtualKey.D7;
            case KeyCode.Alpha8:
                return VirtualKey.D8;
            case KeyCode.Alpha9:
                return VirtualKey.D9;
            // From here down to Underscore, symbol key codes reuse the digit or OEM key of the
            // US-layout key that produces them, as described above.
            case KeyCode.Exclaim:
                return VirtualKey.D1;
            case KeyCode.DoubleQuote:
                return VirtualKey.Oem7;
            case KeyCode.Hash:
                return VirtualKey.D3;
            case KeyCode.Dollar:
                return VirtualKey.D4;
            case KeyCode.Ampersand:
                return VirtualKey.D7;
            case KeyCode.Quote:
                return VirtualKey.Oem7;
            case KeyCode.LeftParen:
                return VirtualKey.D9;
            case KeyCode.RightParen:
                return VirtualKey.D0;
            case KeyCode.Asterisk:
                return VirtualKey.D8;
            case KeyCode.Plus:
                return VirtualKey.OemPlus;
            case KeyCode.Comma:
                return VirtualKey.OemComma;
            case KeyCode.Minus:
                return VirtualKey.OemMinus;
            case KeyCode.Period:
                return VirtualKey.OemPeriod;
            case KeyCode.Slash:
                return VirtualKey.OemQuestion;
            case KeyCode.Colon:
                return VirtualKey.Oem1;
            case KeyCode.Semicolon:
                return VirtualKey.Oem1;
            case KeyCode.Less:
                return VirtualKey.OemComma;
            case KeyCode.Equals:
                return VirtualKey.OemPlus;
            case KeyCode.Greater:
                return VirtualKey.OemPeriod;
            case KeyCode.Question:
                return VirtualKey.OemQuestion;
            case KeyCode.At:
                return VirtualKey.D2;
            case KeyCode.LeftBracket:
                return VirtualKey.Oem4;
            case KeyCode.Backslash:
                return VirtualKey.OemBackslash;
            case KeyCode.RightBracket:
                return VirtualKey.Oem6;
            case KeyCode.Caret:
                return VirtualKey.D6;
            case KeyCode.Underscore:
                return VirtualKey.OemMinus;
            case KeyCode.BackQuote:
                return VirtualKey.Oemtilde;
            case KeyCode.A:
                return VirtualKey.A;
            case KeyCode.B:
                return VirtualKey.B;
            case KeyCode.C:
                return VirtualKey.C;
            case KeyCode.D:
                return VirtualKey.D;
            case KeyCode.E:
                return VirtualKey.E;
            case KeyCode.F:
                return VirtualKey.F;
            case KeyCode.G:
                return VirtualKey.G;
            case KeyCode.H:
                return VirtualKey.H;
            case KeyCode.I:
                return VirtualKey.I;
            case KeyCode.J:
                return VirtualKey.J;
            case KeyCode.K:
                return VirtualKey.K;
            case KeyCode.L:
                return VirtualKey.L;
            case KeyCode.M:
                return VirtualKey.M;
            case KeyCode.N:
                return VirtualKey.N;
            case KeyCode.O:
                return VirtualKey.O;
            case KeyCode.P:
                return VirtualKey.P;
            case KeyCode.Q:
                return VirtualKey.Q;
            case KeyCode.R:
                return VirtualKey.R;
            case KeyCode.S:
                return VirtualKey.S;
            case KeyCode.T:
                return VirtualKey.T;
            case KeyCode.U:
                return VirtualKey.U;
            case KeyCode.V:
                return VirtualKey.V;
            case KeyCode.W:
                return VirtualKey.W;
            case KeyCode.X:
                return VirtualKey.X;
            case KeyCode.Y:
                return VirtualKey.Y;
            case KeyCode.Z:
                return VirtualKey.Z;
            // Any key code not listed, for example mouse-button or joystick codes, yields None.
            default:
                return VirtualKey.None;
            }
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public static WebUIComponent GetWebUIComponent (this GameObject gameObject)
        {
            // Returns the first WebUIComponent on the object, or null when none is attached.
            return gameObject.GetComponent<WebUIComponent> ();
        }

        public static bool IsWindows {
            // Evaluated on every access with no caching; it reports the operating system of the
            // running process.
            get { return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform (System.Runtime.InteropServices.OSPlatform.Windows); }
        }

        public static bool IsZero (System.IntPtr ptr)
        {
            // True only for a null native pointer; any other value, valid or not, returns false.
            return ptr == System.IntPtr.Zero;
        }

        public static System.Runtime.InteropServices.HandleRef ToHandleRef (System.IntPtr ptr, object wrapper)
        {
            // HandleRef keeps the wrapper object reachable for the duration of a platform-invoke
            // call, so the garbage collector cannot finalize it while native code is still using
            // ptr.
            return new System.Runtime.InteropServices.HandleRef (wrapper, ptr);
        }

        public static System.Runtime.InteropServices.HandleRef ToHandleRef (System.IntPtr ptr)
        {
            // With a null wrapper nothing is kept alive; only the raw pointer is passed, so the
            // caller must keep the owning object reachable itself.
            return new System.Runtime.InteropServices.HandleRef (null, ptr);
        }
    }
}
