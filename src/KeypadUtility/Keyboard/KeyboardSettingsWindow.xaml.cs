/*
 * Lets the user bind a key combination to each on-screen key button and change the pen button and
 * opacity settings. The constructor receives the live KeyViewModel, but the buttons in KeyLayer
 * are bound by position to a separate working copy (_tmpKeyViewModel). Selecting a radio button
 * decodes that item's bracketed Value into the modifier check boxes, the combo boxes and the
 * buttonName text box, and every later edit goes through Create_ButtonName, which rebuilds the
 * item's Name and Value. Only OKButton_Click copies the working items into the live model and
 * persists them, so Cancel or closing the window drops the edits. The flags
 * _radioButtonChangedCheck, _keyDownCheck and _textChangedCheck suppress the change handlers while
 * the code itself is rewriting the controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using WinForms = System.Windows.Forms;

using KeypadUtility.Common;
using static KeypadUtility.Common.Const;
using KeypadUtility.PenButton;
using KeypadUtility.PenButton.PenButtonSwitch;

namespace KeypadUtility.Keyboard
{
    /// <summary>
    /// KeyboardSettingsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class KeyboardSettingsWindow : Window
    {
        // キー名に追記する文字
        private const string PARENTHESIS_OPEN = "[";    // ボタン名のリストに保存するときに使う
        /// <summary>
        /// Each key code is stored in Value between these brackets, so a Value is a run of tokens
        /// such as "[12][34]", which RadioButton_Checked parses back one token at a time.
        /// </summary>
        private const string PARENTHESIS_CLOSE = "]";   // ボタン名のリストに保存するときに使う
        /// <summary>
        /// Names passed to AddKeyName for each modifier; the plain, L_ and R_ forms correspond to
        /// combo box indexes 0, 1 and 2.
        /// </summary>
        private const string KEY_ALT = "Alt";
        private const string KEY_L_ALT = "L_Alt";
        private const string KEY_R_ALT = "R_Alt";
        private const string KEY_CTRL = "Ctrl";
        private const string KEY_L_CTRL = "L_Ctrl";
        private const string KEY_R_CTRL = "R_Ctrl";
        private const string KEY_SHIFT = "Shift";
        private const string KEY_L_SHIFT = "L_Shift";
        private const string KEY_R_SHIFT = "R_Shift";
        private const string KEY_WIN = "Win";
        private const string KEY_L_WIN = "L_Win";
        private const string KEY_R_WIN = "R_Win";

        // ボタン名
        private string _displayText = "";

        /// <summary>
        /// Live model passed in by the caller; it answers key-name and layout lookups and receives
        /// the working values only in Save_ButtonInfo. Window_Closed sets it to null.
        /// </summary>
        private KeyViewModel _keyViewModel;

        // リストへの追加.そのキーボードキーを押したときに反応
        private KeyViewModel _tmpKeyViewModel;

        // キー設定を行っているもの
        private KeyViewModel.KeyButtonItem _selectedItem;

        // キーコード省略

        private int _keyId;

        // TextBoxのTextを変更したか
        private bool _textChangedCheck = false;

        // キーが押されたか
        private bool _keyDownCheck = false;

        // RadioButtonのCheckedを変更したか
        private bool _radioButtonChangedCheck = false;

        // インデックス省略
        private const int INDEX_0 = 0;
        /// <summary>
        /// INDEX_0, INDEX_1 and INDEX_2 select the generic, left and right variant of a modifier in
        /// its combo box.
        /// </summary>
        private const int INDEX_1 = 1;
        private const int INDEX_2 = 2;

        /// <summary>
        /// Zero means no main key is chosen; Create_ButtonName appends a main-key token only when
        /// _keyId is greater than this.
        /// </summary>
        private const int KEYSCODE_NONE = 0x00;

        // State管理
        private WindowsStateManager _stateManager;

        // 1ストロークボタン
        private PenButtonViewModel _penButtonViewModel;

        // PenButtonSettingComboBoxのインデックス
        private const int PEN_BUTTON_INDEX_OFF = 0; // OFFの順番
        /// <summary>
        /// Positions in PenButtonSettingComboBox; OKButton_Click compares them with the stored
        /// setting to detect a change from OFF to ON.
        /// </summary>
        private const int PEN_BUTTON_INDEX_ON = 1;  // ONの順番

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public KeyboardSettingsWindow()
        {
            // Leaves every model and manager field null, so the handlers that use them depend on
            // the KeyViewModel constructor.
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="keyViewModel">クライアントの一覧</param>
        public KeyboardSettingsWindow(KeyViewModel keyViewModel)
        {
            // InitializeComponent must run first so that the named controls exist before they are
            // set below.
            InitializeComponent();
            this._keyViewModel = keyViewModel;
            // Fresh working copy that the key buttons are bound to in Window_Loaded, so edits stay
            // off the live model until OK.
            this._tmpKeyViewModel = new KeyViewModel();
            this._keyId = KEYSCODE_NONE;
            _stateManager = WindowsStateManager.GetInstance();

            // 1ストロークボタン
            _penButtonViewModel = new PenButtonViewModel();
            PenButtonSettingLayer.DataContext = _penButtonViewModel;
            // The stored setting is used directly as the combo box index, matching
            // PEN_BUTTON_INDEX_OFF and PEN_BUTTON_INDEX_ON.
            PenButtonSettingComboBox.SelectedIndex = _stateManager.PenButtonSettingInfo;

            // 不透明設定
            if (_stateManager.OpacityStateInfo == WindowsStateManager.OPACITY_ENABLED_STATE_INFO)
            {
                OpacityEnabled.IsChecked = true;
                OpacityDisabled.IsChecked = false;
            }
            else
            {
                // Any stored value other than the enabled constant shows the disabled option.
                OpacityEnabled.IsChecked = false;
                OpacityDisabled.IsChecked = true;
            }
        }

        /// <summary>
        /// 表示ごとにデータを渡す
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 本体領域のキー
            for (int i = 0, n = KeyLayer.Children.Count; i < n; i++)
            {
                // Child i of KeyLayer is bound to working item i, so KeyItems needs at least as
                // many entries as KeyLayer has children. A child that is not a FrameworkElement is
                // skipped but still uses up its index.
                FrameworkElement element = KeyLayer.Children[i] as FrameworkElement;
                if (element != null)
                {
                    element.DataContext = _tmpKeyViewModel.KeyItems[i];
                }
            }

            // For each open KeyboardWindow or MouseKeyWindow, the matching layer's show state in
            // VirtualKeyManager is set to false.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is KeyboardWindow)
                {
                    VirtualKeyManager.SetWindowShowState(ClientType.TYPE_KEYBOARD_KEY_LAYER, false);
                }
                else if (window is MouseKeyWindow)
                {
                    VirtualKeyManager.SetWindowShowState(ClientType.TYPE_MOUSE_KEY_LAYER, false);
                }
            }
        }

        /// <summary>
        /// CheckBoxをクリアする
        /// </summary>
        private void ClearCheckBox()
        {
            this.altCheckBox.IsChecked = false;
            this.ctrlCheckBox.IsChecked = false;
            this.shiftCheckBox.IsChecked = false;
            this.winCheckBox.IsChecked = false;
        }

        /// <summary>
        /// ComboBoxをクリアする
        /// </summary>
        private void ClearComboBox()
        {
            this.altComboBox.SelectedIndex = INDEX_0;
            this.ctrlComboBox.SelectedIndex = INDEX_0;
            this.shiftComboBox.SelectedIndex = INDEX_0;
            this.winComboBox.SelectedIndex = INDEX_0;
        }

        /// <summary>
        /// RadioButton にチェックがついたら発生する
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Set before the controls are rewritten below, so the check box, combo box and text
            // handlers do not rebuild the item from a half-loaded state. buttonName_TextChanged
            // clears all three flags when it finds this one set.
            _radioButtonChangedCheck = true;
            FrameworkElement element = e.Source as FrameworkElement;
            if (element != null)
            {
                // The editing controls are enabled only once a key button is selected;
                // RestoreButton_Click disables them again.
                buttonInputLayer.IsEnabled = true;
                keySelectLayer.IsEnabled = true;

                // The selected button's DataContext is its working KeyButtonItem, and it becomes
                // the target of every later Create_ButtonName call.
                KeyViewModel.KeyButtonItem selectedKeyButtonItem = element.DataContext as KeyViewModel.KeyButtonItem;
                _selectedItem = selectedKeyButtonItem;
            }

            // Value is read from the working item; an empty Value leaves all controls cleared and
            // no main key.
            string keyValueList = _selectedItem.Value;
            ClearCheckBox();
            ClearComboBox();
            bool containsDisplayName = false;

            int id = 0;

            // Each pass parses the first token and then removes it. Values are built token by
            // token from index 0, so removing IndexOf("]") + 1 characters starting at IndexOf("[")
            // drops exactly one token. For "[12][34]" the first pass reads 12 and leaves "[34]",
            // and the second reads 34 and leaves "", which ends the loop.
            if (keyValueList != "")
            {
                do
                {
                    // The lazy group captures the text between the first "[" and the next "]". The
                    // brackets are escaped because they are regex metacharacters, and int.Parse
                    // throws a FormatException if the captured text is not an integer.
                    string regKeyCode = @"(\" + PARENTHESIS_OPEN + @")(?<KeyCode>.+?)(\" + PARENTHESIS_CLOSE + @")";
                    string searchedKeyCode = Regex.Match(keyValueList, regKeyCode).Groups["KeyCode"].Value;
                    id = int.Parse(searchedKeyCode);

                    // A modifier code checks its box and picks combo index 0, 1 or 2 for the
                    // generic, left or right form. Any other code is treated as the main key.
                    switch (id)
                    {
                        case VirtualKeys.ALT:    // Alt
                            this.altCheckBox.IsChecked = true;
                            this.altComboBox.SelectedIndex = INDEX_0;
                            break;

                        case VirtualKeys.L_ALT:  // 左Alt
                            this.altCheckBox.IsChecked = true;
                            this.altComboBox.SelectedIndex = INDEX_1;
                            break;

                        case VirtualKeys.R_ALT:  // 右Alt
                            this.altCheckBox.IsChecked = true;
                            this.altComboBox.SelectedIndex = INDEX_2;
                            break;

                        case VirtualKeys.CTRL:    // Ctrl
                            this.ctrlCheckBox.IsChecked = true;
                            this.ctrlComboBox.SelectedIndex = INDEX_0;
                            break;

                        case VirtualKeys.L_CTRL:  // 左Ctrl
                            this.ctrlCheckBox.IsChecked = true;
                            this.ctrlComboBox.SelectedIndex = INDEX_1;
                            break;

                        case VirtualKeys.R_CTRL:  // 右Ctrl
                            this.ctrlCheckBox.IsChecked = true;
                            this.ctrlComboBox.SelectedIndex = INDEX_2;
                            break;

                        case VirtualKeys.SHIFT:    // Shift
                            this.shiftCheckBox.IsChecked = true;
                            this.shiftComboBox.SelectedIndex = INDEX_0;
                            break;

                        case VirtualKeys.L_SHIFT:  // 左Shift
                            this.shiftCheckBox.IsChecked = true;
                            this.shiftComboBox.SelectedIndex = INDEX_1;
                            break;

                        case VirtualKeys.R_SHIFT:  // 右Shift
                            this.shiftCheckBox.IsChecked = true;
                            this.shiftComboBox.SelectedIndex = INDEX_2;
                            break;

                        case VirtualKeys.VK_WIN:    // Win
                            this.winCheckBox.IsChecked = true;
                            this.winComboBox.SelectedIndex = INDEX_0;
                            break;

                        case VirtualKeys.VK_L_WIN:  // 左Win
                            this.winCheckBox.IsChecked = true;
                            this.winComboBox.SelectedIndex = INDEX_1;
                            break;

                        case VirtualKeys.VK_R_WIN:  // 右Win
                            this.winCheckBox.IsChecked = true;
                            this.winComboBox.SelectedIndex = INDEX_2;
                            break;

                        default:
                            string tmp;
                            // The name comes from the live model. A code it does not know is
                            // skipped, which leaves containsDisplayName false unless another token
                            // matched.
                            if (_keyViewModel.TryGetKeyName(id, out tmp))
                            {
                                buttonName.Text = tmp;
                                _displayText = buttonName.Text;
                                containsDisplayName = true;
                            }

                            break;
                    }

                    // 装飾子を削除後リストを再渡しする
                    keyValueList = keyValueList.Remove(
                        keyValueList.IndexOf(PARENTHESIS_OPEN),
                        keyValueList.IndexOf(PARENTHESIS_CLOSE) + 1);
                }
                while (keyValueList != "");
            }
            // _keyId takes the id of the last token parsed, and Create_ButtonName always appends
            // the main key after the modifiers, so that token is the main key. If no token
            // resolved to a name, the text box is emptied and no main key is kept.
            if (!containsDisplayName)
            {
                buttonName.Text = "";
                _keyId = KEYSCODE_NONE;
            }
            else
            {
                _keyId = id;
            }

            // Turns the rebuild in the change handlers back on now that the controls reflect the
            // stored Value.
            _radioButtonChangedCheck = false;
        }

        /// <summary>
        /// ボタンの情報を保存する.閉じる前処理用
        /// </summary>
        private void Save_ButtonInfo()
        {
            // 本体領域のキー
            for (int i = 0, n = KeyLayer.Children.Count; i < n; i++)
            {
                // This uses the same positional pairing as Window_Loaded: working item i is copied
                // onto live item i, which is then persisted through SaveButtonInfo.
                FrameworkElement element = KeyLayer.Children[i] as FrameworkElement;
                if (element != null)
                {
                    _keyViewModel.KeyItems[i].Name = _tmpKeyViewModel.KeyItems[i].Name;
                    _keyViewModel.KeyItems[i].Value = _tmpKeyViewModel.KeyItems[i].Value;
                    _keyViewModel.KeyItems[i].SaveButtonInfo();
                }
            }

            // 1ストローク設定をレジストリに保存する
            PenButtonSwitchWindow switchWindow = PenButtonSwitchWindow.GetInstance();
            // The combo box index is stored as the pen button setting. The switch window is then
            // shown and restored to Normal if its IsWindowShow is set, and hidden otherwise.
            _stateManager.PenButtonSettingInfo = PenButtonSettingComboBox.SelectedIndex;
            if (switchWindow.IsWindowShow)
            {
                PenButtonSwitchWindow.Show_Wrapper();
                switchWindow.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                PenButtonSwitchWindow.Hide_Wrapper();
            }

            // 不透明設定 有効にされた
            if ((OpacityEnabled.IsChecked == true) && _stateManager.OpacityStateInfo == WindowsStateManager.OPACITY_DISABLED_STATE_INFO)
            {
                // Reached only when the enabled option is chosen while the stored state is
                // disabled. Choosing the option already in effect leaves both the state and the
                // timer untouched.
                _stateManager.OpacityStateInfo = WindowsStateManager.OPACITY_ENABLED_STATE_INFO;
                _stateManager.SetOpacityTimer(true);
            }
            // 不透明設定 無効にされた
            if ((OpacityDisabled.IsChecked == true) && _stateManager.OpacityStateInfo == WindowsStateManager.OPACITY_ENABLED_STATE_INFO)
            {
                // This is the reverse transition: the timer is stopped only when the state
                // actually changes from enabled to disabled.
                _stateManager.OpacityStateInfo = WindowsStateManager.OPACITY_DISABLED_STATE_INFO;
                _stateManager.SetOpacityTimer(false);
            }
        }

        /// <summary>
        /// OKボタンクリック
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // アシスト離れの設定がOFF → ONの時にのみ発生させる処理
            if ((PenButtonSettingComboBox.SelectedIndex == PEN_BUTTON_INDEX_ON) && (_stateManager.PenButtonSettingInfo == PEN_BUTTON_INDEX_OFF))
            {
                // The confirmation appears only when the pen button setting goes from OFF to ON.
                // Pressing Cancel in it leaves this window open with nothing saved.
                System.Resources.ResourceManager resourceManager = KeypadUtility.Properties.Resources.ResourceManager;
                string DescriptionText = resourceManager.GetString("PenButtonDescription");
                string CaptionText = resourceManager.GetString("ApplicationName");
                MessageBoxResult dialogResult =
                    MessageBox.Show(DescriptionText, CaptionText, MessageBoxButton.OKCancel);
                if (dialogResult == System.Windows.MessageBoxResult.OK)
                {
                    Save_ButtonInfo();
                    _keyId = KEYSCODE_NONE;
                    Close();
                }
            }
            else
            {
                // Every other case saves and closes without asking.
                Save_ButtonInfo();
                _keyId = KEYSCODE_NONE;
                Close();
            }
        }

        /// <summary>
        /// キャンセルボタンクリック
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without calling Save_ButtonInfo, so edits to the working items are dropped.
            Close();
        }

        /// <summary>
        /// クリアボタンクリック
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises buttonName_TextChanged. The following lines reset the main
            // key and the modifiers, then rewrite the selected item from the cleared controls.
            buttonName.Clear();
            _keyId = KEYSCODE_NONE;
            ClearCheckBox();
            ClearComboBox();
            Create_ButtonName();
            // Resets the guard flag so that the next text typed into buttonName is not ignored by
            // the check in buttonName_TextChanged.
            _textChangedCheck = false;
        }

        /// <summary>
        /// 初期化ボタンクリック
        /// </summary>
        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            // テキストを初期化する
            _tmpKeyViewModel.Restore();
            // Restore resets the working copy only; the live model is untouched until OK.
            buttonName.Text = "";
            ClearCheckBox();
            ClearComboBox();

            // 選択を不可
            buttonInputLayer.IsEnabled = false;
            // With no key selected, input stays disabled until a radio button is checked again.
            keySelectLayer.IsEnabled = false;

            // チェックを解除する
            for (int i = 0, n = KeyLayer.Children.Count; i < n; i++)
            {
                // Each radio button is rebound to its working item and unchecked. Children that
                // are not RadioButtons are skipped but still use up their index.
                RadioButton element = KeyLayer.Children[i] as RadioButton;
                if (element != null)
                {
                    element.DataContext = _tmpKeyViewModel.KeyItems[i];
                    element.IsChecked = false;
                }
            }

            // 1ストローク設定初期化
            PenButtonSettingComboBox.SelectedIndex = PEN_BUTTON_INDEX_OFF;

            // 不透明設定初期化
            OpacityEnabled.IsChecked = true;
            OpacityDisabled.IsChecked = false;
        }

        /// <summary>
        /// 閉じたら発生する動作
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Drops the references to the live model and the selected item once the window has
            // closed.
            _keyViewModel = null;
            _selectedItem = null;
        }

        /// <summary>
        /// 入力されたキー列よりWindowsAPIのキーコードを取得する
        /// </summary>
        private WinForms.Keys GetKeysCode(Key key, Key systemKey)
        {
            // When Alt is held or F10 is pressed, WPF reports Key.System and puts the real key in
            // SystemKey. Only F10 is accepted on that path; any other system key, such as Alt with
            // a letter, yields Keys.None, which the callers ignore. Otherwise the WPF key is
            // mapped to its Win32 virtual-key code, whose values the WinForms Keys enum mirrors.
            WinForms.Keys resultCode = WinForms.Keys.None;
            if (key != Key.System)
            {
                resultCode = (WinForms.Keys)KeyInterop.VirtualKeyFromKey(key);
            }
            else if (systemKey == Key.F10)
            {
                resultCode = (WinForms.Keys)KeyInterop.VirtualKeyFromKey(systemKey);
            }
            else
            {
                return WinForms.Keys.None;
            }

            return resultCode;
        }

        /// <summary>
        /// KeyDown イベント
        /// </summary>
        private void buttonName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            string displayName;
            WinForms.Keys tempKeysCode = WinForms.Keys.None;
            tempKeysCode = GetKeysCode(e.Key, e.SystemKey);

            // Unmappable keys are swallowed, and the text box is left unchanged.
            if (tempKeysCode == WinForms.Keys.None)
            {
                _keyDownCheck = false;
                e.Handled = true;
                return;
            }

            // Keys that have no name in the live model are swallowed as well.
            if (_keyViewModel.TryGetKeyName((int)tempKeysCode, out displayName) == false)
            {
                e.Handled = true;
                return;
            }

            // フォーカスが移行してきたらPrintScreenが正しい値を返さずにここに帰ってくる。
            if (_displayText != displayName)
            {
                // _displayText holds the last accepted name. A different name sets this flag so
                // that the TextChanged raised by writing buttonName.Text below is ignored instead
                // of being parsed as typed text.
                _keyDownCheck = true;
            }

            // Modifier keys cannot be the main key; they are set through the check boxes and combo
            // boxes, so they are swallowed here.
            switch (tempKeysCode)
            {
                // 修飾キー
                case WinForms.Keys.ShiftKey:
                case WinForms.Keys.ControlKey:
                case WinForms.Keys.Menu:
                case WinForms.Keys.LWin:
                case WinForms.Keys.RWin:
                case WinForms.Keys.LShiftKey:
                case WinForms.Keys.RShiftKey:
                case WinForms.Keys.LControlKey:
                case WinForms.Keys.RControlKey:
                case WinForms.Keys.LMenu:
                case WinForms.Keys.RMenu:
                case WinForms.Keys.Alt:
                    _keyDownCheck = false;
                    e.Handled = true;
                    return;
            }

            // The key is accepted: its name replaces the text, its code becomes the main key, and
            // the selected item is rebuilt. Marking the event handled keeps the key from also
            // being typed into the box.
            buttonName.Text = displayName;
            _keyId = (int)tempKeysCode;
            _displayText = buttonName.Text;
            Create_ButtonName();
            e.Handled = true;
        }

        /// <summary>
        /// KeyUp イベント
        /// </summary>
        private void buttonName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            string displayName;
            WinForms.Keys tempKeysCode = WinForms.Keys.None;
            tempKeysCode = GetKeysCode(e.Key, e.SystemKey);

            // 特殊なキーコードはPreviewKeyDownの中で処理する。
            if (tempKeysCode == WinForms.Keys.None)
            {
                _keyDownCheck = false;
                e.Handled = true;
                return;
            }
            if (_keyViewModel.TryGetKeyName((int)tempKeysCode, out displayName) == false)
            {
                e.Handled = true;
                return;
            }

            // Only Snapshot (Print Screen) is taken on key up. Any other key returns here without
            // being marked handled.
            switch (tempKeysCode)
            {
                case WinForms.Keys.Snapshot:
                    // The flag is set unconditionally, so the TextChanged raised by the write
                    // below is ignored.
                    _keyDownCheck = true;
                    break;
                default:
                    return;
            }

            buttonName.Text = displayName;
            _keyId = (int)tempKeysCode;
            _displayText = buttonName.Text;
            Create_ButtonName();
            e.Handled = true;
        }

        /// <summary>
        /// ボタンの名前を作ってくれる.ここをこわすと嫌がらせ
        /// </summary>
        private void Create_ButtonName()
        {
            // Without a selected button there is nothing to rebuild.
            if (_selectedItem == null)
            {
                return;
            }
            // Name and Value are rebuilt from scratch in a fixed order: Alt, Ctrl, Shift, Win,
            // then the main key. For example, with left Ctrl checked and _keyId 65, Value becomes
            // "[" + VirtualKeys.L_CTRL + "]" followed by "[65]".
            _selectedItem.Name = "";
            _selectedItem.Value = "";

            if (this.altCheckBox.IsChecked == true)
            {
                // Combo index 0, 1 or 2 picks the generic, left or right code; any other index
                // adds nothing for this modifier.
                switch (altComboBox.SelectedIndex)
                {
                    // Alt
                    case INDEX_0:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_ALT);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.ALT + PARENTHESIS_CLOSE;
                        break;

                    // 左Alt
                    case INDEX_1:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_L_ALT);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.L_ALT + PARENTHESIS_CLOSE;
                        break;

                    // 右Alt
                    case INDEX_2:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_R_ALT);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.R_ALT + PARENTHESIS_CLOSE;
                        break;
                }
            }

            if (this.ctrlCheckBox.IsChecked == true)
            {
                switch (ctrlComboBox.SelectedIndex)
                {
                    // Ctrl
                    case INDEX_0:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_CTRL);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.CTRL + PARENTHESIS_CLOSE;
                        break;

                    // 左Ctrl
                    case INDEX_1:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_L_CTRL);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.L_CTRL + PARENTHESIS_CLOSE;
                        break;
                    // 右Ctrl
                    case INDEX_2:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_R_CTRL);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.R_CTRL + PARENTHESIS_CLOSE;
                        break;
                }
            }

            if (this.shiftCheckBox.IsChecked == true)
            {
                switch (shiftComboBox.SelectedIndex)
                {
                    // Shift
                    case INDEX_0:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_SHIFT);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.SHIFT + PARENTHESIS_CLOSE;
                        break;

                    // 左Shift
                    case INDEX_1:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_L_SHIFT);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.L_SHIFT + PARENTHESIS_CLOSE;
                        break;

                    // 右Shift
                    case INDEX_2:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_R_SHIFT);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.R_SHIFT + PARENTHESIS_CLOSE;
                        break;
                }
            }

            if (this.winCheckBox.IsChecked == true)
            {
                switch (winComboBox.SelectedIndex)
                {
                    // Win
                    case INDEX_0:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_WIN);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.VK_WIN + PARENTHESIS_CLOSE;
                        break;

                    // 左Win
                    case INDEX_1:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_L_WIN);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.VK_L_WIN + PARENTHESIS_CLOSE;
                        break;

                    // 右Win
                    case INDEX_2:
                        _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, KEY_R_WIN);
                        _selectedItem.Value += PARENTHESIS_OPEN + VirtualKeys.VK_R_WIN + PARENTHESIS_CLOSE;
                        break;
                }
            }

            // The text box content is added to the name as it stands, while the main-key token in
            // Value depends only on _keyId.
            _selectedItem.Name = _keyViewModel.AddKeyName(_selectedItem.Name, buttonName.Text);

            // A zero _keyId, left when no key was chosen or typed text did not match, leaves Value
            // holding modifier tokens only.
            if (_keyId > KEYSCODE_NONE)
            {
                _selectedItem.Value += PARENTHESIS_OPEN + _keyId + PARENTHESIS_CLOSE;
            }
        }

        //
        //以下はトリガーまとめ
        //

        /// <summary>
        /// Checked に反応して _selectedButton のボタンの文字列を処理する
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // All three trigger handlers skip the rebuild while RadioButton_Checked is loading a
            // stored Value into the controls.
            if (!_radioButtonChangedCheck)
            {
                Create_ButtonName();
            }
        }

        /// <summary>
        ///  SelectionChanged に反応して _selectedButton のボタンの文字列を処理する
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_radioButtonChangedCheck)
            {
                Create_ButtonName();
            }
        }

        /// <summary>
        /// Uncheckedに 反応して _selectedButton のボタンの文字列を処理する
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!_radioButtonChangedCheck)
            {
                Create_ButtonName();
            }
        }

        /// <summary>
        /// TextChanged に反応して _selectedButton のボタンの文字列を処理する
        /// </summary>
        private void buttonName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // e.Source is cast to TextBox, so this handler expects to be attached only to
            // buttonName.
            TextBox textBox = e.Source as TextBox;
            string tempText = textBox.Text;

            // 編集中にTextBoxのTextを変更するための防御処理
            if (_textChangedCheck || _keyDownCheck || _radioButtonChangedCheck)
            {
                // Any set flag means the change came from code (the key handlers, the radio
                // selection or the deferred update below) rather than from typing. The event is
                // ignored and all three flags are cleared.
                _keyDownCheck = false;
                _textChangedCheck = false;
                _radioButtonChangedCheck = false;
                return;
            }
            // Marks that a typed change is being handled, so the TextChanged raised when the
            // deferred update rewrites the text is skipped.
            _textChangedCheck = true;

            // TextBoxのTextが打ち込むと残ってしまうので今の値を保持する
            // foundの時よりも_displayText側が保持している個数が多い。
            int updatedLength;
            int updatedStartableLength;
            // When the user types next to an existing name, only the newly typed characters are
            // kept. For example, with _displayText "A", typing "b" after it gives tempText "Ab"
            // and SelectionStart 2. updatedLength is 2 - 1 = 1, the start is 2 - 1 = 1, and
            // Substring(1, 1) yields "b".
            if ((_displayText != "") && (tempText != _displayText) && (_displayText.Length <= tempText.Length))
            {
                updatedLength = tempText.Length - _displayText.Length;
                // updatedStartableLength は最大値よりも多い。
                updatedStartableLength = buttonName.SelectionStart - (tempText.Length - _displayText.Length);
                tempText = tempText.Substring(updatedStartableLength, updatedLength);
            }

            // アルファベット(小文字、大文字を区別しない)で始まるのか。
            KeyboardLayout.BaseKeyboardLayout.KeyboardLayout searchedKeyboardLayout = _keyViewModel.GetKeyboardLayoutFromKeyName(tempText);

            // No match clears both the main key and the text. A match takes the layout's key code
            // and its key name.
            if (searchedKeyboardLayout == null)
            {
                // キーが見つからない場合はキーコードを空文字列にする
                _keyId = KEYSCODE_NONE;
                tempText = "";
            }
            else
            {
                // キーが見つかった場合は大文字に変更する
                _keyId = searchedKeyboardLayout.keysCode;
                tempText = searchedKeyboardLayout.keyName;
            }

            // UIスレッド上で処理する
            Dispatcher.BeginInvoke(new System.Action(
                delegate ()
                {
                    // The update is queued on the dispatcher, so buttonName changes after the
                    // current TextChanged has finished. If the text differs, the new TextChanged
                    // is skipped by the guard above because _textChangedCheck is still set. If it
                    // is the same, no event follows, so the flag is cleared here instead.
                    _displayText = tempText;
                    // TextBoxのボタン名を大文字に変更
                    if (buttonName.Text != _displayText)
                    {
                        buttonName.Text = _displayText;
                    }
                    else
                    {
                        _textChangedCheck = false;
                    }
                    // Rebuilds the selected item once the text box holds the resolved name.
                    Create_ButtonName();
                }
            ));
        }

        private void buttonName_GotFocus(object sender, RoutedEventArgs e)
        {
            // 単一全角入力を無効化する方法
            InputScopeName scopename = new InputScopeName();
            // Each time the box gains focus, its input scope is set to half-width alphanumeric,
            // steering the input method toward single-byte input.
            scopename.NameValue = InputScopeNameValue.AlphanumericHalfWidth;
            InputScope scope = new InputScope();
            scope.Names.Add(scopename);
            buttonName.InputScope = scope;
        }

        /// <summary>
        /// ContentRenderd
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs once, after the content is first rendered: the window is minimized and then
            // immediately restored to Normal.
            this.WindowState = System.Windows.WindowState.Minimized;
            this.WindowState = System.Windows.WindowState.Normal;
        }
    }
}
