/*
 * Loads twenty shortcut-key slots from an INI file into an observable list of bindable button
 * items. Each stored value is a run of bracketed numeric key codes, which is turned into a
 * readable name using the keyboard layout for the current input language. Init reads the user INI
 * only when AppSettingManager.CreateInifile returns true, while Restore clears the list and
 * reloads it from the default INI. Each item keeps its slot index in its info type field, and
 * SaveButtonInfo uses that index to write the value back to the matching section.
 */
using KeypadUtility.Common;
using KeypadUtility.Keyboard.KeyboardLayout;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace KeypadUtility.Keyboard
{
    public class KeyViewModel
    {
        #region // typedef

        #region // BTNCTRLINFO
        /// <summary>
        /// Describes one button as a name, a numeric type, a value, extra text and a screen
        /// rectangle; each string is marshalled as an inline fixed buffer of BUFFER_SIZE
        /// characters. KeyButtonItem stores the slot index in type, while MouseKeyWindow stores a
        /// button kind and fills in position and size.
        /// </summary>
        public struct BTNCTRLINFO
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string name;
            public int type;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string value;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string extraInfo;
            public int width;
            public int height;
            public int x;
            public int y;

            /// <summary>
            /// Position and size start at zero, because the INI-driven items have no on-screen
            /// rectangle.
            /// </summary>
            public BTNCTRLINFO(int _type, string _name, string _value, string _exInfo)
            {
                name = _name;
                type = _type;
                value = _value;
                extraInfo = _exInfo;
                x = 0;
                y = 0;
                width = 0;
                height = 0;
            }
        }
        #endregion // BTNCTRLINFO

        #region // CLIENTINFO
        /// <summary>
        /// Same layout as BTNCTRLINFO, used by MouseKeyWindow to describe a client area whose type
        /// is a Const.ClientType value.
        /// </summary>
        public struct CLIENTINFO
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string name;
            public int type;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string value;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string extraInfo;
            public int width;
            public int height;
            public int x;
            public int y;

            public CLIENTINFO(int _type, string _name, string _value, string _exInfo)
            {
                name = _name;
                type = _type;
                value = _value;
                extraInfo = _exInfo;
                x = 0;
                y = 0;
                width = 0;
                height = 0;
            }
        }
        #endregion // CLIENTINFO
        #endregion // typedef

        #region // constant value
        /// <summary>
        /// Capacity of the StringBuilder that receives an INI value; longer values come back cut to
        /// this size.
        /// </summary>
        private const int TMP_BUFFER = 1024;
        /// <summary>
        /// Slot count, so sections ShortcutKey1 through ShortcutKey20 are read.
        /// </summary>
        const int MAX_INDEX = 20;
        const int BUFFER_SIZE = 64;
        /// <summary>
        /// Section prefix; slot index plus one is appended, so index 0 reads and writes section
        /// ShortcutKey1.
        /// </summary>
        private const string PROFILE_SHORTCUT_KEY_ = "ShortcutKey";
        private const string PROFILE_SHORTCUT_KEY_1 = "ShortcutKey1";
        private const string PROFILE_SHORTCUT_KEY_2 = "ShortcutKey2";
        private const string PROFILE_SHORTCUT_KEY_3 = "ShortcutKey3";
        private const string PROFILE_SHORTCUT_VALUE = "VALUE";
        private const string EXTRAINFO = "PRESS";
        private const string CONNECTOR_STRING = " + ";
        #endregion // constant value

        #region // class - KeyButtonItem
        /// <summary>
        /// Bindable wrapper around a BTNCTRLINFO whose Name and Value raise change notifications.
        /// </summary>
        public class KeyButtonItem : BindableBase
        {
            #region // member value
            BTNCTRLINFO _info;
            /// <summary>
            /// Returns a copy of the struct, so changing the returned value does not change the
            /// item.
            /// </summary>
            public BTNCTRLINFO Info
            {
                get
                {
                    return _info;
                }
            }
            #endregion // member value

            #region // constructor
            private KeyButtonItem()
            {
            }
            public KeyButtonItem(int type, string name, string value, string exInfo)
            {
                _info = new BTNCTRLINFO(type, name, value, exInfo);
            }
            #endregion // constructor

            #region // propaty
            public string Name
            {
                get
                {
                    return _info.name;
                }

                set
                {
                    // The field of _info is passed by ref, so SetProperty updates the stored
                    // struct in place rather than a copy.
                    this.SetProperty(ref this._info.name, value, "Name");
                }
            }

            public string Value
            {
                get
                {
                    return _info.value;
                }

                set
                {
                    this.SetProperty(ref this._info.value, value, "Value");
                }
            }
            #endregion // propaty

            #region // public

            // save the change button
            public bool SaveButtonInfo()
            {
                try
                {
                    // Section comes from type + 1, so an item with type 4 writes to ShortcutKey5
                    // under key VALUE in the user INI; false is returned only when a call throws.
                    string key = PROFILE_SHORTCUT_KEY_ + (_info.type + 1);
                    Win32API.WritePrivateProfileString(key, PROFILE_SHORTCUT_VALUE, _info.value, AppSettingManager.IniFilePath);
                } 
                catch
                {
                    return false;
                }

                return true;
            }
            #endregion // public
        }
        #endregion // class - KeyButtonItem
        
        #region // instance       
        /// <summary>
        /// Filled in slot order, one item per slot, so after a load an item's position equals its
        /// slot index.
        /// </summary>
        public ObservableCollection<KeyButtonItem> KeyItems { get { return _keyItems;}}

        /// <summary>
        /// Keyboard layouts keyed by two-letter ISO language name; a miss falls back to
        /// KeyboardLayoutFactory.
        /// </summary>
        Dictionary<string, BaseKeyboardLayout> _keyboardLayouts = new Dictionary<string, BaseKeyboardLayout>();
        ObservableCollection<KeyButtonItem> _keyItems = new ObservableCollection<KeyButtonItem>();
        #endregion // instance

        public KeyViewModel()
        {
            Init();
        }
        
        #region // private
        /// <summary>
        /// If CreateInifile returns false, nothing is read and KeyItems stays empty.
        /// </summary>
        void Init()
        {
            if (AppSettingManager.CreateInifile())
            {
                for (int i = 0; i < MAX_INDEX; i++)
                {
                    ReadButtonInfoFromIni(i, AppSettingManager.IniFilePath);
                }
            }
        }

        /// <summary>
        /// Only rebuilds the list from the default file; the user INI changes only when
        /// SaveButtonInfo is called on each item.
        /// </summary>
        public void Restore()
        {
            KeyItems.Clear();

            // read ini file.
            for (int i = 0; i < MAX_INDEX; i++)
            {
                ReadButtonInfoFromIni(i, AppSettingManager.DefaultIniFilePath);
            }
        }

        // get key information from ini
        bool ReadButtonInfoFromIni(int index, string filePath)
        {
            // Declared outside the try so the catch can still put the raw value into the fallback
            // item.
            KeyButtonItem item = null;
            StringBuilder value = new StringBuilder(TMP_BUFFER);
            try
            {
                string sec = PROFILE_SHORTCUT_KEY_ + (index + 1);

                // A missing section or key yields the empty default, which produces an empty name.
                Win32API.GetPrivateProfileString(sec, PROFILE_SHORTCUT_VALUE, "", value, (uint)value.Capacity, filePath);
                string name = KeyCodeToKeyName(value.ToString());
              
                item = new KeyButtonItem(index, name, value.ToString(), EXTRAINFO);
                KeyItems.Add(item);
            }
            catch
            {
                // キー名にできなくても、後ろのキーの位置がずれないように名前なしで残す
                KeyItems.Add(new KeyButtonItem(index, "", value.ToString(), EXTRAINFO));
                // The fallback item is still added, so the list keeps one entry per slot even when
                // false is returned.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts " + " only when both parts are non-empty: ("Ctrl", "C") gives "Ctrl + C", ("",
        /// "C") gives "C", and two nulls give "".
        /// </summary>
        public string AddKeyName(string keyName, string additionalKeyName)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(additionalKeyName))
            {
                keyName += additionalKeyName;
            }
            else
            {
                keyName = keyName + CONNECTOR_STRING + additionalKeyName;
            }
            return keyName;
        }

        /// <summary>
        /// The layout is chosen by the current input language's two-letter code (for example "en");
        /// the result is whatever that layout reports for the code.
        /// </summary>
        public bool TryGetKeyName(int code, out string keyName)
        {
            string currentCultureName = InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName;
            BaseKeyboardLayout keyboard;
            if (!_keyboardLayouts.TryGetValue(currentCultureName, out keyboard))
            {
                keyboard = KeyboardLayoutFactory.CreateKeyboard(currentCultureName);
            }

            if(keyboard.TryGetKeyName(code, out keyName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same language-based layout lookup as TryGetKeyName.
        /// </summary>
        public BaseKeyboardLayout.KeyboardLayout GetKeyboardLayoutFromKeyName(string keyName)
        {
            string currentCultureName = InputLanguage.CurrentInputLanguage.Culture.TwoLetterISOLanguageName;
            BaseKeyboardLayout keyboard;
            if (!_keyboardLayouts.TryGetValue(currentCultureName, out keyboard))
            {
                keyboard = KeyboardLayoutFactory.CreateKeyboard(currentCultureName);
            }

            return keyboard.GetKeyboardLayoutFromKeyName(keyName);
        }

        /// <summary>
        /// Turns "[17][67]" into the names of codes 17 and 67 joined with " + "; codes the layout
        /// does not know are left out, and text outside brackets is ignored.
        /// </summary>
        public string KeyCodeToKeyName(string keysCodeParam)
        {
            string keysName = "";
            string keyUnit;
            string targetPattern = @"(\[)(?<KeyCode>.+?)(\])";
            string keyStr = "";
            int keyCode = 0;
            // Each pass removes the first bracket pair, so the loop ends once no '[' remains;
            // "[17][67]" becomes "[67]", then "".
            for (string target = keysCodeParam; target.Contains("["); )
            {
                keyStr = System.Text.RegularExpressions.Regex.Match(target, targetPattern).Groups["KeyCode"].Value;
                // A code that does not parse leaves keyCode at 0, and the name of code 0 is then
                // looked up.
                int.TryParse(keyStr, out keyCode);
                if (TryGetKeyName(keyCode, out keyUnit))
                {
                    keysName = AddKeyName(keysName, keyUnit);
                }
                // A '[' with no later ']' makes IndexOf return -1 and Remove throw, which
                // ReadButtonInfoFromIni catches.
                target = target.Remove(target.IndexOf("["), target.IndexOf("]") - target.IndexOf("[") + 1);
            }
            return keysName;
        }
        #endregion // private
    }
}
