/*
 * Runs the numeric keypad window: it places itself from saved settings or from landscape or
 * portrait defaults, binds its keys to the view model's shortcut entries after the first nine, and
 * reports each key's on-screen position and size to VirtualKeyManager. Registration runs on load,
 * on every move, and after the window becomes visible, where it is deferred until the dispatcher
 * is idle. It only takes effect while the window is Visible. Initialize sets the left-bottom
 * direction before handing over to the base setup.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using KeypadUtility.Common;
using KeypadUtility.Keyboard;
using KeypadUtility.Properties;

namespace KeypadUtility.NumericKey
{
    /// <summary>
    /// NumericKeyPadWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class NumericKeyPadWindow : BaseWindow
    {
        // 初期配置は左下
        private const WindowMarginDirection DIRECTION = WindowMarginDirection.LeftBottom;

        // 初期配置の設定値
        private const int WINDOW_MARGIN_X = 1500;
        private const int WINDOW_MARGIN_Y = 850;
        /// <summary>
        /// Portrait defaults, chosen by ReadDefaultMargin when IsLandscape is false; landscape uses
        /// 1500 by 850 instead.
        /// </summary>
        private const int VERTICAL_WINDOW_MARGIN_X = 900;
        private const int VERTICAL_WINDOW_MARGIN_Y = 1500;

        // テンキーのキーはキーボードの9キーの後のショートカット情報
        private const int KEY_INDEX_OFFSET = 9;

        // キーのデータをもつ
        private KeyViewModel _keyViewModel;

        /// <summary>
        /// Wires the title bar drag handlers and the minimise and close buttons; the keys
        /// themselves are bound later, in the Loaded handler.
        /// </summary>
        public NumericKeyPadWindow()
        {
            InitializeComponent();

            // 自分のウィンドウタイプ
            WindowType = Const.WindowType.NumericKeyPadWindow;

            // The Loaded handler reads KeyItems from this instance to give each key its shortcut
            // entry.
            _keyViewModel = new KeyViewModel();

            TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            TitleBar.MouseLeftButtonUp += TitleBar_MouseLeftButtonUp;

            MinimumButton.Click += (sender, e) => WindowState = WindowState.Minimized;
            CloseButton.Click += (sender, e) => Close();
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
            // Stays null unless reading the settings throws; File.Exists returns false for null,
            // so the delete step then does nothing.
            string filename = null;
            try
            {
                // Saved values; the settings defaults are 1500 and 850, the same as the landscape
                // constants here.
                WindowMarginX = Settings.Default.NumericKeyPadWindow_x;
                WindowMarginY = Settings.Default.NumericKeyPadWindow_y;
            }
            catch (ConfigurationErrorsException ex)
            {
                // The inner exception carries the path of the configuration file that failed to
                // load; the margins keep whatever values they had before.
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
            // Landscape gives 1500 by 850, portrait gives 900 by 1500.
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
        /// The count is capped by both lists: with 25 children and 30 KeyItems, num = min(25, 30 -
        /// 9) = 21, so children 0 to 20 get items 9 to 29 and children 21 to 24 keep their own
        /// DataContext. With fewer than 9 items num is negative and nothing is bound.
        /// </summary>
        private void NumericKeyPadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // キーにショートカット情報を割り当てる
            int num = Math.Min(KeyLayer.Children.Count, _keyViewModel.KeyItems.Count - KEY_INDEX_OFFSET);
            for (int i = 0; i < num; i++)
            {
                ((FrameworkElement)KeyLayer.Children[i]).DataContext = _keyViewModel.KeyItems[KEY_INDEX_OFFSET + i];
            }
            // Runs after binding, because InitButtonSettings skips children without a
            // KeyButtonItem.
            InitButtonSettings();
        }

        /// <summary>
        /// Moving the window changes every key's screen coordinates, so they are registered again.
        /// </summary>
        private void NumericKeyPadWindow_LocationChanged(object sender, EventArgs e)
        {
            InitButtonSettings();
        }

        private void NumericKeyPadWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 表示後に調整
            if (Visibility == Visibility.Visible)
            {
                // Deferred to ApplicationIdle so layout has run before PointToScreen and the size
                // lookup measure the keys.
                Dispatcher.BeginInvoke((Action)InitButtonSettings, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// キーの位置とショートカット情報をVirtualKeyへ登録する
        /// </summary>
        private void InitButtonSettings()
        {
            // 表示状態のときだけ登録する
            if (Visibility != Visibility.Visible)
            {
                // Nothing is registered while the window is hidden.
                return;
            }
            foreach (FrameworkElement elem in KeyLayer.Children)
            {
                // Children whose DataContext is not a KeyButtonItem, such as those left unbound by
                // the Loaded handler, are skipped.
                KeyViewModel.KeyButtonItem btnItem = elem.DataContext as KeyViewModel.KeyButtonItem;
                if (btnItem == null)
                {
                    continue;
                }
                KeyViewModel.BTNCTRLINFO info = btnItem.Info;
                // A key that is not itself visible is still registered, but with the coordinates
                // its Info already holds.
                if (elem.IsVisible)
                {
                    // Top-left corner in screen pixels, truncated to int.
                    Point pos = elem.PointToScreen(new Point(0, 0));
                    info.x = (int)pos.X;
                    info.y = (int)pos.Y;

                    Size size;
                    // Width and height come from the base helper and are truncated to whole
                    // pixels, like the position.
                    TryGetControlSize(elem, out size);
                    info.width = (int)size.Width;
                    info.height = (int)size.Height;
                }
                VirtualKeyManager.SetShortcutButton(info);
            }
        }
    }
}
