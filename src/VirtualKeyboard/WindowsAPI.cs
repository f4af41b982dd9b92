using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using VirtualKeyboard.User32;

namespace VirtualKeyboard
{
    /// <summary>
    /// The Windows keyboard API (user32) as the keys and the keyboard use it: input languages,
    /// the text a key types, and simulated key presses.
    /// </summary>
    public static class WindowsAPI
    {
        private const uint INPUT_KEYBOARD = 1;
        private const uint KEYEVENTF_EXTENDEDKEY = 0x1;
        private const uint KEYEVENTF_KEYUP = 0x2;
        private const uint KEYEVENTF_UNICODE = 0x4;
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const uint WM_INPUTLANGCHANGEREQUEST = 0x50;

        /// <summary>
        /// Shift, Ctrl, Alt and AltGr, in the order of START's flags. START(byte) holds them down
        /// until UnLockSpecialKey.
        /// </summary>
        private static readonly byte[] SpecialKeys = { 16, 17, 18, 165 };
        private static readonly byte[] ExtendedKeys = { 33, 34, 35, 36, 37, 38, 39, 40, 45, 46, 91, 92, 93, 111, 144, 165 };
        private static readonly List<byte> heldKeys = new List<byte>();

        private static IntPtr simulationWindow;
        private static bool standAlone;
        private static IntPtr lastLanguage;
        private static DispatcherTimer languageWatch;

        /// <summary>
        /// Raised when the input language changes, through this class or outside it.
        /// </summary>
        public static event EventHandler LayoutChanged;

        public static IntPtr GetKeyboardLayout()
        {
            return GetKeyboardLayout(0);
        }

        /// <summary>
        /// The layout of the window that receives the typed input: the foreground window when
        /// stand-alone, else this thread.
        /// </summary>
        public static IntPtr GetInputLanguage()
        {
            if (!standAlone)
            {
                return GetKeyboardLayout();
            }
            return GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero));
        }

        public static List<long> GetAvailableKeyboardLayouts()
        {
            IntPtr[] layouts = new IntPtr[GetKeyboardLayoutList(0, null)];
            GetKeyboardLayoutList(layouts.Length, layouts);
            return layouts.Select(layout => layout.ToInt64()).ToList();
        }

        public static void ChangeLanguage(long id)
        {
            if (standAlone)
            {
                PostMessage(GetForegroundWindow(), WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, new IntPtr(id));
            }
            else
            {
                ActivateKeyboardLayout(new IntPtr(id), 0);
            }
            OnLayoutChanged();
        }

        public static void NextKeyboardLayout()
        {
            List<long> layouts = GetAvailableKeyboardLayouts();
            int index = layouts.IndexOf(GetInputLanguage().ToInt64());
            ChangeLanguage(layouts[(index + 1) % layouts.Count]);
        }

        private static void OnLayoutChanged()
        {
            lastLanguage = GetInputLanguage();
            LayoutChanged?.Invoke(null, EventArgs.Empty);
        }

        public static KeyActionReturn GetKeyActionSTR(byte vk)
        {
            return new KeyActionReturn
            {
                LowerCase = KeyText(vk),
                UpperCase = KeyText(vk, 16),
                AlterCase = KeyText(vk, 17, 18),
            };
        }

        public static TranslateMessageReturn TranslateMessage(byte vk)
        {
            return new TranslateMessageReturn { RightChar = KeyText(vk, 16, 161) };
        }

        /// <summary>
        /// The text the key types in the input language with the given keys held down.
        /// </summary>
        private static string KeyText(byte vk, params byte[] heldDown)
        {
            byte[] state = new byte[256];
            foreach (byte key in heldDown)
            {
                state[key] = 0x80;
            }
            IntPtr layout = GetInputLanguage();
            char[] text = new char[8];
            // Flag 4 keeps the keyboard state as it is; a dead key gives -1 and its own character.
            int length = ToUnicodeEx(vk, MapVirtualKeyEx(vk, 0, layout), state, text, text.Length, 4, layout);
            return new string(text, 0, Math.Abs(length));
        }

        public static void START(byte vk)
        {
            if (!SpecialKeys.Contains(vk))
            {
                Send(KeyInput(vk, false), KeyInput(vk, true));
            }
            else if (!heldKeys.Contains(vk))
            {
                heldKeys.Add(vk);
                Send(KeyInput(vk, false));
            }
        }

        public static void START(bool shift, bool ctrl, bool alt, bool altGr, byte vk)
        {
            bool[] pressed = { shift, ctrl, alt, altGr };
            List<INPUT> inputs = new List<INPUT>();
            for (int i = 0; i < pressed.Length; i++)
            {
                if (pressed[i]) inputs.Add(KeyInput(SpecialKeys[i], false));
            }
            inputs.Add(KeyInput(vk, false));
            inputs.Add(KeyInput(vk, true));
            for (int i = pressed.Length - 1; i >= 0; i--)
            {
                if (pressed[i]) inputs.Add(KeyInput(SpecialKeys[i], true));
            }
            Send(inputs.ToArray());
        }

        /// <summary>
        /// Types the text as Unicode input, whatever the layout.
        /// </summary>
        public static void START(string text)
        {
            Send(text.SelectMany(c => new[] { Input(0, c, KEYEVENTF_UNICODE), Input(0, c, KEYEVENTF_UNICODE | KEYEVENTF_KEYUP) }).ToArray());
        }

        /// <summary>
        /// Releases the modifiers that START(byte) holds down, last pressed first.
        /// </summary>
        public static void UnLockSpecialKey()
        {
            Send(heldKeys.AsEnumerable().Reverse().Select(vk => KeyInput(vk, true)).ToArray());
            heldKeys.Clear();
        }

        /// <summary>
        /// The toggle state of Caps, Num and Scroll Lock; for any other key, whether it is down.
        /// </summary>
        public static bool IsLocked(byte vk)
        {
            if (vk == 20 || vk == 144 || vk == 145)
            {
                return (GetKeyState(vk) & 1) != 0;
            }
            return (GetAsyncKeyState(vk) & 0x8000) != 0;
        }

        /// <summary>
        /// The language key's label: the input language's two-letter name.
        /// </summary>
        public static string GetModifierKey()
        {
            return new CultureInfo((int)(GetInputLanguage().ToInt64() & 0xFFFF)).TwoLetterISOLanguageName.ToUpperInvariant();
        }

        /// <summary>
        /// Remembers the keyboard's window and from then on watches the input language, so a
        /// change made outside this class raises LayoutChanged too.
        /// </summary>
        public static void SetKeyboardInputSimulationWindow(IntPtr window)
        {
            simulationWindow = window;
            if (languageWatch == null)
            {
                lastLanguage = GetInputLanguage();
                languageWatch = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.45) };
                languageWatch.Tick += (sender, e) =>
                {
                    if (GetInputLanguage() != lastLanguage) OnLayoutChanged();
                };
                languageWatch.Start();
            }
        }

        /// <summary>
        /// Stand-alone, the keyboard's window does not take the focus from the window typed into.
        /// </summary>
        public static void setStandAlone(bool value)
        {
            standAlone = value;
            if (simulationWindow != IntPtr.Zero)
            {
                int style = GetWindowLong(simulationWindow, GWL_EXSTYLE);
                SetWindowLong(simulationWindow, GWL_EXSTYLE, value ? style | WS_EX_NOACTIVATE : style & ~WS_EX_NOACTIVATE);
            }
        }

        private static INPUT KeyInput(byte vk, bool up)
        {
            uint flags = (ExtendedKeys.Contains(vk) ? KEYEVENTF_EXTENDEDKEY : 0) | (up ? KEYEVENTF_KEYUP : 0);
            return Input(vk, (ushort)MapVirtualKeyEx(vk, 0, GetInputLanguage()), flags);
        }

        private static INPUT Input(ushort vk, ushort scan, uint flags)
        {
            return new INPUT { type = INPUT_KEYBOARD, ki = new KEYBDINPUT { wVk = vk, wScan = scan, dwFlags = flags } };
        }

        private static void Send(params INPUT[] inputs)
        {
            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<INPUT>());
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        /// <summary>
        /// The two padding fields make up the size of the union's larger member, the mouse input,
        /// on 32-bit and 64-bit Windows alike.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct INPUT
        {
            public uint type;
            public KEYBDINPUT ki;
            private int padding1;
            private int padding2;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint threadId);

        [DllImport("user32.dll")]
        private static extern int GetKeyboardLayoutList(int count, [Out] IntPtr[] layouts);

        [DllImport("user32.dll")]
        private static extern IntPtr ActivateKeyboardLayout(IntPtr layout, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr window, IntPtr processId);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr window, uint message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKeyEx(uint code, uint mapType, IntPtr layout);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ToUnicodeEx(uint vk, uint scanCode, byte[] keyState, [Out] char[] text, int size, uint flags, IntPtr layout);

        [DllImport("user32.dll")]
        private static extern uint SendInput(uint count, INPUT[] inputs, int size);

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int vk);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vk);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr window, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr window, int index, int value);
    }
}
