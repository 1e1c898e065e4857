/*
 * Base WPF window for the keypad tool windows: it sizes and places itself for the current screen,
 * never takes activation, and saves its position and state. It keeps a position in two forms.
 * _left/_top are in half pixels relative to the internal display's top-left. WindowMarginX/Y are
 * scaled to a 1920×1280 reference, or 1280×1920 in portrait. The constructor chooses saved or
 * default margins, Initialized captures the design size and places the window, and each move
 * converts back to margins and saves them through WindowPropertySetting. Derived windows supply
 * WindowType, the margin hooks, the view model and IsWindowShow.
 */
namespace KeypadUtility.Common {
    #region Using

    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using WindowsFormsScreen = System.Windows.Forms.Screen;
    using KeypadUtility.Properties;
    using KeypadUtility.Common;
    using System.Configuration;

    #endregion

    /// <summary>
    ///     keypad基本ウィンドウクラス
    /// </summary>
    public class BaseWindow : Window {

        #region constant

        private const string KEY_DEFAULT_STYLE = "DefaultWindowStyle";

        private const int WIN_7_MAJOR_VERSION = 6;
        private const int WIN_7_MINOR_VERSION = 1;

        /// <summary>
        /// Bounds of the range that is saved. Windows parks a minimized window near -32000, so
        /// Window_LocationChanged stores no position outside these limits, after scaling them by
        /// dpi*2.
        /// </summary>
        private const double MINIMUM_COORDINATE = -32000;
        private const double MAXIMUM_COORDINATE = 32000;

        /// <summary>
        /// Posting WM_NCLBUTTONDOWN with HTCAPTION makes Windows treat the press as a press on the
        /// title bar, so it runs its own window move loop.
        /// </summary>
        private const Int32 WM_NCLBUTTONDOWN = 0xA1;
        private const Int32 HTCAPTION = 2;

        #endregion

        #region フィールド

        private readonly string NAVIGATION_START_SOUND_PATH = @"C:\windows\media\Windows Navigation Start.wav";

        //WAVEファイルのパス
        private string _soundPath;

        /// <summary>
        /// Foreground window remembered when a title-bar press starts. It is given back and reset
        /// to zero when the button is released.
        /// </summary>
        private IntPtr _hWnd = IntPtr.Zero;

        //画面設定
        private double _dispWidth;
        /// <summary>
        /// The halved screen size that the current _left/_top were computed against.
        /// AdjustWindowPosition scales by the ratio of new to old size, so these must be set by an
        /// earlier placement.
        /// </summary>
        private double _dispHeight;

        //KEYBOARDwindowサイズ
        private double _left;
        /// <summary>
        /// _left/_top are the window's position in half pixels relative to
        /// WindowsDisplaySettingManager.InternalLeftTop. _width is the window width in the same
        /// units.
        /// </summary>
        private double _top;
        private double _width;
        /// <summary>
        /// Design-time size captured in Window_Initialized. Every resize multiplies these values
        /// rather than the current size, so repeated adjustments do not compound.
        /// </summary>
        private double _defaultWindowHeight;
        private double _defaultWindowWidth;

        //マージン
        private WindowMarginDirection _windowMarginDirection;

        //アクティブ非アクティブ管理用ViewModel
        private WindowStateViewModel _windowViewModel;

        private WindowsDisplaySettingManager _windowsDisplaySettingManager;

        #endregion

        #region コンストラクタ

        /// <summary>
        ///     Default Constructor
        /// </summary>
        public BaseWindow() {
            // If the resource is missing or is not a Style, 'as' yields null and the window keeps
            // no style.
            this.Style = System.Windows.Application.Current.Resources[KEY_DEFAULT_STYLE] as Style;

            this._windowsDisplaySettingManager = WindowsDisplaySettingManager.GetInstance();

            // Runs before any handler is attached and before a window handle exists. It sets
            // IsLandscape and the margins that Window_Initialized then uses for placement.
            this.Initialize();
            this.Loaded += this.Window_Loaded;
            this.Initialized += this.Window_Initialized;
            this.LocationChanged += this.Window_LocationChanged;
            this.StateChanged += this.Window_StateChanged;
            this.PreviewTouchDown += this.Window_PreviewTouchDown;
            this.PreviewMouseDown += this.Window_PreviewMouseDown;
            this.Closed += BaseWindow_Closed;
        }

        private void Window_Initialized(object sender, EventArgs e) {
            this._defaultWindowWidth = this.Width;
            this._defaultWindowHeight = this.Height;

            // Passing false keeps the margins chosen in Initialize, saved or default, instead of
            // reloading the defaults.
            LocateDefaultPosition(false);
        }

        public bool ExistsInternalDisplay() {
            // Example on a display 1920 wide: _left -100 with _width 300 gives rightX 200. The
            // window counts as on the display because its right edge is in range. Vertically, only
            // the top edge is tested.
            double rightX = this._left + this._width;

            bool existsInternalDisplay =
                (0 <= this._left && this._left <= this._dispWidth) || (0 <= rightX && rightX <= this._dispWidth);
            existsInternalDisplay &= 0 <= this._top && this._top <= this._dispHeight;

            return existsInternalDisplay;
        }

        /// <summary>
        /// Shows the window only when the overridable IsWindowShow allows it; the base class
        /// returns true.
        /// </summary>
        public void ShowWindow() {
            if (IsWindowShow) {
                this.Show();
            }
        }

        /// <summary>
        /// 既定位置へ配置
        /// </summary>
        /// <param name="init">既定マージン読込フラグ</param>
        public void LocateDefaultPosition(bool init) {
            var screenSize = this.GetScreenSize();
            var dpi = this.GetDpiScaling();
            this.AdjustWindowSize(screenSize, dpi);
            if (init) {
                // When init is true, the derived window's default margins replace any saved
                // margins before placement.
                this.ReadDefaultMargin();
            }
            this.SetWindowDefaultPosition(screenSize, dpi);
        }

        /// <summary>
        /// 解像度に合わせて位置調整
        /// </summary>
        public void LocateResolutionAdjustedPosition() {
            var screenSize = this.GetScreenSize();
            var dpi = this.GetDpiScaling();
            this.AdjustWindowSize(screenSize, dpi);
            // Unlike LocateDefaultPosition, this keeps the current position and only scales it by
            // the change in screen size. If _dispWidth or _dispHeight were still zero, the
            // division would produce infinite or NaN coordinates.
            this.AdjustWindowPosition(screenSize, dpi);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        protected virtual void Initialize() {
            this.UpdateDisplayOrientation();
            var isInitializeOrientation = false;
            string configFileName = null;
            try {
                // Settings.Default.Orientation holds the orientation the margins were saved in
                // (true for landscape, as WriteOrientation writes it). Saved margins are used only
                // when it matches the current orientation.
                isInitializeOrientation = this.IsLandscape && Settings.Default.Orientation
                                          || !this.IsLandscape && !Settings.Default.Orientation;
            } catch (ConfigurationErrorsException ex) {
                // Loading a corrupt user settings file throws. The inner exception names that
                // file, which is deleted below so the next load starts fresh.
                // isInitializeOrientation stays false, so the default margins are used.
                configFileName = ((ConfigurationErrorsException) ex.InnerException).Filename;
            }
            try {
                // File.Exists returns false for null, so nothing is deleted when the settings
                // loaded normally.
                if (File.Exists(configFileName)) {
                    File.Delete(configFileName);
                }
            } catch {
            }
            if (isInitializeOrientation) {
                this.ReadSettingMargin();
            } else {
                this.ReadDefaultMargin();
            }
        }

        #endregion

        #region アクティブ非アクティブ制御

        /// <summary>
        ///     Window Loaded
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {

            // The window handle exists by the time Loaded fires, so the extended style can be
            // changed here.
            this.SetWindowNoActive();

            if (this._windowViewModel != null) {
                this._windowViewModel.ActivateWithStartTimer();
            }
        }

        /// <summary>
        ///     Window Closed
        /// </summary>
        private void BaseWindow_Closed(object sender, EventArgs e) {
            // Closing any window derived from this class ends the whole application.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        ///     アクティブ化禁止
        /// </summary>
        private void SetWindowNoActive() {
            var windowHelper = new WindowInteropHelper(this);
            // Adds WS_EX_NOACTIVATE to the existing extended style, so clicking the keypad does
            // not take focus from the window that receives its input.
            Win32API.SetWindowLong(windowHelper.Handle, Win32API.GWL_EXSTYLE,
                                   Win32API.GetWindowLong(windowHelper.Handle, Win32API.GWL_EXSTYLE) |
                                   Win32API.WS_EX_NOACTIVATE);
        }

        #endregion 

        #region EVENT

        /// <summary>
        /// Hook for derived windows to load WindowMarginX/Y from saved settings; ReadDefaultMargin
        /// is the same hook for defaults. Both do nothing here, which leaves the margins at 0.
        /// </summary>
        protected virtual void ReadSettingMargin() {
        }

        protected virtual void ReadDefaultMargin() {
        }

        /// <summary>
        /// OwnerWindow StateをAppSettingに保存。
        /// </summary>
        private void WriteWindowState() {
            // The state is stored as the integer value of WindowState, under this window's
            // WindowType.
            WindowPropertySetting.GetInstance().WriteWindowState(this.WindowType, (int)this.WindowState);
        }

        /// <summary>
        /// OwnerWindow PositionをAppSettingに保存。
        /// </summary>
        private void WriteWindowPosition() {
            // Saves the reference-resolution margins, not screen coordinates, so the position can
            // be rescaled after a resolution change.
            WindowPropertySetting.GetInstance().WriteWindowPosition(this.WindowType, this.WindowMarginX, this.WindowMarginY);
        }

        private void Window_StateChanged(object sender, EventArgs e) {
            this.WriteWindowState();
        }

        protected void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (this._windowViewModel != null) {
                this._windowViewModel.Activate();
            }
            try {
                // Remembers the window that had focus so that it can be handed back on release. If
                // this fails, _hWnd stays zero and nothing is restored.
                this._hWnd = Win32API.GetForegroundWindow();
            } catch {
            }
            this.Activate();
            IntPtr handle = new WindowInteropHelper(this).Handle;
            // PostMessage queues the message and returns at once, so the native move starts after
            // this handler has finished.
            Win32API.PostMessage(handle, WM_NCLBUTTONDOWN, (IntPtr)HTCAPTION, IntPtr.Zero);
        }

        protected void TitleBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (this._hWnd != IntPtr.Zero) {
                try {
                    Win32API.SetForegroundWindow(this._hWnd);
                } catch {
                }
                this._hWnd = IntPtr.Zero;
            }
            if (this._windowViewModel != null) {
                this._windowViewModel.StartDeactivateTimer();
            }
        }

        private void Window_PreviewTouchDown(object sender, TouchEventArgs e) {
            if (this._windowViewModel != null) {
                this._windowViewModel.ActivateWithStartTimer();
            }
        }

        private void Window_PreviewMouseDown(object sender, MouseEventArgs e) {
            if (this._windowViewModel != null) {
                this._windowViewModel.ActivateWithStartTimer();
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e) {
            // Initialize 中の動作回避
            this.Dispatcher.BeginInvoke((Action) (() => {
                var dpi = this.GetDpiScaling();
                // Converts WPF units to half pixels and subtracts the internal display's offset.
                // At 96 DPI dpi.X is 0.5, so Left 200 becomes 100 before the offset.
                this._left = this.Left * dpi.X - this._windowsDisplaySettingManager.InternalLeftTop.X;
                this._top = this.Top * dpi.Y - this._windowsDisplaySettingManager.InternalLeftTop.Y;

                if (this._windowViewModel != null) {
                    this._windowViewModel.ActivateWithStartTimer();
                }

                // 規定値内の数字の場合保存する。
                if ((MINIMUM_COORDINATE / (dpi.X * 2)) < this.Left && this.Left < MAXIMUM_COORDINATE / (dpi.X * 2)
                    && (MINIMUM_COORDINATE / (dpi.Y * 2)) < this.Top && this.Top < (MAXIMUM_COORDINATE / (dpi.Y * 2))) {
                    // Converts the position into reference margins using the screen size at this
                    // moment, then persists them.
                    this.GetNewWindowMargin(new Point(this._left, this._top), GetScreenSize());
                    this.WriteWindowPosition();
                }
            }), DispatcherPriority.ApplicationIdle);
        }

        #endregion

        #region kernel

        /// <summary>
        /// ウインドウサイズ調整
        /// </summary>
        /// <param name="screenSize">画面サイズ</param>
        /// <param name="dpiScaling">適用ディスプレイdpi拡大率</param>
        private void AdjustWindowSize(Size screenSize, DpiScaling dpiScaling) {
            // Scales the design size by the ratio of the halved screen to the reference size, then
            // divides by dpi to get WPF units. Example: a 3840×2560 screen at 192 DPI gives
            // 1920×1280 and dpi 1.0, so the design size is kept. Portrait swaps which reference
            // side each dimension is compared with.
            if (this.IsLandscape) {
                //横画面時
                this.Width = (this._defaultWindowWidth * (screenSize.Width / Const.DEFAULT_DISP_WIDTH))
                             /
                             dpiScaling.X;
                this.Height = (this._defaultWindowHeight * (screenSize.Height / Const.DEFAULT_DISP_HEIGHT))
                              /
                              dpiScaling.Y;
            } else {
                //縦画面時
                this.Width = (this._defaultWindowWidth * (screenSize.Width / Const.DEFAULT_DISP_HEIGHT))
                             /
                             dpiScaling.X;
                this.Height = (this._defaultWindowHeight * (screenSize.Height / Const.DEFAULT_DISP_WIDTH))
                              /
                              dpiScaling.Y;
            }
            //正規化ウインドウ幅更新
            this._width = this.Width * dpiScaling.X;
        }

        private void SetWindowDefaultPosition(
            Size screenSize, DpiScaling dpi) {
            var pos = this.GetWindowPosition(screenSize);
            // Adds the internal display's offset and divides by dpi, which is the inverse of the
            // conversion in Window_LocationChanged.
            this.Left = (pos.X + this._windowsDisplaySettingManager.InternalLeftTop.X) / dpi.X;
            this.Top = (pos.Y + this._windowsDisplaySettingManager.InternalLeftTop.Y) / dpi.Y;
            this._left = pos.X;
            this._top = pos.Y;

            this._dispWidth = screenSize.Width;
            this._dispHeight = screenSize.Height;
        }

        private Point GetWindowPosition(Size screenSize) {
            var point = new Point();
            // Setting取得
            if (this.IsLandscape) {
                // Margins are stored against the reference size. Example: a landscape screen of
                // 960×640 gives a ratio of 0.5, so margin 400 places the window 200 half pixels
                // in.
                point.X = this.WindowMarginX * (screenSize.Width / Const.DEFAULT_DISP_WIDTH);
                point.Y = this.WindowMarginY * (screenSize.Height / Const.DEFAULT_DISP_HEIGHT);
            } else {
                point.X = this.WindowMarginX * (screenSize.Width / Const.DEFAULT_DISP_HEIGHT);
                point.Y = this.WindowMarginY * (screenSize.Height / Const.DEFAULT_DISP_WIDTH);
            }
            return point;
        }

        /// <summary>
        /// ウインドウポジション調整
        /// </summary>
        /// <param name="screenSize">画面サイズ</param>
        /// <param name="dpi">適用ディプレイdpi拡大率</param>
        private void AdjustWindowPosition(Size screenSize, DpiScaling dpi) {
            // Example: _dispWidth 960, _left 300 and a new width of 1920 give rate 2 and a new
            // left of 600.
            var rate = screenSize.Width / this._dispWidth;
            var left = this._left * rate;
            rate = screenSize.Height / this._dispHeight;
            var top = this._top * rate;
            this.Left = (this._windowsDisplaySettingManager.InternalLeftTop.X + left) / dpi.X;
            this.Top = (this._windowsDisplaySettingManager.InternalLeftTop.Y + top) / dpi.Y;
            this._left = left;
            this._top = top;
            this._dispWidth = screenSize.Width;
            this._dispHeight = screenSize.Height;
        }

        /// <summary>
        /// ウインドウがメインかをチェック、スクリーンサイズ取得
        /// </summary>
        public Size GetScreenSize() {
            WindowsFormsScreen screen = this.GetWindowShowScreen();

            var rect = screen.Bounds;

            // Halves the bounds to match the half-pixel units used throughout. A 3840×2560 screen
            // gives exactly the 1920×1280 reference.
            return new Size(rect.Width/2d, (screen.Bounds.Height)/2d);
        }

        public WindowsFormsScreen GetWindowShowScreen() {
            WindowsFormsScreen screen;
            // When the internal display is in use, the screen is found at its stored top-left,
            // doubled back to pixels. Otherwise the screen holding this window's handle is used.
            if (this._windowsDisplaySettingManager.IsUsedInternalDisplay) {
                var point = new System.Drawing.Point();
                point.X = (int)Math.Round(this._windowsDisplaySettingManager.InternalLeftTop.X * 2);
                point.Y = (int)Math.Round(this._windowsDisplaySettingManager.InternalLeftTop.Y * 2);
                screen = WindowsFormsScreen.FromPoint(point);
            } else {
                var windowHelper = new WindowInteropHelper(this);
                screen = WindowsFormsScreen.FromHandle(windowHelper.Handle);
            }
            return screen;
        }

        private DpiScaling GetDpiScaling() {
            WindowInteropHelper windowHelper = new WindowInteropHelper(this);
            using (var gp = System.Drawing.Graphics.FromHwnd(windowHelper.Handle)) {
                // Ratio of the actual DPI to 192 on each axis; for example, 144 DPI gives 0.75.
                // Multiplying WPF units by it gives half pixels.
                return new DpiScaling { X = gp.DpiX / Const.BASE_DPI, Y = gp.DpiY / Const.BASE_DPI };
            }
        }

        /// <summary>
        /// View Bind用マージン算出処理
        /// </summary>
        /// <param name="leftTop">Left,Top</param>
        /// <param name="screenSize">画面サイズ</param>
        private void GetNewWindowMargin(Point leftTop, Size screenSize) {
            if (this.IsLandscape) {
                // Inverse of GetWindowPosition: divides by the same screen-to-reference ratio for
                // the current orientation.
                this.WindowMarginX = (leftTop.X / (screenSize.Width / Const.DEFAULT_DISP_WIDTH));
                this.WindowMarginY = (leftTop.Y / (screenSize.Height / Const.DEFAULT_DISP_HEIGHT));
            } else {
                this.WindowMarginX = (leftTop.X / (screenSize.Width / Const.DEFAULT_DISP_HEIGHT));
                this.WindowMarginY = (leftTop.Y / (screenSize.Height / Const.DEFAULT_DISP_WIDTH));
            }
        }

        /// <summary>
        /// マウスボタンクリック時にWAVE出力
        /// </summary>
        protected void PlayClickSound() {
            try {
                // The path is filled lazily and reset to null on any failure, so the next call
                // starts again from the default sound.
                if (String.IsNullOrEmpty(this._soundPath)) {
                    this._soundPath = this.NAVIGATION_START_SOUND_PATH;
                }
                // SND_ASYNC returns at once, and SND_NODEFAULT plays nothing if the file is not
                // found. SND_NOSTOP leaves a sound that is already playing uninterrupted, and
                // SND_FILENAME marks the first argument as a file path.
                Win32API.PlaySound(this._soundPath, System.IntPtr.Zero,
                                   Win32API.PlaySoundFlags.SND_ASYNC | Win32API.PlaySoundFlags.SND_NODEFAULT |
                                   Win32API.PlaySoundFlags.SND_NOSTOP | Win32API.PlaySoundFlags.SND_FILENAME);
            } catch {
                this._soundPath = null;
            }
        }

        /// <summary>
        /// ディスプレイ向き更新
        /// </summary>
        public void UpdateDisplayOrientation() {
            var size = this.GetScreenSize();
            var widthDif = size.Width - size.Height ;
            // A square screen counts as landscape.
            var result = 0 <= widthDif;
            this.IsLandscape = result;
        }

        // Real Size= TranslatePoint()差分座標*dpi*2
        protected bool TryGetControlSize(FrameworkElement elem, out Size size) {
            if (elem == null) {
                size = new Size();
                return false;
            }

            // Both corners are mapped into window coordinates, so transforms applied to the
            // element are included in the size.
            var lt = elem.TranslatePoint(new Point(0, 0), this);
            var rd = elem.TranslatePoint(new Point(elem.ActualWidth, elem.ActualHeight), this);
            var dpi = this.GetDpiScaling();

            // Converts WPF units to physical pixels. 100 units at dpi 0.5 (96 DPI) gives 100
            // pixels, and at dpi 1.0 (192 DPI) it gives 200.
            size = new Size(
                (rd.X - lt.X) * dpi.X * 2,
                (rd.Y - lt.Y) * dpi.Y * 2);
            return true;
        }

        #endregion

        #region Properties

        public WindowMarginDirection WindowMarginDirection {
            get { return this._windowMarginDirection; }
            set { this._windowMarginDirection = value; }
        }

        public double WindowMarginX { get; set; }

        public double WindowMarginY { get; set; }

        public WindowStateViewModel WinVM {
            get { return this._windowViewModel; }
            set {
                this._windowViewModel = value;
                // The view model also becomes the DataContext, so bindings in the window see it.
                this.DataContext = this._windowViewModel;
            }
        }

        /// <summary>
        /// Set by derived windows and read only here, to key saved settings. If it is never set, it
        /// stays KeyboardWindow, the enum's zero value.
        /// </summary>
        protected Const.WindowType WindowType { private get; set; }

        public virtual bool IsWindowShow {
            get { return true; }
        }

        public bool IsLandscape { get; set; }

        #endregion

        #region Structs

        /// <summary>
        /// Holds the actual DPI divided by Const.BASE_DPI for each axis, as returned by
        /// GetDpiScaling.
        /// </summary>
        private struct DpiScaling {
            public double X;
            public double Y;
        }

        #endregion
    }
}
