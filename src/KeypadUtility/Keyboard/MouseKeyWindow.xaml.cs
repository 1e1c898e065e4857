/*
 * Hosts on-screen mouse buttons (left, right, middle and two wheel areas) plus a key layer area,
 * and reports their screen rectangles to VirtualKeyManager. Whenever the window loads, moves,
 * becomes visible or returns to Normal state, SetMouseKeyWindow sends each control's position and
 * size again. VirtualKeyManager calls back into WindowCallback, which activates the view model,
 * plays a click on press and paints pressed buttons. The mouse key layer's show state is switched
 * off on title-bar press, minimize and close, and switched on at load, on mouse move and on
 * pointer leave through a Win32 message hook.
 */
using KeypadUtility.Common;
using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace KeypadUtility.Keyboard
{
    /// <summary>
    /// Interaction logic for MouseKeyWindow.xaml
    /// </summary>
    public partial class MouseKeyWindow : BaseWindow
    {
        #region // inheritances
        /// <summary>
        /// Margin anchor; Initialize sets it before base.Initialize runs.
        /// </summary>
        const WindowMarginDirection DIRECTION = WindowMarginDirection.LeftBottom;
        /// <summary>
        /// Default margins when IsLandscape is true; the VERTICAL values below apply otherwise.
        /// </summary>
        const int WINDOW_MARGIN_X = 500;
        const int WINDOW_MARGIN_Y = 1050;

        const int VERTICAL_WINDOW_MARGIN_X = 365;
        const int VERTICAL_WINDOW_MARGIN_Y = 1700;

        private const string FILE_PATH = ".\\click.wav";
        private const string PAINT_TOOL = "mspaint";
        private const int TYPE_BUTTON_L = 0;
        private const int TYPE_BUTTON_R = 1;
        private const int TYPE_BUTTON_M = 2;
        private const int TYPE_WHEEL_L = 3;
        private const int TYPE_WHEEL_R = 4;
        private const int TYPE_BUTTON_M2 = 5;        

        private const string NAME_KEY_LAYER = "KEY LAYER";
        private const string NAME_MOUSE_L = "MOUSE L";
        private const string NAME_MOUSE_R = "MOUSE R";
        private const string NAME_MOUSE_M = "MOUSE M";
        private const string NAME_MOUSE_M2 = "CATIA MOUSE M";
        private const string NAME_WHEEL_L = "WHEEL L";
        private const string NAME_WHEEL_R = "WHEEL R";

        /// <summary>
        /// Win32 message ids handled in WndProc, and the SendInput flag for releasing the left
        /// button.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_POINTERLEAVE = 0x024A;
        private const uint MOUSEEVENTF_LEFTUP = 0x0004;

        public MouseKeyWindow()
        {
            InitializeComponent();
            WindowType = Const.WindowType.MouseKeyWindow;

            // TitleBar_MouseLeftButtonDown is attached first, so it runs before the handler that
            // hides the mouse key layer.
            TitleBar.MouseLeftButtonDown += new MouseButtonEventHandler(TitleBar_MouseLeftButtonDown);
            TitleBar.MouseLeftButtonDown += new MouseButtonEventHandler(MouseKeyWindowTitleBar_MouseLeftButtonDown);
            TitleBar.MouseLeftButtonUp += new MouseButtonEventHandler(TitleBar_MouseLeftButtonUp);

            MinimumButton.Click += (sender, e) => { WindowState = WindowState.Minimized; };
            CloseButton.Click += (sender, e) => { Close(); };
        }

        /// <summary>
        /// Marks the layer hidden while the title bar is pressed; a later mouse move or pointer
        /// leave in WndProc shows it again.
        /// </summary>
        private void MouseKeyWindowTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VirtualKeyManager.SetWindowShowState(Const.ClientType.TYPE_MOUSE_KEY_LAYER, false);
        }

        /// <summary>
        /// WindowMarginDirection must be set before base.Initialize so the base sees the
        /// left-bottom anchor.
        /// </summary>
        protected override void Initialize()
        {
            WindowMarginDirection = DIRECTION;
            base.Initialize();
        }

        /// <summary>
        /// Reads saved margins from user settings; if that throws ConfigurationErrorsException, the
        /// file named by the inner exception is deleted so the next read starts from fresh
        /// settings, and the margins stay unchanged.
        /// </summary>
        protected override void ReadSettingMargin()
        {

            string filePath = null;

            try
            {
                WindowMarginX = Properties.Settings.Default.MouseKeyWindow_x;
                WindowMarginY = Properties.Settings.Default.MouseKeyWindow_y;
            }
            catch (ConfigurationErrorsException e)
            {
                filePath = ((ConfigurationErrorsException)e.InnerException).Filename;
            }

            // delete all setting files resetted.
            try
            {
                // When no exception occurred, filePath is null and File.Exists returns false, so
                // nothing is deleted; delete failures are swallowed.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {

            }
        }

        protected override void ReadDefaultMargin()
        {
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
        /// Rectangles are reported before the layer is shown; the hook is added here because the
        /// window handle exists by Loaded.
        /// </summary>
        private void MouseKeyWindow_Loaded(object sender, RoutedEventArgs e)
        {

            SetMouseKeyWindow();

            VirtualKeyManager.SetWindowShowState(Const.ClientType.TYPE_MOUSE_KEY_LAYER, true);

            var handle = new WindowInteropHelper(this).Handle;
            var source = HwndSource.FromHwnd(handle);
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Always returns IntPtr.Zero and leaves handled false, so WPF still processes every
        /// message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_MOUSEMOVE:
                    VirtualKeyManager.SetWindowShowState(Const.ClientType.TYPE_MOUSE_KEY_LAYER, true);
                    break;

                // On pointer leave the layer is shown and a single left-button-up with no movement
                // is injected through SendInput.
                case WM_POINTERLEAVE:
                    VirtualKeyManager.SetWindowShowState(Const.ClientType.TYPE_MOUSE_KEY_LAYER, true);
                    Win32API.INPUT[] inpUp = {new Win32API.INPUT {
                        mi = new Win32API.MOUSEINPUT {
                            dwFlags = MOUSEEVENTF_LEFTUP,
                            dx = 0,
                            dy = 0,
                            dwExtraInfo = 0,
                            time = 0
                        }
                    }};
                    Win32API.SendInput(1, ref inpUp[0], Marshal.SizeOf(inpUp[0]));
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Ignores the dpi argument and only reports control rectangles again.
        /// </summary>
        private void SetWindowDefaultPosition(Point dpi)
        {
            SetMouseKeyWindow();
        }

        /// <summary>
        /// Ignores both ratios and only reports control rectangles again.
        /// </summary>
        private void SetWindowPosition(double ratioX, double ratioY)
        {
            SetMouseKeyWindow();
        }

        /// <summary>
        /// Moving the window changes every control's screen coordinates, so they are sent again.
        /// </summary>
        private void MouseKeyWindow_LocationChanged(object sender, EventArgs e)
        {
            SetMouseKeyWindow();
        }

        /// <summary>
        /// Skips null elements; the position is read only when the element is visible, otherwise x
        /// and y stay 0.
        /// </summary>
        private void SetMouseInfo(FrameworkElement elem, string name, int btntype)
        {
            if (elem == null)
            {
                return;
            }

            // The default struct constructor is used, so every field is assigned here; value and
            // extra info are empty for mouse buttons.
            KeyViewModel.BTNCTRLINFO info = new KeyViewModel.BTNCTRLINFO();
            info.name = name;
            info.type = btntype;
            info.value = "";
            info.extraInfo = "";
            if(elem.IsVisible)
            {
                Point ret = elem.PointToScreen(new Point(0, 0));
                info.x = (int)ret.X;
                info.y = (int)ret.Y;
            }

            Size size;
            // The Boolean result is not checked; whatever size comes out is truncated to int, so
            // 120.7 becomes 120.
            TryGetControlSize(elem, out size);            
            info.width = (int)size.Width;
            info.height = (int)size.Height;            
            VirtualKeyManager.SetMouseButton(info);
        }

        /// <summary>
        /// Same steps as SetMouseInfo, but the info also registers WindowCallback with
        /// VirtualKeyManager for this area.
        /// </summary>
        private void SetClientAreaInfo(Grid grid, string name, Const.ClientType btntype)
        {
            if (grid == null)
            {
                return;
            }

            KeyViewModel.CLIENTINFO info = new KeyViewModel.CLIENTINFO();
            info.name = name;
            info.type = (int)btntype;
            info.value = "";
            info.extraInfo = "";

            if (grid.IsVisible)
            {
                Point ret = grid.PointToScreen(new Point(0, 0));
                info.x = (int)ret.X;
                info.y = (int)ret.Y;
            }

            Size size;
            TryGetControlSize(grid, out size);
            info.width = (int)size.Width;
            info.height = (int)size.Height;
            VirtualKeyManager.SetWindowInfo(info, WindowCallback);
        }

        /// <summary>
        /// Activates the view model and plays a click only on press; when inactive it starts the
        /// deactivate timer instead.
        /// </summary>
        void WindowCallback(bool isActive, bool isDown, VirtualKeyManager.BUTTONSTATES states)
        {
            if (isActive)
            {
                WinVM.Activate();
                if (isDown)
                {
                    PlayClickSound();
                }
            }
            else
            {
                WinVM.StartDeactivateTimer();
            }

            // Brush changes are posted through the Dispatcher so they run on the window's thread;
            // states a, b and c map to left, right and middle, and all three return to normal when
            // inactive.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MouseL.Background = ((isActive && states.a) ? Const.BUTTON_BRUSH_PRESSED : Const.BUTTON_BRUSH_NORMAL);
                MouseR.Background = ((isActive && states.b) ? Const.BUTTON_BRUSH_PRESSED : Const.BUTTON_BRUSH_NORMAL);
                MouseM.Background = ((isActive && states.c) ? Const.BUTTON_BRUSH_PRESSED : Const.BUTTON_BRUSH_NORMAL);
            }));
        }

        /// <summary>
        /// Does nothing unless the window is Visible, so hidden or collapsed windows never report
        /// rectangles.
        /// </summary>
        private void SetMouseKeyWindow()
        {
            if (Visibility == Visibility.Visible)
            {
                SetMouseInfo(MouseL, NAME_MOUSE_L, TYPE_BUTTON_L);
                SetMouseInfo(MouseR, NAME_MOUSE_R, TYPE_BUTTON_R);
                SetMouseInfo(MouseM, NAME_MOUSE_M, TYPE_BUTTON_M);
                SetMouseInfo(WheelL, NAME_WHEEL_L, TYPE_WHEEL_L);
                SetMouseInfo(WheelR, NAME_WHEEL_R, TYPE_WHEEL_R);

                SetClientAreaInfo(KeyLayer, NAME_KEY_LAYER, Const.ClientType.TYPE_MOUSE_KEY_LAYER);
            }
        }

        /// <summary>
        /// Guards against reporting before InitializeComponent has built the controls.
        /// </summary>
        private void AdjustCurrentResolution()
        {
            if (IsInitialized)
            {
                SetMouseKeyWindow();
            }
        }

        // child window visiblity control
        private void MouseKeyWindow_StateChanged(object sender, EventArgs e)
        {
            // True for every state except Minimized.
            bool isValid = false;

            switch(WindowState)
            {
                case WindowState.Minimized:
                    isValid = false;
                    break;
                case WindowState.Normal:
                    isValid = true;
                    // Deferred to ApplicationIdle so the rectangles are read after restore layout
                    // has finished.
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            AdjustCurrentResolution();
                        }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    break;
                case WindowState.Maximized:
                    isValid = true;
                    break;
                default:
                    isValid = true;
                    break;
            }

            // whether keyboardwindow is opening or not
           KeyboardSettingsWindow dlg = null;
            // Looks for a visible KeyboardSettingsWindow; a minimized window skips the search, so
            // dlg stays null and the layer is hidden.
            if (isValid)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window is KeyboardSettingsWindow && window.Visibility == Visibility.Visible)
                    {
                        dlg = window as KeyboardSettingsWindow;
                    }
                }
            }

            // virtual key layer state controll
            if (dlg == null)
            {
                VirtualKeyManager.SetWindowShowState(Const.ClientType.TYPE_MOUSE_KEY_LAYER, isValid);
            }

        }

        // virtual layer event                   
        private void MouseKeyWindow_Closed(object sender, EventArgs e)
        {
            // Hides the layer once the window is gone so it stops acting on the old areas.
            VirtualKeyManager.SetWindowShowState(Const.ClientType.TYPE_MOUSE_KEY_LAYER, false);
        }

        private void MouseKeyWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checks the window's Visibility, not e.NewValue, then defers the report to
            // ApplicationIdle like the Normal-state path.
            if (Visibility == Visibility.Visible)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AdjustCurrentResolution();
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        #endregion // user interface event        
    }
}
