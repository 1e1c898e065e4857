/*
 * Defines a base for keyboard layouts: it holds string constants that name keys, and a list of
 * entries that each tie an integer key code to a display name and to a list of input strings.
 * Subclasses fill KeyboardLayoutList. Lookups by code go through a dictionary built from that list
 * on first use, and lookups by input string scan the list in order. The list must be set before
 * the dictionary is first read, because the dictionary is built once and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KeypadUtility.Keyboard.KeyboardLayout {
	/// <summary>
	/// Abstract, so a concrete layout must derive from it and supply the entries; the lookup
	/// methods below work only on what that subclass puts in KeyboardLayoutList.
	/// </summary>
	public abstract class BaseKeyboardLayout
	{
		
		public const string KEYBOARD_CODE_ENGLISH = "en";

		#region Keys Code
		/// <summary>
		/// An integer code kept apart from the string constants below; nothing in this class reads
		/// it.
		/// </summary>
		public const int KEY_CODE_WIN = -91;
		#endregion

		#region Keys Code 群
		/// <summary>
		/// The string constants are plain values that nothing in this class reads, so they only
		/// match a key when a subclass puts them into an entry's inputText. Several keys get two
		/// spellings here, such as "Esc" and "Escape".
		/// </summary>
		public const string KEY_ESC = "Esc";
		public const string KEY_ESCAPE = "Escape";

		public const string KEY_F1 = "F1";
		public const string KEY_F2 = "F2";
		public const string KEY_F3 = "F3";
		public const string KEY_F4 = "F4";
		public const string KEY_F5 = "F5";
		public const string KEY_F6 = "F6";
		public const string KEY_F7 = "F7";
		public const string KEY_F8 = "F8";
		public const string KEY_F9 = "F9";
		public const string KEY_F10 = "F10";
		public const string KEY_F11 = "F11";
		public const string KEY_F12 = "F12";

		public const string KEY_1 = "1";
		public const string KEY_2 = "2";
		public const string KEY_3 = "3";
		public const string KEY_4 = "4";
		public const string KEY_5 = "5";
		public const string KEY_6 = "6";
		public const string KEY_7 = "7";
		public const string KEY_8 = "8";
		public const string KEY_9 = "9";
		public const string KEY_0 = "0";

		/// <summary>
		/// Upper- and lower-case letters are separate constants because
		/// GetKeyboardLayoutFromKeyName matches with case-sensitive string equality. "a" finds an
		/// entry only if "a" itself is in its inputText.
		/// </summary>
		public const string KEY_A = "A";
		public const string KEY_B = "B";
		public const string KEY_C = "C";
		public const string KEY_D = "D";
		public const string KEY_E = "E";
		public const string KEY_F = "F";
		public const string KEY_G = "G";
		public const string KEY_H = "H";
		public const string KEY_I = "I";
		public const string KEY_J = "J";
		public const string KEY_K = "K";
		public const string KEY_L = "L";
		public const string KEY_M = "M";
		public const string KEY_N = "N";
		public const string KEY_O = "O";
		public const string KEY_P = "P";
		public const string KEY_Q = "Q";
		public const string KEY_R = "R";
		public const string KEY_S = "S";
		public const string KEY_T = "T";
		public const string KEY_U = "U";
		public const string KEY_V = "V";
		public const string KEY_W = "W";
		public const string KEY_X = "X";
		public const string KEY_Y = "Y";
		public const string KEY_Z = "Z";
		public const string KEY_SMALL_A = "a";
		public const string KEY_SMALL_B = "b";
		public const string KEY_SMALL_C = "c";
		public const string KEY_SMALL_D = "d";
		public const string KEY_SMALL_E = "e";
		public const string KEY_SMALL_F = "f";
		public const string KEY_SMALL_G = "g";
		public const string KEY_SMALL_H = "h";
		public const string KEY_SMALL_I = "i";
		public const string KEY_SMALL_J = "j";
		public const string KEY_SMALL_K = "k";
		public const string KEY_SMALL_L = "l";
		public const string KEY_SMALL_M = "m";
		public const string KEY_SMALL_N = "n";
		public const string KEY_SMALL_O = "o";
		public const string KEY_SMALL_P = "p";
		public const string KEY_SMALL_Q = "q";
		public const string KEY_SMALL_R = "r";
		public const string KEY_SMALL_S = "s";
		public const string KEY_SMALL_T = "t";
		public const string KEY_SMALL_U = "u";
		public const string KEY_SMALL_V = "v";
		public const string KEY_SMALL_W = "w";
		public const string KEY_SMALL_X = "x";
		public const string KEY_SMALL_Y = "y";
		public const string KEY_SMALL_Z = "z";

		public const string KEY_PRTSC = "PrtSc";
		public const string KEY_PRINTSCREEN = "PrintScreen";
		public const string KEY_SNAPSHOT = "Snapshot";
		public const string KEY_SCRLK = "ScrLk";
		public const string KEY_SCROLL = "Scroll";
		public const string KEY_PAUSE = "Pause";

		public const string KEY_INS = "Ins";
		public const string KEY_INSERT = "Insert";
		public const string KEY_HOME = "Home";
		public const string KEY_PGUP = "PgUp";
		public const string KEY_PAGEUP = "PageUp";
		public const string KEY_DEL = "Del";
		public const string KEY_DELETE = "Delete";
		public const string KEY_END = "End";
		public const string KEY_PGDN = "PgDn";
		public const string KEY_PAGEDOWN = "PageDown";

		/// <summary>
		/// Arrow keys have both a symbol form and a word form, such as "↑" and "Up", so an entry
		/// can list both.
		/// </summary>
		public const string KEY_ARROW_UP = "↑";
		public const string KEY_ARROW_LEFT = "←";
		public const string KEY_ARROW_DOWN = "↓";
		public const string KEY_ARROW_RIGHT = "→";
		public const string KEY_UP = "Up";
		public const string KEY_LEFT = "Left";
		public const string KEY_DOWN = "Down";
		public const string KEY_RIGHT = "Right";

		/// <summary>
		/// Numeric keypad keys use a "Num_" prefix, which keeps them distinct from the main-row
		/// strings. For example, "Num_1" differs from "1" and "Num_-" differs from "-".
		/// </summary>
		public const string KEY_NUMLK= "NumLk";
		public const string KEY_NUM_DIVIDE = "Num_/";
		public const string KEY_NUM_MULTIPLY = "Num_*";
		public const string KEY_NUM_SUBTRACT = "Num_-";
		public const string KEY_NUM_ADD = "Num_+";
		public const string KEY_NUM_DECIMAL = "Num_.";
		public const string KEY_NUMLOCK = "NumLock";
		public const string KEY_DIVIDE = "Divide";
		public const string KEY_MULTIPLY = "Multiply";
		public const string KEY_SUBTRACT = "Subtract";
		public const string KEY_ADD = "Add";
		public const string KEY_DECIMAL = "Decimal";
		public const string KEY_NUM_1 = "Num_1";
		public const string KEY_NUM_2 = "Num_2";
		public const string KEY_NUM_3 = "Num_3";
		public const string KEY_NUM_4 = "Num_4";
		public const string KEY_NUM_5 = "Num_5";
		public const string KEY_NUM_6 = "Num_6";
		public const string KEY_NUM_7 = "Num_7";
		public const string KEY_NUM_8 = "Num_8";
		public const string KEY_NUM_9 = "Num_9";
		public const string KEY_NUM_0 = "Num_0";
		public const string KEY_NUMPAD1 = "NumPad1";
		public const string KEY_NUMPAD2 = "NumPad2";
		public const string KEY_NUMPAD3 = "NumPad3";
		public const string KEY_NUMPAD4 = "NumPad4";
		public const string KEY_NUMPAD5 = "NumPad5";
		public const string KEY_NUMPAD6 = "NumPad6";
		public const string KEY_NUMPAD7 = "NumPad7";
		public const string KEY_NUMPAD8 = "NumPad8";
		public const string KEY_NUMPAD9 = "NumPad9";
		public const string KEY_NUMPAD0 = "NumPad0";

		public const string KEY_MINUS = "-";
		public const string KEY_OEM_MINUS = "OemMinus";
		public const string KEY_QUOTES = "^";
		public const string KEY_OEM_QUOTES = "OemQuotes";
		public const string KEY_PIPE = "\\";
		public const string KEY_OEM_PIPE = "OemPipe";
		public const string KEY_BACK = "BS";
		public const string KEY_TAB = "Tab";
		public const string KEY_CAPSLOCK = "CapsLock";
		public const string KEY_CAPITAL = "Capital";
		public const string KEY_ENTER = "Enter";
		public const string KEY_RETURN = "Return";
		public const string KEY_SHIFT = "Shift";
		public const string KEY_SHIFTKEY = "ShiftKey";
		public const string KEY_L_SHIFT = "L_Shift";
		public const string KEY_L_SHIFTKEY = "LShiftKey";
		public const string KEY_R_SHIFT = "R_Shift";
		public const string KEY_R_SHIFTKEY = "RShiftKey";
		public const string KEY_CTRL = "Ctrl";
		public const string KEY_CONTROLKEY = "ControlKey";
		public const string KEY_L_CTRL = "L_Ctrl";
		public const string KEY_L_CONTROLKEY = "LControlKey";
		public const string KEY_R_CTRL = "R_Ctrl";
		public const string KEY_R_CONTROLKEY = "RControlKey";
		public const string KEY_WIN = "Win";
		public const string KEY_L_WIN = "L_Win";
		public const string KEY_LWIN = "LWin";
		public const string KEY_R_WIN = "R_Win";
		public const string KEY_RWIN = "RWin";
		public const string KEY_ALT = "Alt";
		public const string KEY_L_ALT = "L_Alt";
		public const string KEY_LMENU = "LMenu";
		public const string KEY_R_ALT = "R_Alt";
		public const string KEY_RMENU = "RMenu";
		public const string KEY_MENU = "Menu";
		public const string KEY_APPS = "Apps";
		public const string KEY_SPACE = "Space";
		
		public const string KEY_AT = "@";
		public const string KEY_OEM_TILDE = "Oemtilde";
		public const string KEY_OPENBRACKETS = "[";
		public const string KEY_OEM_OPENBRACKETS = "OemOpenBrackets";
		public const string KEY_PLUS = ";";
		public const string KEY_OEM_PLUS = "Oemplus";
		public const string KEY_SEMICOLON = ":";
		public const string KEY_OEM_SEMICOLON = "OemSemicolon";
		public const string KEY_CLOSEBRACKETS = "]";
		public const string KEY_OEM_CLOSEBRACKETS = "OemCloseBrackets";
		public const string KEY_COMMA = ",";
		public const string KEY_OEM_COMMA = "Oemcomma";
		public const string KEY_PERIOD = ".";
		public const string KEY_OEM_PERIOD = "OemPeriod";
		public const string KEY_QUESTION = "/";
		public const string KEY_OEM_QUESTION = "OemQuestion";
		public const string KEY_BACKSLASH = "\\";
		public const string KEY_OEM_BACKSLASH = "OemBackslash";
		public const string KEY_TILDE = "`";
		public const string KEY_EQUAL = "=";
		public const string KEY_DASH = "'";

		/// <summary>
		/// The OemN names are separate strings from the OemMinus-style names above, so a single
		/// entry may need both in its inputText to be found by either.
		/// </summary>
		public const string KEY_OEM_1 = "Oem1";
		public const string KEY_OEM_2 = "Oem2";
		public const string KEY_OEM_3 = "Oem3";
		public const string KEY_OEM_4 = "Oem4";
		public const string KEY_OEM_5 = "Oem5";
		public const string KEY_OEM_6 = "Oem6";
		public const string KEY_OEM_7 = "Oem7";
		public const string KEY_OEM_102 = "Oem102";

		#endregion

		/// <summary>
		/// The source for both lookups. A subclass sets it through the protected setter, and its
		/// order decides which entry GetKeyboardLayoutFromKeyName returns first.
		/// </summary>
		public List<KeyboardLayout> KeyboardLayoutList { get; protected set;}

		/// <summary>
		/// Cache for KeyboardLayoutDic. It stays null until the property is first read and is never
		/// reset afterwards.
		/// </summary>
		private Dictionary<int, KeyboardLayout> _keyboardLayoutDic = null;
		public Dictionary<int, KeyboardLayout> KeyboardLayoutDic { 
			get {
				if (_keyboardLayoutDic == null)
				{
					// Built only once, so a list assigned or edited after this point is not
					// reflected in code lookups. ToDictionary throws if two entries share a
					// keysCode, or if the list is still null.
					_keyboardLayoutDic = KeyboardLayoutList.ToDictionary(keyboardLayout => keyboardLayout.keysCode);
				}
				return _keyboardLayoutDic;
			} 
		}


		/// <summary>
		/// Looks up the display name for a key code by using the cached dictionary, so the first
		/// call also builds it. For example, an entry {keysCode = 65, keyName = "A"} makes
		/// TryGetKeyName(65, out n) return true with n = "A".
		/// </summary>
		public bool TryGetKeyName(int code, out string keyName)
		{
			KeyboardLayout pKeyboardLayout = null;

			bool state = false;

			// TryGetValue avoids a second lookup and does not throw when the code is absent.
			if (KeyboardLayoutDic.TryGetValue(code, out pKeyboardLayout))
			{
				keyName = pKeyboardLayout.keyName;
				state = true;
			}
			else
			{
				// On a miss the out value is an empty string rather than null, so callers can use
				// keyName without a null check. The false return value is what marks the failure.
				keyName = "";
				state = false;
			}


			return state;
		}

		/// <summary>
		/// Finds an entry by any of its input strings with a linear scan of the list, not the
		/// dictionary. The scan is cheap for small layouts but grows with the list length.
		/// </summary>
		public KeyboardLayout GetKeyboardLayoutFromKeyName(string keyName)
		{
			foreach (KeyboardLayout keyboardLayout in KeyboardLayoutList)
			{
				// List.Contains uses exact, case-sensitive equality. The first entry in list order
				// that holds the string wins, even if a later entry also lists it. For example,
				// with inputText {"Esc", "Escape"}, both "Esc" and "Escape" return that entry.
				if (keyboardLayout.inputText.Contains(keyName))
					return keyboardLayout;
			}

			// Returned when no entry lists the string, so callers must check for null.
			return null;
		}

		/// <summary>
		/// A single key in a layout. keysCode is its numeric identity, keyName is what
		/// TryGetKeyName returns, and inputText holds the strings that GetKeyboardLayoutFromKeyName
		/// accepts.
		/// </summary>
		public class KeyboardLayout
		{
			/// <summary>
			/// Serves as the dictionary key, so each entry in one layout must have a different
			/// value.
			/// </summary>
			public int keysCode { get; set; }

			public string keyName { get; set; }

			/// <summary>
			/// Must be non-null for every entry in the list, because GetKeyboardLayoutFromKeyName
			/// calls Contains on it for each entry it passes.
			/// </summary>
			public List<string> inputText { get; set; }
		}
		
	}
}
