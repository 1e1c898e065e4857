/*
 * Runs one shared pen-button switch window whose toggle turns the pen trigger mode on or off
 * through VirtualKeyManager. The constructor is private; GetInstance creates the window on first
 * use, and Show_Wrapper and Hide_Wrapper show or hide that same instance. IsWindowShow is true
 * only while WindowsStateManager's pen button setting equals 1. Position handling follows the
 * numeric keypad window: saved settings first, otherwise right-top defaults for landscape or
 * portrait.
 */
using System.Configuration;
using System.IO;
using System.Windows;
using KeypadUtility.Common;
using KeypadUtility.Properties;

namespace KeypadUtility.PenButton.PenButtonSwitch
{
    /// <summary>
    /// PenButtonSwitchWindow.xaml の相互作用ロジック
    /// ペンのボタン操作を切り替えるウィンドウ(ペンボタン設定がONの時のみ表示)
    /// </summary>
    public partial class PenButtonSwitchWindow : BaseWindow
    {
        // 初期配置は右上
        private const WindowMarginDirection DIRECTION = WindowMarginDirection.RightTop;

        // 初期配置の設定値
        private const int WINDOW_MARGIN_X = 1700;
        private const int WINDOW_MARGIN_Y = 450;
        /// <summary>
        /// Portrait moves only the X default, from 1700 to 1050; Y stays at 450.
        /// </summary>
        private const int VERTICAL_WINDOW_MARGIN_X = 1050;
        private const int VERTICAL_WINDOW_MARGIN_Y = 450;

        // ペンボタン設定ON
        private const int PEN_BUTTON_SETTING_ON = 1;

        /// <summary>
        /// Created lazily by GetInstance and shared by every caller.
        /// </summary>
        private static PenButtonSwitchWindow _own;

        /// <summary>
        /// Private, so every instance comes through GetInstance.
        /// </summary>
        private PenButtonSwitchWindow()
        {
            InitializeComponent();
            WindowType = Const.WindowType.PenButtonSwitchWindow;

            TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            TitleBar.MouseLeftButtonUp += TitleBar_MouseLeftButtonUp;

            MinimumButton.Click += (sender, e) => WindowState = WindowState.Minimized;
            CloseButton.Click += (sender, e) => Close();
        }

        /// <summary>
        /// 自身インスタンスを取得する。
        /// </summary>
        public static PenButtonSwitchWindow GetInstance()
        {
            // Only the first call constructs the window; later calls return the same object.
            if (_own == null)
            {
                _own = new PenButtonSwitchWindow();
            }
            return _own;
        }

        /// <summary>
        /// ペンボタン設定がONの時のみ表示する
        /// </summary>
        public override bool IsWindowShow
        {
            // Any value other than exactly 1 keeps the window hidden.
            get { return WindowsStateManager.GetInstance().PenButtonSettingInfo == PEN_BUTTON_SETTING_ON; }
        }

        public static void Show_Wrapper()
        {
            // Creates the window first if no instance exists yet.
            GetInstance().Show();
        }

        public static void Hide_Wrapper()
        {
            GetInstance().Hide();
        }

        protected override void Initialize()
        {
            WindowMarginDirection = DIRECTION;
            base.Initialize();
        }

        /// <summary>
        /// Settingから自分のウィンドウ位置を読み込む
        /// </summary>
        protected override void ReadSettingMargin()
        {
            // Same pattern as the numeric keypad: on a configuration error the unreadable settings
            // file is deleted and the margins are left unchanged.
            string filename = null;
            try
            {
                // Settings defaults are 1700 and 450, the same as the landscape constants.
                WindowMarginX = Settings.Default.PenButtonSwitchWindow_x;
                WindowMarginY = Settings.Default.PenButtonSwitchWindow_y;
            }
            catch (ConfigurationErrorsException ex)
            {
                filename = ((ConfigurationErrorsException)ex.InnerException).Filename;
            }
            try
            {
                // ファイルが存在していたら削除する
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            catch
            {
                // アクセス不許可でも処理継続する
            }
        }

        /// <summary>
        /// デフォルトの位置に強制的戻す
        /// </summary>
        protected override void ReadDefaultMargin()
        {
            // Landscape gives 1700 by 450, portrait gives 1050 by 450.
            if (IsLandscape)
            {
                WindowMarginX = WINDOW_MARGIN_X;
                WindowMarginY = WINDOW_MARGIN_Y;
            }
            else
            {
                WindowMarginX = VERTICAL_WINDOW_MARGIN_X;
                WindowMarginY = VERTICAL_WINDOW_MARGIN_Y;
            }
        }

        /// <summary>
        /// ペンのボタン操作モードを切り替える
        /// </summary>
        private void PenButtonToggle_IsCheckChanged(object sender, RoutedEventArgs e)
        {
            // Plays the click sound and restarts the activation timer before switching the mode.
            PlayClickSound();
            WinVM.ActivateWithStartTimer();
            // IsChecked is a nullable bool, so an unset state counts as off.
            VirtualKeyManager.SetPenTriggerMode(PenButtonToggle.IsChecked == true);
        }
    }
}
