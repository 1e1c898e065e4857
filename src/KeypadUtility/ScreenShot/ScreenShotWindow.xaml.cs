/*
 * Code-behind for the screenshot window, wiring its buttons, thumbnail list and preview toggle to
 * a ScreenShotManager. The thumbnail list is loaded once the window content has rendered and later
 * kept current by the manager's watcher. Most interactions also call ActivateWithStartTimer on
 * WinVM to restore opacity and restart the dimming countdown. The window position comes from saved
 * settings, with fixed defaults chosen by screen orientation.
 */
using KeypadUtility.Common;
using static KeypadUtility.Common.Const;
using KeypadUtility.Properties;
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace KeypadUtility.ScreenShot
{
    /// <summary>
    /// ScreenShotWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ScreenShotWindow : BaseWindow
    {
        /// <summary>
        /// One manager per window, so its watcher and thumbnail list live as long as the window.
        /// </summary>
        private readonly ScreenShotManager _screenShotManager = new ScreenShotManager();

        /// <summary>
        /// ウィンドウ表示位置。
        /// </summary>
        private const WindowMarginDirection DIRECTION = WindowMarginDirection.RightTop;
        /// <summary>
        /// 初期表示位置 横長(x)。
        /// </summary>
        private const int WINDOW_MARGIN_X = 1700;
        /// <summary>
        /// 初期表示位置 横長(y)。
        /// </summary>
        private const int WINDOW_MARGIN_Y = 50;
        /// <summary>
        /// 初期表示位置 縦長(x)。
        /// </summary>
        private const int VERTICAL_WINDOW_MARGIN_X = 1050;
        /// <summary>
        /// 初期表示位置 縦長(y)。
        /// </summary>
        private const int VERTICAL_WINDOW_MARGIN_Y = 50;

        /// <summary>
        /// クリック時の音声ファイル。
        /// </summary>
        private const string FILE_PATH = @".\click.wav";

        public ScreenShotWindow()
        {
            InitializeComponent();
            WindowType = WindowType.ScreenShotWindow;
            TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            TitleBar.MouseLeftButtonUp += TitleBar_MouseLeftButtonUp;

            // Only ListGrid gets the manager as DataContext, so the thumbnail bindings inside it
            // resolve against ScreenShotPathList.
            ListGrid.DataContext = _screenShotManager;

            PreviewToggle.Click += (sender, e) => PlayClickSound();
            MinimumButton.Click += (sender, e) => WindowState = WindowState.Minimized;
            CloseButton.Click += (sender, e) => Close();

            // Scanning waits for the first render instead of running in the constructor.
            ContentRendered += ScreenShotWindow_ContentRendered;
        }

        /// <summary>
        /// Window表示準備完了時に実行されます。
        /// </summary>
        private void ScreenShotWindow_ContentRendered(object sender, EventArgs e)
        {
            _screenShotManager.LoadThumbnailImage();
        }

        /// <summary>
        /// 初期化処理。
        /// </summary>
        protected override void Initialize()
        {
            // Set before calling base.Initialize so the direction is in place when the base runs.
            WindowMarginDirection = DIRECTION;

            base.Initialize();
        }

        /// <summary>
        /// Window表示位置を読み込み
        /// </summary>
        protected override void ReadSettingMargin()
        {
            string filename = null;
            try
            {
                WindowMarginX = Settings.Default.ScreenShotWindow_x;
                WindowMarginY = Settings.Default.ScreenShotWindow_y;
            }
            catch (ConfigurationErrorsException ex)
            {
                // Takes the file name of the unreadable configuration file from the inner
                // exception; the cast expects that inner exception to be a
                // ConfigurationErrorsException.
                filename = ((ConfigurationErrorsException)ex.InnerException).Filename;
            }

            // 古い設定値が残っているため、ファイルを削除
            try
            {
                // When the settings read without error, filename stays null and File.Exists
                // returns false, so nothing is deleted.
                if (File.Exists(filename))
                    File.Delete(filename);
            }
            catch
            {
                // ファイル削除失敗時は何もしない
            }
        }

        /// <summary>
        /// Window表示位置 規定値を読み込み
        /// </summary>
        protected override void ReadDefaultMargin()
        {
            // Fixed margins measured from the right-top corner, with a smaller x offset for
            // portrait screens.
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
        /// スクリーンショットボタン押下イベント。
        /// </summary>
        private async void ScreenShot_Click(object sender, RoutedEventArgs e)
        {
            PlayClickSound();
            WinVM.ActivateWithStartTimer();

            // Disabled for the whole capture, which includes about two seconds of delays, so a
            // second click cannot start an overlapping capture.
            ScreenShotButton.IsEnabled = false;

            // すぐスクリーンショットを撮るとスクリーンショット用のウインドウが表示されてしまうので、一定時間待ちます。
            await _screenShotManager.SaveActiveWindowImage();

            ScreenShotButton.IsEnabled = true;

            // Switches the preview on after each capture so the thumbnails are visible.
            PreviewToggle.IsChecked = true;
        }

        /// <summary>
        /// ManipulationBoundaryFeedbackイベント。
        /// バウンドイベントを抑止し、画面外に表示されないようにする
        /// </summary>
        private void ThumbnailListView_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// プレビュー切り替えイベント。
        /// </summary>
        private void PreviewToggle_IsCheckChanged(object sender, RoutedEventArgs e)
        {
            if (PreviewToggle.IsChecked.Value)
            {
                ThumbnailListView.Visibility = Visibility.Visible;
                ListGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ThumbnailListView.Visibility = Visibility.Collapsed;
                ListGrid.Visibility = Visibility.Collapsed;
            }

            WinVM.ActivateWithStartTimer();
        }

        /// <summary>
        /// サムネイルクリックイベント。
        /// </summary>
        private void ThumbnailItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is expected to be an ImageData item; anything else
            // becomes null, which EditThumb ignores.
            if (!(sender is FrameworkElement element))
                return;

            _screenShotManager.EditThumb(element.DataContext as ImageData);
            WinVM.ActivateWithStartTimer();
        }

        /// <summary>
        /// フォルダを開くボタン押下時イベント
        /// </summary>
        private void Explorer_Click(object sender, RoutedEventArgs e)
        {
            // OpenTargetDir is async void, so this returns before the folder is recreated or
            // opened.
            _screenShotManager.OpenTargetDir();
        }
    }
}
