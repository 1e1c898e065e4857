/*
 * Builds the JIS (Japanese) keyboard's key table, which the base layout class keeps in
 * KeyboardLayoutList. The constructor fills the table at once, so the list is ready as soon as an
 * instance exists. Each entry ties three things together: a numeric virtual-key code from the
 * Windows Forms Keys enum, the label shown for the key (keyName), and one or more strings that
 * stand for that key (inputText). A key can therefore be found by its code, its label or any of
 * its text aliases, depending on how the base class searches the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows;

namespace KeypadUtility.Keyboard.KeyboardLayout
{
	/// <summary>
	/// Adds no members of its own beyond the constructor and the table builder. Every other piece,
	/// including the KEY_* name constants and KEY_CODE_WIN, comes from BaseKeyboardLayout.
	/// </summary>
	public class JISKeyboardLayout : BaseKeyboardLayout
	{
		/// <summary>
		/// Calls InitializeKeyboardList directly, so KeyboardLayoutList is never left unset after
		/// construction. Each new instance gets its own freshly built list rather than sharing one.
		/// </summary>
		public JISKeyboardLayout()
		{
			// KeyboardLayoutList初期化
			InitializeKeyboardList();
		}

		/// <summary>
		/// キーボード配列リストを初期化
		/// </summary>
		private void InitializeKeyboardList()
		{
			// Replaces KeyboardLayoutList as a whole instead of adding to it. Entries run roughly
			// in physical row order: Escape and F1–F12, the number row, editing and modifier keys,
			// letters, punctuation, the navigation block, arrows and the numeric keypad. Codes are
			// the Keys values cast to int. For example, Keys.A is 65, and its entry shows "A" and
			// accepts both "A" and "a". Punctuation entries carry JIS labels, so Oem7 shows "^",
			// Oem3 shows "@", Oemplus shows ";" and Oem1 shows ":". The Windows key uses
			// KEY_CODE_WIN because the Keys enum only has LWin and RWin. Alt (a modifier flag in
			// the Keys enum) and Menu (the Alt virtual key) have the same label and text and
			// differ only in code. Oem5 and Oem102 are both labelled "\", but only Oem5 lists the
			// literal "\" among its texts.
			KeyboardLayoutList = new List<KeyboardLayout>()
            {
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Escape, keyName=KEY_ESC, inputText = new List<string>(){KEY_ESCAPE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F1, keyName=KEY_F1, inputText = new List<string>(){KEY_F1} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F2, keyName=KEY_F2, inputText = new List<string>(){KEY_F2} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F3, keyName=KEY_F3, inputText = new List<string>(){KEY_F3} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F4, keyName=KEY_F4, inputText = new List<string>(){KEY_F4} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F5, keyName=KEY_F5, inputText = new List<string>(){KEY_F5} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F6, keyName=KEY_F6, inputText = new List<string>(){KEY_F6} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F7, keyName=KEY_F7, inputText = new List<string>(){KEY_F7} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F8, keyName=KEY_F8, inputText = new List<string>(){KEY_F8} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F9, keyName=KEY_F9, inputText = new List<string>(){KEY_F9} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F10, keyName=KEY_F10, inputText = new List<string>(){KEY_F10} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F11, keyName=KEY_F11, inputText = new List<string>(){KEY_F11} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F12, keyName=KEY_F12, inputText = new List<string>(){KEY_F12} },

				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D1, keyName="1", inputText = new List<string>(){"1"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D2, keyName="2", inputText = new List<string>(){"2"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D3, keyName="3", inputText = new List<string>(){"3"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D4, keyName="4", inputText = new List<string>(){"4"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D5, keyName="5", inputText = new List<string>(){"5"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D6, keyName="6", inputText = new List<string>(){"6"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D7, keyName="7", inputText = new List<string>(){"7"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D8, keyName="8", inputText = new List<string>(){"8"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D9, keyName="9", inputText = new List<string>(){"9"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D0, keyName="0", inputText = new List<string>(){"0"} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.OemMinus, keyName="-", inputText = new List<string>(){"-", KEY_OEM_MINUS} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem7, keyName="^", inputText = new List<string>(){"^", KEY_OEM_7, KEY_OEM_QUOTES } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem5, keyName=@"\", inputText = new List<string>(){@"\", KEY_OEM_5, KEY_OEM_PIPE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Back, keyName=KEY_BACK, inputText = new List<string>(){KEY_BACK} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Tab, keyName=KEY_TAB, inputText = new List<string>(){KEY_TAB} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.CapsLock, keyName=KEY_CAPSLOCK, inputText = new List<string>(){KEY_CAPSLOCK, KEY_CAPITAL} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Enter, keyName=KEY_ENTER, inputText = new List<string>(){KEY_ENTER, KEY_RETURN} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.ShiftKey, keyName=KEY_SHIFT, inputText = new List<string>(){KEY_SHIFT, KEY_SHIFTKEY} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.LShiftKey, keyName=KEY_L_SHIFT, inputText = new List<string>(){KEY_L_SHIFT, KEY_L_SHIFTKEY} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.RShiftKey, keyName=KEY_R_SHIFT, inputText = new List<string>(){KEY_R_SHIFT, KEY_R_SHIFTKEY } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.ControlKey, keyName=KEY_CTRL, inputText = new List<string>(){KEY_CTRL, KEY_CONTROLKEY} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.LControlKey, keyName=KEY_L_CTRL, inputText = new List<string>(){KEY_L_CTRL, KEY_L_CONTROLKEY} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.RControlKey, keyName=KEY_R_CTRL, inputText = new List<string>(){KEY_R_CTRL, KEY_R_CONTROLKEY} },
				new KeyboardLayout{ keysCode=KEY_CODE_WIN, keyName=KEY_WIN, inputText = new List<string>(){KEY_WIN} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.LWin, keyName=KEY_L_WIN, inputText = new List<string>(){KEY_L_WIN, KEY_LWIN} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.RWin, keyName=KEY_R_WIN, inputText = new List<string>(){KEY_R_WIN, KEY_RWIN} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Alt, keyName=KEY_ALT, inputText = new List<string>(){KEY_ALT} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Menu, keyName=KEY_ALT, inputText = new List<string>(){KEY_ALT} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.LMenu, keyName=KEY_L_ALT, inputText = new List<string>(){KEY_L_ALT, KEY_LMENU} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.RMenu, keyName=KEY_R_ALT, inputText = new List<string>(){KEY_R_ALT, KEY_RMENU} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Apps, keyName=KEY_MENU, inputText = new List<string>(){KEY_MENU, KEY_APPS} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Space, keyName=KEY_SPACE, inputText = new List<string>(){KEY_SPACE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.A, keyName="A", inputText = new List<string>(){"A", "a" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.B, keyName="B", inputText = new List<string>(){"B", "b" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.C, keyName="C", inputText = new List<string>(){"C", "c" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.D, keyName="D", inputText = new List<string>(){"D", "d" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.E, keyName="E", inputText = new List<string>(){"E", "e" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.F, keyName="F", inputText = new List<string>(){"F", "f" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.G, keyName="G", inputText = new List<string>(){"G", "g" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.H, keyName="H", inputText = new List<string>(){"H", "h" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.I, keyName="I", inputText = new List<string>(){"I", "i" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.J, keyName="J", inputText = new List<string>(){"J", "j" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.K, keyName="K", inputText = new List<string>(){"K", "k" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.L, keyName="L", inputText = new List<string>(){"L", "l" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.M, keyName="M", inputText = new List<string>(){"M", "m" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.N, keyName="N", inputText = new List<string>(){"N", "n" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.O, keyName="O", inputText = new List<string>(){"O", "o" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.P, keyName="P", inputText = new List<string>(){"P", "p" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Q, keyName="Q", inputText = new List<string>(){"Q", "q" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.R, keyName="R", inputText = new List<string>(){"R", "r" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.S, keyName="S", inputText = new List<string>(){"S", "s" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.T, keyName="T", inputText = new List<string>(){"T", "t" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.U, keyName="U", inputText = new List<string>(){"U", "u" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.V, keyName="V", inputText = new List<string>(){"V", "v" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.W, keyName="W", inputText = new List<string>(){"W", "w" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.X, keyName="X", inputText = new List<string>(){"X", "x" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Y, keyName="Y", inputText = new List<string>(){"Y", "y" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Z, keyName="Z", inputText = new List<string>(){"Z", "z" } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem3, keyName="@", inputText = new List<string>(){"@", KEY_OEM_3, KEY_OEM_TILDE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem4, keyName=@"[", inputText = new List<string>(){"[", KEY_OEM_4, KEY_OEM_OPENBRACKETS } },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oemplus, keyName=";", inputText = new List<string>(){";", KEY_OEM_PLUS} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem1, keyName=":", inputText = new List<string>(){":", KEY_OEM_1, KEY_OEM_SEMICOLON} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem6, keyName=@"]", inputText = new List<string>(){"]", KEY_OEM_6, KEY_OEM_CLOSEBRACKETS} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oemcomma, keyName=",", inputText = new List<string>(){",", KEY_OEM_COMMA} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.OemPeriod, keyName=".", inputText = new List<string>(){".", KEY_OEM_PERIOD} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem2, keyName="/", inputText = new List<string>(){"/", KEY_OEM_2, KEY_OEM_QUESTION} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Oem102, keyName=@"\", inputText = new List<string>(){KEY_OEM_102, KEY_OEM_BACKSLASH} },

				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.PrintScreen, keyName=KEY_PRTSC,       inputText = new List<string>(){KEY_PRTSC, KEY_PRINTSCREEN, KEY_SNAPSHOT} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Scroll, keyName=KEY_SCRLK,       inputText = new List<string>(){KEY_SCRLK, KEY_SCROLL} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Pause, keyName=KEY_PAUSE,       inputText = new List<string>(){KEY_PAUSE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Insert, keyName=KEY_INS,        inputText = new List<string>(){KEY_INSERT, KEY_INS} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Home, keyName=KEY_HOME,         inputText = new List<string>(){KEY_HOME} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.PageUp, keyName=KEY_PGUP,       inputText = new List<string>(){KEY_PGUP, KEY_PAGEUP} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Delete, keyName=KEY_DEL,        inputText = new List<string>(){KEY_DEL, KEY_DELETE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.End, keyName=KEY_END,           inputText = new List<string>(){KEY_END} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.PageDown, keyName=KEY_PGDN,     inputText = new List<string>(){KEY_PGDN, KEY_PAGEDOWN} },

				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Up, keyName="↑", inputText = new List<string>(){"↑", KEY_UP} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Left, keyName="←", inputText = new List<string>(){"←", KEY_LEFT} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Down, keyName="↓", inputText = new List<string>(){"↓", KEY_DOWN} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Right, keyName="→", inputText = new List<string>(){"→", KEY_RIGHT} },

				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumLock, keyName=KEY_NUMLK,       inputText = new List<string>(){KEY_NUMLK, KEY_NUMLOCK} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Divide, keyName=KEY_NUM_DIVIDE,   inputText = new List<string>(){KEY_NUM_DIVIDE, KEY_DIVIDE} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Multiply, keyName=KEY_NUM_MULTIPLY, inputText = new List<string>(){KEY_NUM_MULTIPLY, KEY_MULTIPLY} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Subtract, keyName=KEY_NUM_SUBTRACT, inputText = new List<string>(){KEY_NUM_SUBTRACT, KEY_SUBTRACT} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Add, keyName=KEY_NUM_ADD,         inputText = new List<string>(){KEY_NUM_ADD, KEY_ADD} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.Decimal, keyName=KEY_NUM_DECIMAL, inputText = new List<string>(){KEY_NUM_DECIMAL, KEY_DECIMAL} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad1, keyName=KEY_NUM_1, inputText = new List<string>(){KEY_NUM_1, KEY_NUMPAD1} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad2, keyName=KEY_NUM_2, inputText = new List<string>(){KEY_NUM_2, KEY_NUMPAD2} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad3, keyName=KEY_NUM_3, inputText = new List<string>(){KEY_NUM_3, KEY_NUMPAD3} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad4, keyName=KEY_NUM_4, inputText = new List<string>(){KEY_NUM_4, KEY_NUMPAD4} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad5, keyName=KEY_NUM_5, inputText = new List<string>(){KEY_NUM_5, KEY_NUMPAD5} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad6, keyName=KEY_NUM_6, inputText = new List<string>(){KEY_NUM_6, KEY_NUMPAD6} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad7, keyName=KEY_NUM_7, inputText = new List<string>(){KEY_NUM_7, KEY_NUMPAD7} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad8, keyName=KEY_NUM_8, inputText = new List<string>(){KEY_NUM_8, KEY_NUMPAD8} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad9, keyName=KEY_NUM_9, inputText = new List<string>(){KEY_NUM_9, KEY_NUMPAD9} },
				new KeyboardLayout{ keysCode=(int)System.Windows.Forms.Keys.NumPad0, keyName=KEY_NUM_0, inputText = new List<string>(){KEY_NUM_0, KEY_NUMPAD0} },
			};
		}
	}
}
