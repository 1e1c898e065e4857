/*
 * Stores per-user window settings through ApplicationSettingsBase: an x and y position as double
 * and a state as int for each of the keyboard, mouse key, numeric keypad, pen button switch and
 * screenshot windows, plus a bool Orientation. Each property reads and writes the base indexer
 * under its own name. The getter casts the stored object directly, so a stored value must already
 * have the property's type. When nothing is stored, the DefaultSettingValueAttribute string is
 * used, converted to the property type. The window classes read their positions from the shared
 * Default instance.
 */
namespace KeypadUtility.Properties {

    /// <summary>
    /// ユーザー設定(ウィンドウ位置・状態、画面の向き)
    /// 既定値は横画面での各ウィンドウの既定位置(ReadDefaultMargin)
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// Created once and wrapped by ApplicationSettingsBase.Synchronized, so access through this
        /// instance is synchronized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller gets this same instance, so a value set by one window is visible to the
        /// others.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User-scoped, so the value is stored per user; the default x is 5.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double KeyboardWindow_x {
            get {
                return ((double)(this["KeyboardWindow_x"]));
            }
            set {
                this["KeyboardWindow_x"] = value;
            }
        }

        /// <summary>
        /// Default 850, the same Y as the numeric keypad default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("850")]
        public double KeyboardWindow_y {
            get {
                return ((double)(this["KeyboardWindow_y"]));
            }
            set {
                this["KeyboardWindow_y"] = value;
            }
        }

        /// <summary>
        /// Stored as an int with default 0; the same pattern repeats for each window's state.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int KeyboardWindow_state {
            get {
                return ((int)(this["KeyboardWindow_state"]));
            }
            set {
                this["KeyboardWindow_state"] = value;
            }
        }

        /// <summary>
        /// Mouse key window defaults to 500 by 1050.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public double MouseKeyWindow_x {
            get {
                return ((double)(this["MouseKeyWindow_x"]));
            }
            set {
                this["MouseKeyWindow_x"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1050")]
        public double MouseKeyWindow_y {
            get {
                return ((double)(this["MouseKeyWindow_y"]));
            }
            set {
                this["MouseKeyWindow_y"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MouseKeyWindow_state {
            get {
                return ((int)(this["MouseKeyWindow_state"]));
            }
            set {
                this["MouseKeyWindow_state"] = value;
            }
        }

        /// <summary>
        /// Defaults of 1500 and 850 match the numeric keypad's landscape constants, so a first run
        /// and a reset in landscape give the same place.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1500")]
        public double NumericKeyPadWindow_x {
            get {
                return ((double)(this["NumericKeyPadWindow_x"]));
            }
            set {
                this["NumericKeyPadWindow_x"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("850")]
        public double NumericKeyPadWindow_y {
            get {
                return ((double)(this["NumericKeyPadWindow_y"]));
            }
            set {
                this["NumericKeyPadWindow_y"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int NumericKeyPadWindow_state {
            get {
                return ((int)(this["NumericKeyPadWindow_state"]));
            }
            set {
                this["NumericKeyPadWindow_state"] = value;
            }
        }

        /// <summary>
        /// Defaults of 1700 and 450 match the pen button switch's landscape constants.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1700")]
        public double PenButtonSwitchWindow_x {
            get {
                return ((double)(this["PenButtonSwitchWindow_x"]));
            }
            set {
                this["PenButtonSwitchWindow_x"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public double PenButtonSwitchWindow_y {
            get {
                return ((double)(this["PenButtonSwitchWindow_y"]));
            }
            set {
                this["PenButtonSwitchWindow_y"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PenButtonSwitchWindow_state {
            get {
                return ((int)(this["PenButtonSwitchWindow_state"]));
            }
            set {
                this["PenButtonSwitchWindow_state"] = value;
            }
        }

        /// <summary>
        /// Screenshot window defaults to 1700 by 50.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1700")]
        public double ScreenShotWindow_x {
            get {
                return ((double)(this["ScreenShotWindow_x"]));
            }
            set {
                this["ScreenShotWindow_x"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double ScreenShotWindow_y {
            get {
                return ((double)(this["ScreenShotWindow_y"]));
            }
            set {
                this["ScreenShotWindow_y"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ScreenShotWindow_state {
            get {
                return ((int)(this["ScreenShotWindow_state"]));
            }
            set {
                this["ScreenShotWindow_state"] = value;
            }
        }

        /// <summary>
        /// Stored as a bool with default True; the getter casts the stored value with a direct bool
        /// cast.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Orientation {
            get {
                return ((bool)(this["Orientation"]));
            }
            set {
                this["Orientation"] = value;
            }
        }
    }
}
