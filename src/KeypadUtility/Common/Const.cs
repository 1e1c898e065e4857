/*
 * Shared enums and constants for the keypad windows. WindowType selects which per-window settings
 * are written. The numeric constants set the reference resolutions and base DPI that BaseWindow
 * and DisplaySetting scale against.
 */
namespace KeypadUtility.Common {
    using System;
    using System.Windows.Media;

    /// <summary>
    ///     定数クラス
    /// </summary>
    public static class Const {

        #region Enum

        /// <summary>
        /// クライアントレイヤー列挙型
        /// </summary>
        public enum ClientType {
                /// <summary>
                ///     マウス操作レイヤー
                /// </summary>
                TYPE_MOUSE_KEY_LAYER = 5,

                /// <summary>
                ///     Keyboard入力レイヤー
                /// </summary>
                TYPE_KEYBOARD_KEY_LAYER = 256,
            }

        /// <summary>
        /// ウィンドウの種類列挙体
        /// </summary>
            public enum WindowType {
                /// <summary>
                ///     キーボードウィンドウ
                /// </summary>
                KeyboardWindow = 0,

                /// <summary>
                ///     マウスキーウィンドウ
                /// </summary>
                MouseKeyWindow = 1,

                /// <summary>
                ///     テンキーウィンドウ
                /// </summary>
                NumericKeyPadWindow = 2,

                /// <summary>
                ///     ペン副ボタン切り替え機能ウィンドウ
                /// </summary>
                PenButtonSwitchWindow = 3,

                /// <summary>
                ///     スクリーンショットウィンドウ
                /// </summary>
                ScreenShotWindow = 4,
            }

        #endregion

        #region Constants

        public const string APP_NAME = "VirtualKeyUtilitiy";
        public const string WINDOW_TITLE = "VirtualKeyUtilitiy";
        /// <summary>
        /// Twice STANDARD_DPI. BaseWindow divides the actual DPI by this value, so 192 DPI gives a
        /// factor of 1.0 and 96 DPI gives 0.5.
        /// </summary>
        public const int BASE_DPI = 192; //Windows8以降のDPI倍率算出ルールに基づいた基準DPI値
        /// <summary>
        /// Reference screen size in half-pixel units, half of SETTING_DISP_*; window margins are
        /// stored against it. In portrait the two values swap roles.
        /// </summary>
        public const double DEFAULT_DISP_HEIGHT = 1280; //default New Window Height
        public const double DEFAULT_DISP_WIDTH = 1920; //default New Window Width
        /// <summary>
        /// Full resolution, in either orientation, that DisplaySetting looks for among a display's
        /// supported modes to mark it as the internal display.
        /// </summary>
        public const double SETTING_DISP_HEIGHT = 2560;
        public const double SETTING_DISP_WIDTH = 3840;
        public const int STANDARD_DPI = 96;
        public const int DPI_RESCALE_RATIO = 2;
        /// <summary>
        /// Static readonly fields, so one instance of each brush is shared by every control that
        /// uses it.
        /// </summary>
        public static readonly SolidColorBrush BUTTON_BRUSH_NORMAL =
            new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        public static readonly SolidColorBrush BUTTON_BRUSH_PRESSED =
            new SolidColorBrush(System.Windows.Media.Colors.LightBlue);

        #endregion
    }
}
