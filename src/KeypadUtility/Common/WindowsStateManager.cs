/*
 * Holds the view models of the application's windows under their names, plus two user settings
 * kept as DWORD values under a registry key of the current user. The settings are read from and
 * written to the registry on every property access, so the registry is the only store. CreateWinVM
 * starts each new view model's fading from the saved opacity setting, and SetOpacityTimer later
 * changes fading for every view model created so far.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace KeypadUtility.Common
{
    /// <summary>
    /// 各ウィンドウの状態(ViewModel)と、ペンボタン・不透明設定を管理するクラス
    /// 設定は現在のユーザーのレジストリに保存する
    /// </summary>
    public class WindowsStateManager
    {
        public const int OPACITY_DISABLED_STATE_INFO = 0;
        public const int OPACITY_ENABLED_STATE_INFO = 1;

        private const int PEN_BUTTON_SETTING_OFF = 0;

        private const string REGISTRY_KEY_PATH = @"Software\KeypadUtility";
        private const string REGISTRY_PEN_BUTTON_SETTING = "PenButtonSetting";
        private const string REGISTRY_OPACITY_STATE = "OpacityState";

        /// <summary>
        /// Created on the first GetInstance call; every later call returns this same instance.
        /// </summary>
        private static WindowsStateManager _own;

        /// <summary>
        /// ウィンドウ名ごとのViewModel
        /// </summary>
        private Dictionary<string, WindowStateViewModel> _winVMs = new Dictionary<string, WindowStateViewModel>();

        private WindowsStateManager()
        {
        }

        /// <summary>
        /// 自身インスタンスを取得する。
        /// </summary>
        public static WindowsStateManager GetInstance()
        {
            if (_own == null)
            {
                _own = new WindowsStateManager();
            }
            return _own;
        }

        /// <summary>
        /// ペンボタン設定(0:OFF 1:ON)
        /// </summary>
        public int PenButtonSettingInfo
        {
            // Returns OFF while the key or the value does not exist yet.
            get => ReadRegistry(REGISTRY_PEN_BUTTON_SETTING, PEN_BUTTON_SETTING_OFF);
            set => WriteRegistry(REGISTRY_PEN_BUTTON_SETTING, value);
        }

        /// <summary>
        /// 不透明設定(OPACITY_ENABLED_STATE_INFO / OPACITY_DISABLED_STATE_INFO)
        /// </summary>
        public int OpacityStateInfo
        {
            // Fading counts as enabled until something else has been saved.
            get => ReadRegistry(REGISTRY_OPACITY_STATE, OPACITY_ENABLED_STATE_INFO);
            set => WriteRegistry(REGISTRY_OPACITY_STATE, value);
        }

        /// <summary>
        /// ウィンドウのViewModelを作成し、保存されている不透明設定を反映する
        /// </summary>
        /// <param name="windowName">ウィンドウ名</param>
        public WindowStateViewModel CreateWinVM(string windowName)
        {
            WindowStateViewModel winVM = new WindowStateViewModel();
            winVM.OpacityTimer = OpacityStateInfo == OPACITY_ENABLED_STATE_INFO;
            // Creating a second view model under a name already in use replaces the first, so
            // SetOpacityTimer no longer reaches it.
            _winVMs[windowName] = winVM;
            return winVM;
        }

        /// <summary>
        /// 作成した全ViewModelの透明度変化の有無を切り替える
        /// 無効にしたときは不透明に戻す
        /// </summary>
        public void SetOpacityTimer(bool isEnabled)
        {
            // Each view model is restarted after its flag changes, so the new setting takes effect
            // right away rather than at the next activation.
            foreach (WindowStateViewModel winVM in _winVMs.Values)
            {
                winVM.OpacityTimer = isEnabled;
                winVM.ActivateWithStartTimer();
            }
        }

        private static int ReadRegistry(string name, int defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY_PATH))
            {
                // A missing key gives the default. The stored value must be a DWORD, as
                // WriteRegistry writes it, for the int cast to succeed.
                return key == null ? defaultValue : (int)key.GetValue(name, defaultValue);
            }
        }

        private static void WriteRegistry(string name, int value)
        {
            // CreateSubKey opens the key, creating it first if needed, so the first write works on
            // a fresh profile.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY_PATH))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }
    }
}
