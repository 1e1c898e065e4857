/*
 * Code-behind for the on-screen keyboard window. On load it binds each KeyLayer child to a
 * KeyItems entry by index. It reports each key's screen rectangle and the key layer's client area
 * to VirtualKeyManager. These reports are redone when the window moves, becomes visible or returns
 * to Normal, when display settings change, and when the settings dialog closes. VirtualKeyManager
 * calls WindowCallback with activity and button states. The callback activates the view model,
 * clicks on press and recolors keys on the UI thread. The key layer is disabled while the title
 * bar is pressed, on minimize and on close, and re-enabled through the window procedure hook.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using KeypadUtility.Common;
using System.Media;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace KeypadUtility.Keyboard
{
    /// <summary>
    /// KeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class KeyboardWindow : BaseWindow
    {
        // 初期配置は左下
        private const WindowMarginDirection DIRECTION = WindowMarginDirection.LeftBottom;

        // 初期配置の設定値
        private const int WINDOW_MARGIN_X = 5;
        /// <summary>
        /// With DIRECTION LeftBottom, ReadDefaultMargin uses 5/850 in landscape and 5/1500 in
        /// portrait.
        /// </summary>
        private const int WINDOW_MARGIN_Y = 850;
        private const int VERTICAL_WINDOW_MARGIN_X = 5;
        private const int VERTICAL_WINDOW_MARGIN_Y = 1500;

        // ペイントツール
        private const string PAINT_TOOL = "mspaint";

        // ウィンドウメッセージ
        private const int WM_MOUSEMOVE = 0x0200;
        /// <summary>
        /// Standard Win32 message numbers handled in WndProc: 0x0200 is WM_MOUSEMOVE and 0x024A is
        /// WM_POINTERLEAVE.
        /// </summary>
        private const int WM_POINTERLEAVE = 0x024A;

        // マウス左ボタンを離す
        private const uint MOUSEEVENTF_LEFTUP = 0x0004;

        // キーボードのデータをもつ
        private KeyViewModel _keyViewModel;

        /// <summary>
        /// Name sent with the key layer's client area in SetClientAreaInfo, under the
        /// TYPE_KEYBOARD_KEY_LAYER client type.
        /// </summary>
        private const string NAME_KEY_LAYER = "KEYBOARD KEY LAYER";

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KeyboardWindow()
        {
            // Must run first, because the lines below use the TitleBar, MinimumButton and
            // CloseButton elements it creates.
            InitializeComponent();

            // 自分のウィンドウタイプ
            WindowType = Common.Const.WindowType.KeyboardWindow;

            // Created before Loaded, because InitButtons reads KeyItems from it and the settings
            // dialog receives this same instance.
            _keyViewModel = new KeyViewModel();

            TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            // A second handler on the same press turns off the key layer; WndProc turns it back on
            // at the next mouse move or pointer leave.
            TitleBar.MouseLeftButtonDown += KeyboardWindowTitleBar_MouseLeftButtonDown;
            TitleBar.MouseLeftButtonUp += TitleBar_MouseLeftButtonUp;
			
            // This static event keeps a reference to the window until KeyboardWindow_Closed
            // unsubscribes.
            SystemEvents.DisplaySettingsChanged += DisplaySettingChanged;
            // Acts only when IsInitialized is true, and InitButtonSettings also requires Visible.
            // The rectangles are therefore really reported from the later calls after display and
            // visibility changes.
            AdjustCurrentResolution();

            // ウィンドウ最小化イベント登録
            MinimumButton.Click += (sender, e) =>
            {
                WindowState = System.Windows.WindowState.Minimized;
            };

            // 閉じるボタンイベント登録
            CloseButton.Click += (sender, e) =>
            {
                Close();
            };
        }
        #endregion

        // KeyboardWindowタイトルバー左クリックが押されたとき
        private void KeyboardWindowTitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // ドラッグ中はキーレイヤーを無効にする
            Common.VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, false);
        }

        #region 標準初期化処理
        /// <summary>
        /// ウィンドウを初期化時の配置にする
        /// </summary>
        protected override void Initialize()
        {
            // Assigned before base.Initialize runs, then the key rectangles are reported again for
            // the new placement.
            WindowMarginDirection = DIRECTION;

            // 呼び出し元も実行
            base.Initialize();

            AdjustCurrentResolution();
        }

        /// <summary>
        /// Settingから自分のウィンドウ位置を読み込む
        /// </summary>
        protected override void ReadSettingMargin()
        {
            // Stays null unless reading the settings throws; File.Exists(null) is false, so
            // nothing is deleted then.
            string filename = null;
            try
            {
                // When either read throws ConfigurationErrorsException, the margins are not
                // updated from settings, and the file named by the inner exception is deleted.
                this.WindowMarginX = Properties.Settings.Default.KeyboardWindow_x;
                this.WindowMarginY = Properties.Settings.Default.KeyboardWindow_y;
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                filename = ((System.Configuration.ConfigurationErrorsException)ex.InnerException).Filename;
            }
            try
            {
                // ファイルが存在していたら削除する
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
            }catch
            {
                // アクセス不許可でも処理継続する
            }
        }

        /// <summary>
        /// デフォルトの位置に強制的戻す
        /// </summary>
        protected override void ReadDefaultMargin()
        {
            // 横表示
            if (IsLandscape)
            {
                // IsLandscape picks the pair: for example, portrait gives X 5 and Y 1500.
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
        /// InitButtons must run before InitButtonSettings. SetShortcutInfo reads each child's
        /// DataContext set by InitButtons; without it, every key fails inside the catch and nothing
        /// is reported. The hook below needs the window handle, which exists by the time Loaded is
        /// raised.
        /// </summary>
        private void KeyboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ボタンイベント登録
            InitButtons();
            // ボタンの位置情報を登録する
            InitButtonSettings();

            // Windowの表示非表示に関係なく、この時点で存在しているなら生成してOK
            Common.VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, true);

            // WndProcフックの登録
            IntPtr windowHwnd = new WindowInteropHelper(this).Handle;
            HwndSource windowSource = HwndSource.FromHwnd(windowHwnd);
            windowSource.AddHook(new HwndSourceHook(this.WndProc));
        }

        // ウィンドウプロシージャの取得と処理
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled is never set and IntPtr.Zero is returned, so every message also goes through
            // normal processing.
            switch (msg)
            {
                case WM_MOUSEMOVE:
                    // Each mouse move turns the key layer back on, which undoes the disable done
                    // when the title bar is pressed.
                    Common.VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, true);
					break;
                // ポインタがウィンドウから外れたとき
                case WM_POINTERLEAVE:
                    // キーレイヤーを有効に戻す
                    Common.VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, true);

                    // マウスの左ボタンを離した状態にする
                    Common.Win32API.INPUT[] inputs = new Common.Win32API.INPUT[]
                    {
                                new Common.Win32API.INPUT
                                {
                                    // Only MOUSEEVENTF_LEFTUP is set, with zero movement, so the
                                    // injected event just releases the left button.
                                    mi = new Common.Win32API.MOUSEINPUT
                                    {
                                        dwFlags    = MOUSEEVENTF_LEFTUP,
                                        dx         = 0,
                                        dy         = 0,
                                        dwExtraInfo= 0,
                                        time       = 0,
                                    }
                                }
                    };
                    // Sends one input; the size argument is the marshalled size of the INPUT
                    // structure.
                    Common.Win32API.SendInput(1, ref inputs[0], System.Runtime.InteropServices.Marshal.SizeOf(inputs[0]));
                    break;
            }
            return IntPtr.Zero;
        }

        // 画面の解像度変更
        private void DisplaySettingChanged(object sender, EventArgs e)
        {
            // 現在表示状態の場合、即座に調整をかける。
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                // その瞬間は情報が統一されていないことがあるので、アイドル時にもう一度調整する
                AdjustCurrentResolution();
                // The second pass at ApplicationIdle re-reports the rectangles once pending layout
                // work has finished.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    AdjustCurrentResolution();
                }
                ), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        // 解像度を調整
        private void AdjustCurrentResolution()
        {
            // 表示後に調整するため、初期化できてなければ後に任せる
            if (this.IsInitialized)
            {
                InitButtonSettings();
            }
        }
        #endregion

        // ウィンドウ位置が変更時の処理
        private void KeyboardWindow_LocationChanged(object sender, EventArgs e)
        {
            //画面解像度取得
            GetScreenBounds();

            // アクティブにしてタイマーを開始する
            WinVM.ActivateWithStartTimer();
            // Key screen positions change with every move, so all rectangles are reported again
            // after the timer starts.
            InitButtonSettings ();
        }
        
        #region プライベートメソッド
        /// <summary>
        /// 画面解像度取得
        /// </summary>
        private System.Drawing.Rectangle GetScreenBounds()
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // Screen.FromHandle returns the monitor holding the largest part of this window, and
            // Bounds is that monitor's full rectangle.
            System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(helper.Handle);
            return currentScreen.Bounds;
        }

        /// <summary>
        /// キーボードボタン初期化処理
        /// </summary>
        private void InitButtons()
        {
            // KeyLayerとKeyItemsのうち、少ない方で回す
            int num = Math.Min(this.KeyLayer.Children.Count, this._keyViewModel.KeyItems.Count);
            // Example: 60 children and 58 items bind only the first 58, and the rest keep their
            // DataContext. An exception on one element is ignored, and the loop goes on.
            for (int i = 0; i < num; i++)
            {
                try
                {
                    // ここまで来たら登録
                    FrameworkElement fe = this.KeyLayer.Children[i] as FrameworkElement;
                    if (fe != null)
                    {
                        fe.DataContext = this._keyViewModel.KeyItems[i];
                    }
                }catch
                {

                }
            }
        }

        /// <summary>
        /// ボタンのショートカット情報初期化処理
        /// </summary>
        private void InitButtonSettings()
        {
            // 表示状態のときだけ登録する
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                //キー情報の詳細を設定
                foreach (object child in KeyLayer.Children)
                {
                    // A child that is not a FrameworkElement becomes null here, and
                    // SetShortcutInfo returns at once.
                    SetShortcutInfo(child as FrameworkElement);
                }
                // 最終的にウィンドウの自分も登録してやる
                SetClientAreaInfo(this.KeyLayer, NAME_KEY_LAYER, Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER);
            }
        }

        /// <summary>
        /// ボタンのショートカット情報を初期化
        /// </summary>
        /// <param name="elem"></param>
        private void SetShortcutInfo(FrameworkElement elem)
        {
            if (elem == null)
            {
                return;
            }
            try
            { 
                // VirtualKeyへ渡すためのデータ
                KeyViewModel.KeyButtonItem btnItem = elem.DataContext as KeyViewModel.KeyButtonItem;
                // A child whose DataContext is not a KeyButtonItem throws here; the catch skips
                // that key, so it is not reported.
                KeyViewModel.BTNCTRLINFO info = btnItem.Info;

                // 要素の値を取得
                if(elem.IsVisible)
                {
                    // 位置情報
                    Point pos = elem.PointToScreen(new Point(0, 0));
                    // PointToScreen gives device pixels, and the casts truncate; for example,
                    // 120.7 becomes 120.
                    info.x = (int)pos.X;
                    info.y = (int)pos.Y;

                    // サイズ情報取得
                    Size size;
                    // The bool result is ignored, and the width and height are taken from whatever
                    // size is output.
                    TryGetControlSize(elem, out size);
                    info.width = (int)size.Width;
                    info.height = (int)size.Height;
                }
                else
                {
                    // A hidden key is still reported, but with an all-zero rectangle.
                    info.x = 0;
                    info.y = 0;
                    info.width = 0;
                    info.height = 0;
                }
                
                // 一度C言語へ渡して再度取れる状態にする
                VirtualKeyManager.SetShortcutButton(info);
            }catch
            {

            }
        }

        /// <summary>
        /// クライアント領域の情報を登録
        /// </summary>
        /// <param name="name"></param>
        /// <param name="btntype"></param>
        private void SetClientAreaInfo(Grid grid, string name, Common.Const.ClientType btntype)
        {
            // A null grid reports nothing; any exception later in this method is swallowed as
            // well.
            if(grid == null)
            {
                return;
            }

            try
            {
                // VirtualKeyへ渡すためのデータ
                KeyViewModel.CLIENTINFO info = new KeyViewModel.CLIENTINFO();
                info.name = name;
                info.type = (int)btntype;
                info.value = "";
                info.extraInfo = "";

                // 要素の値を取得
                if (grid.IsVisible)
                {
                    // 位置情報
                    Point pos = grid.PointToScreen(new Point(0, 0));
                    // Position is set only while the grid is visible; otherwise x and y keep the
                    // values new CLIENTINFO gave them, though the size is still reported.
                    info.x = (int)pos.X;
                    info.y = (int)pos.Y;
                }

                // サイズ情報取得
                Size size;
                TryGetControlSize(grid, out size);
                info.width = (int)size.Width;
                info.height = (int)size.Height;

                // 一度C言語へ渡して再度取れる状態にする
                VirtualKeyManager.SetWindowInfo(info, WindowCallback);
            }catch
            {

            }
        }

        /// <summary>
        /// マウスやパソコンの外部刺激により何かイベント発生したときに実行されるコールバック
        /// </summary>
        /// <param name="isActive"></param>
        /// <param name="states"></param>
        void WindowCallback(bool isActive, bool isDown, VirtualKeyManager.BUTTONSTATES states)
        {
            // An active event activates the view model, and a press also plays the click sound; an
            // inactive event starts the deactivate timer instead.
            if(isActive)
            {
                // アクティブにする
                WinVM.Activate();

                // 押下時はクリック音を鳴らす
                if (isDown)
                {
                    PlayClickSound();
                }
            }
            else
            {
                // 非アクティブ化のタイマーを開始する
                WinVM.StartDeactivateTimer();
            }

            // ボタン色変更はUIスレッドで行う
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Child i is colored from values[i], and a key looks pressed only while isActive
                // is true. For example, an inactive callback resets every Border to the normal
                // brush. If values is shorter, the index exception is caught and that child keeps
                // its color.
                bool[] values = VirtualKeyManager.ButtonStateToList(states);
                for (int i = 0; i < KeyLayer.Children.Count; i++)
                {
                    try
                    {
                        Border child = KeyLayer.Children[i] as Border;
                        if (child != null)
                            child.Background = isActive && values[i] ? Common.Const.BUTTON_BRUSH_PRESSED : Common.Const.BUTTON_BRUSH_NORMAL;
                    }
                    catch { }
                }
            }));
        }

        private void KeyboardWindow_StateChanged(object sender, EventArgs e)
        {
            // 期待する状態になってるならアクティブ状態確認
            bool isResultActive = false;
            // Minimized turns the key layer off; Normal, Maximized and any other state turn it on.
            // Normal also reports the rectangles now and again at idle.
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Minimized:
                    isResultActive = false;
                    break;
                case System.Windows.WindowState.Normal:
                    isResultActive = true;
                    
                    // 再度元の表示に戻ったとき表示座標とかあってるかを込みで調整
                    AdjustCurrentResolution();
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        AdjustCurrentResolution();
                    }
                    ), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    break;
                case System.Windows.WindowState.Maximized:
                    isResultActive = true;
                    break;
                default:
                    isResultActive = true;
                    break;

            }

            // 設定画面が表示されているか
            KeyboardSettingsWindow setting = null;
            // The open settings window is looked for only when the layer would be enabled. A
            // minimize therefore always sends false, while a restore sends true only when no
            // settings window is visible.
            if (isResultActive)
            {
                foreach (Window w in System.Windows.Application.Current.Windows)
                {
                    if (w is KeyboardSettingsWindow && w.Visibility == System.Windows.Visibility.Visible)
                    {
                        setting = w as KeyboardSettingsWindow;
                    }
                }
            }
            // 設定画面が開いてないなら
            if (setting == null)
            {
                VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, isResultActive);
            }
        }

        private void KeyboardWindow_Closed(object sender, EventArgs e)
        {
            SystemEvents.DisplaySettingsChanged -= DisplaySettingChanged;
            // The layer is turned off after unsubscribing, so no later display change reports a
            // closed window.
            Common.VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, false);
        }
        #endregion

        #region 設定ウィンドウ起動
        /// <summary>
        /// 設定起動
        /// </summary>
        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            //「設定」ボタン押下時
            //非アクティブ解除
            WinVM.Activate();

            // The dialog receives the same view model, so edits there reach the KeyItems the keys
            // are bound to.
            KeyboardSettingsWindow dlg = new KeyboardSettingsWindow(this._keyViewModel);
            
            // 終了時バーのアクティブ関連の再設定
            dlg.Closed += SettingWindow_Closed;
            // ShowDialog blocks until the dialog closes, and SettingWindow_Closed runs before it
            // returns.
            dlg.ShowDialog();
        }

        /// <summary>
        /// 閉じたときの状態遷移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingWindow_Closed(object sender, EventArgs e)
        {
            // 最小化されていないウィンドウのキーレイヤーを有効にする
            foreach (Window w in System.Windows.Application.Current.Windows)
            {
                // 最小化なら反映しないでいい
                if (w.WindowState != System.Windows.WindowState.Minimized)
                {
                    // キーボードなら
                    if (w is KeyboardWindow)
                    {
                        // Each non-minimized keyboard or mouse key window turns its own layer type
                        // back on after the dialog closes.
                        VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_KEYBOARD_KEY_LAYER, true);
                    }
                    // マウスキーなら
                    else if (w is MouseKeyWindow)
                    {
                        VirtualKeyManager.SetWindowShowState(Common.Const.ClientType.TYPE_MOUSE_KEY_LAYER, true);
                    }
                }
            }

            // 非アクティブ化のタイマーを開始する
            WinVM.StartDeactivateTimer();

            // 設定が終わってすぐ反映
            InitButtonSettings();
        }
        #endregion

        //表示切り替え
        private void KeyboardWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //表示後に調整
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                // Reporting is deferred to ApplicationIdle so that key positions are read after
                // the newly visible window has finished layout.
                this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        AdjustCurrentResolution();
                    }
                ), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }
    }
}
