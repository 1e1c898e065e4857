/*
 * Writes per-window state, position and screen orientation into the application's user settings,
 * recovering from a corrupt settings file. Each write assigns the setting. If loading the settings
 * throws ConfigurationErrorsException, it deletes the file named by the inner exception, reloads
 * and repeats the write. GetInstance creates one instance lazily; SaveLayout is static.
 */
namespace KeypadUtility.Common {
    using Properties;
    using System.IO;
    using System.Configuration;

    /// <summary>
    /// ウィンドウのプロパティ設定クラス
    /// </summary>
    public class WindowPropertySetting {

        /// <summary>
        /// Created on the first GetInstance call and kept for the rest of the process. The class
        /// holds no other state.
        /// </summary>
        private static WindowPropertySetting _own;

        private WindowPropertySetting() { }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <returns></returns>
        public static WindowPropertySetting GetInstance() {
            if (_own == null) {
                _own = new WindowPropertySetting();
            }
            return _own;
        }

        /// <summary>
        /// ウィンドウのWindowStateをAppSettingに登録
        /// </summary>
        /// <param name="type">ウィンドウのタイプ</param>
        /// <param name="state">WindowState</param>
        public void WriteWindowState(Const.WindowType type, int state) {
            string configFileName = null;
            try {
                // Each WindowType has its own setting. A type not listed here returns without
                // saving anything.
                switch (type) {
                    case Const.WindowType.KeyboardWindow:
                        Settings.Default.KeyboardWindow_state = state;
                        break;

                    case Const.WindowType.MouseKeyWindow:
                        Settings.Default.MouseKeyWindow_state = state;
                        break;

                    case Const.WindowType.NumericKeyPadWindow:
                        Settings.Default.NumericKeyPadWindow_state = state;
                        break;

                    case Const.WindowType.PenButtonSwitchWindow:
                        Settings.Default.PenButtonSwitchWindow_state = state;
                        break;

                    case Const.WindowType.ScreenShotWindow:
                        Settings.Default.ScreenShotWindow_state = state;
                        break;

                    default:
                        return;
                }
            } catch (ConfigurationErrorsException ex) {
                // The first access to Settings.Default loads the user config file. When that file
                // is corrupt, the inner exception carries its path.
                configFileName = ((ConfigurationErrorsException)ex.InnerException).Filename;
            }
            try {
                // File.Exists is false for null, so after a successful assignment control goes
                // straight to Save.
                if (File.Exists(configFileName)) {
                    File.Delete(configFileName);
                    // 壊れた設定を読み直してから、もう一度登録する
                    Settings.Default.Reload();
                    // The recursive call repeats the assignment against freshly loaded settings
                    // and saves. Returning here avoids a second Save. It recurses again only if
                    // loading fails again on a file that can be deleted.
                    WriteWindowState(type, state);
                    return;
                }
            } catch {
            }
            // Reached when the assignment succeeded, or when deleting the corrupt file threw and
            // the exception was swallowed.
            Settings.Default.Save();
        }

        /// <summary>
        /// ウィンドウのPositionをAppSettingに登録
        /// </summary>
        /// <param name="type">ウィンドウのタイプ</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public void WriteWindowPosition(Const.WindowType type, double x, double y) {
            string configFileName = null;
            try {
                switch (type) {
                    case Const.WindowType.KeyboardWindow:
                        Settings.Default.KeyboardWindow_x = x;
                        Settings.Default.KeyboardWindow_y = y;
                        break;

                    case Const.WindowType.MouseKeyWindow:
                        Settings.Default.MouseKeyWindow_x = x;
                        Settings.Default.MouseKeyWindow_y = y;
                        break;

                    case Const.WindowType.NumericKeyPadWindow:
                        Settings.Default.NumericKeyPadWindow_x = x;
                        Settings.Default.NumericKeyPadWindow_y = y;
                        break;

                    case Const.WindowType.PenButtonSwitchWindow:
                        Settings.Default.PenButtonSwitchWindow_x = x;
                        Settings.Default.PenButtonSwitchWindow_y = y;
                        break;

                    case Const.WindowType.ScreenShotWindow:
                        Settings.Default.ScreenShotWindow_x = x;
                        Settings.Default.ScreenShotWindow_y = y;
                        break;

                    default:
                        return;
                }
            } catch (ConfigurationErrorsException ex) {
                // Same recovery as WriteWindowState; the retry assigns x and y again together.
                configFileName = ((ConfigurationErrorsException)ex.InnerException).Filename;
            }
            try {
                if (File.Exists(configFileName)) {
                    File.Delete(configFileName);
                    // 壊れた設定を読み直してから、もう一度登録する
                    Settings.Default.Reload();
                    WriteWindowPosition(type, x, y);
                    return;
                }
            } catch {
            }
            Settings.Default.Save();
        }

        /// <summary>
        /// 画面向き変更
        /// </summary>
        /// <param name="isLandscape">横画面フラグ</param>
        public void WriteOrientation(bool isLandscape) {
            string configFileName = null;
            try {
                // Only the in-memory setting changes. This method never calls Save, so the value
                // reaches disk only at a later Save, such as SaveLayout or another write.
                Settings.Default.Orientation = isLandscape;
            } catch (ConfigurationErrorsException ex) {
                configFileName = ((ConfigurationErrorsException)ex.InnerException).Filename;
            }
            try {
                if (File.Exists(configFileName)) {
                    File.Delete(configFileName);
                    // 壊れた設定を読み直してから、もう一度登録する
                    Settings.Default.Reload();
                    WriteOrientation(isLandscape);
                }
            } catch {
            }
        }

        /// <summary>
        /// Settingの設定を保存
        /// </summary>
        public static void SaveLayout() {
            string configFileName = null;
            try {
                // If saving hits a corrupt file, the file is deleted without a retry, so the
                // current values are not written by this call.
                Settings.Default.Save();
            } catch (ConfigurationErrorsException ex) {
                configFileName = ((ConfigurationErrorsException) ex.InnerException).Filename;
            }
            try {
                if (File.Exists(configFileName)) {
                    File.Delete(configFileName);
                }
            } catch {
            }
        }
    }
}
