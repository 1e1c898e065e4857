/*
 * Runs the single-instance startup and the shutdown of the keypad application. On startup it tries
 * to claim a named mutex. If another process holds it, it brings that window forward and shuts
 * down. Otherwise it initializes the virtual key layer, creates five tool windows and gives each a
 * state view model. The display setting manager then records, orients and positions the windows
 * before they are shown. Next it restores saved window states, or resets them to Normal when all
 * counted states were minimized, and registers the visibility callback last. On exit it writes
 * orientation and layout, then releases the mutex and the virtual key layer.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.InteropServices;
using KeypadUtility.Common;
using System.IO;
using System.Configuration;

namespace KeypadUtility
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Values passed as the integer nCmdShow of ShowWindowAsync; ShowSameApp uses only
        /// SW_RESTORE.
        /// </summary>
        public enum ShowWindowAsyncCommand
        {
            SW_FORCEMINIMIZE = 11,
            SW_RESTORE = 9
        }

        private const string DLL_USER32 = "user32.dll";

        /// <summary>
        /// Created with initiallyOwned false, so constructing it takes no ownership; ownership is
        /// attempted only in TryGetMutex. The shared name Const.APP_NAME lets a second launch see
        /// the first process's mutex.
        /// </summary>
        private Mutex mutex = new Mutex(false, Const.APP_NAME);

        // ウィンドウ状態を復元する前の待機時間
        private const int WINDOWSTATE_INIT_TIMER = 1000;
        
        // 画面の向き情報を保持するマネージャクラス
        private KeypadUtility.Common.WindowsDisplaySettingManager _displaySettingManager;

        /// <summary>
        /// These user32 imports are used by ShowSameApp to find and raise the window of the
        /// instance that is already running.
        /// </summary>
        [DllImport(DLL_USER32)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport(DLL_USER32)]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport(DLL_USER32)]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport(DLL_USER32)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        
        /// <summary>
        /// アプリケーションの初期化・終了処理関連
        /// </summary>
        #region アプリケーションの初期化・終了処理関連

        /// <summary>
        /// アプリケーション初期化処理
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Mutexで複数起動防止
            if (this.TryGetMutex(mutex) == false)
            {
                // 既に起動済みなので終了する
                mutex.Close();
                // Clearing the field matters because Shutdown still raises Exit. Application_Exit
                // then sees null and skips ReleaseMutex on a mutex this process never owned. It
                // also skips EndVirtualKey, since InitVirtualKey was never called.
                mutex = null;
                Shutdown();
                // Returning here keeps a second process from creating any window;
                // _displaySettingManager stays null, so Application_Exit writes no layout either.
                return;
            }
            
            // dll初期化
            VirtualKeyManager.InitVirtualKey();

            // シングルトン取得
            this._displaySettingManager = WindowsDisplaySettingManager.GetInstance();
            
            // 自分のウインドウを作った時にView側の内容を初期化しておく
            // キーボード起動
            Keyboard.KeyboardWindow keyboardWindow = new Keyboard.KeyboardWindow();
            // The name string goes to WindowsStateManager.CreateWinVM, and the result becomes the
            // window's WinVM, which the windows use for activation and deactivation timers.
            InitializeWinVM("KeyboardWindow", keyboardWindow);

            // マウスキー起動
            Keyboard.MouseKeyWindow mouseKeyWindow = new Keyboard.MouseKeyWindow();
            InitializeWinVM("MouseKeyWindow", mouseKeyWindow);

            // テンキー起動
            NumericKey.NumericKeyPadWindow numericKeyPadWindow = new NumericKey.NumericKeyPadWindow();
            InitializeWinVM("NumericKeyPadWindow", numericKeyPadWindow);

            // ペンボタン操作起動
            PenButton.PenButtonSwitch.PenButtonSwitchWindow penButtonSwitchWindow = PenButton.PenButtonSwitch.PenButtonSwitchWindow.GetInstance();
            // Unlike the other windows, this one comes from GetInstance rather than a constructor;
            // IsAllWindowMinimized makes the same call to read IsWindowShow.
            InitializeWinVM("PenButtonSwitchWindow", penButtonSwitchWindow);
            
            // スクリーンショット起動
            ScreenShot.ScreenShotWindow screenShotWindow = new ScreenShot.ScreenShotWindow();
            InitializeWinVM("ScreenShotWindow", screenShotWindow);

            // ウィンドウの生成ができたので調整する
            WindowCollection collection = Application.Current.Windows;
            
            // 初期化時の向きを設定
            this._displaySettingManager.SetDisplayInfo(collection);
            // The order matters: SetDisplayInfo receives the window collection first, then the
            // orientation is read, then windows are placed at their saved coordinates, all before
            // any window is shown.
            this._displaySettingManager.UpdateInternalDisplayOrientation();
            // 保存してあるウィンドウ座標へ配置する
            this._displaySettingManager.LocateWindowCorrectPosition(collection);
            
            // すべてのウィンドウを表示させる
            foreach (object obj in collection)
            {
                // Application.Current.Windows holds every Window created so far; the as-cast skips
                // any entry that is not a BaseWindow.
                BaseWindow win = obj as BaseWindow;
                if (win != null)
                {
                    win.ShowWindow();
                }
            }

            // ウィンドウ状態を復元させる
            string filename = null;
            // Reading a Settings property can throw ConfigurationErrorsException. Then no state is
            // applied, and the file named by the inner exception is deleted below.
            try
            {
                // すべて最小化状態なら通常状態に戻して保存させる
                // そうでないなら各ウィンドウ状態を読む
                if (IsAllWindowMinimized())
                {
                    // 状態を変更して保存させる
                    KeypadUtility.Properties.Settings.Default.KeyboardWindow_state = (int)System.Windows.WindowState.Normal;
                    // Only the stored values change here; the windows keep the state ShowWindow
                    // gave them. For example, four saved states of Minimized (1) become Normal
                    // (0).
                    KeypadUtility.Properties.Settings.Default.MouseKeyWindow_state = (int)System.Windows.WindowState.Normal;
                    KeypadUtility.Properties.Settings.Default.NumericKeyPadWindow_state = (int)System.Windows.WindowState.Normal;
                    KeypadUtility.Properties.Settings.Default.ScreenShotWindow_state = (int)System.Windows.WindowState.Normal;
                    
                    // A pen window that is not shown takes no part in the all-minimized test, and
                    // its saved state is left as it was.
                    if (penButtonSwitchWindow.IsWindowShow)
                    {
                        KeypadUtility.Properties.Settings.Default.PenButtonSwitchWindow_state = (int)System.Windows.WindowState.Normal;
                    } 
                }
                else
                {
                    // Blocks the startup thread for WINDOWSTATE_INIT_TIMER (1000 ms) before saved
                    // states are applied; the all-minimized branch does not wait.
                    Thread.Sleep(WINDOWSTATE_INIT_TIMER);

                    // ウィンドウ状態
                    keyboardWindow.WindowState = (System.Windows.WindowState)KeypadUtility.Properties.Settings.Default.KeyboardWindow_state;
                    mouseKeyWindow.WindowState = (System.Windows.WindowState)KeypadUtility.Properties.Settings.Default.MouseKeyWindow_state;
                    numericKeyPadWindow.WindowState = (System.Windows.WindowState)KeypadUtility.Properties.Settings.Default.NumericKeyPadWindow_state;
                    screenShotWindow.WindowState = (System.Windows.WindowState)KeypadUtility.Properties.Settings.Default.ScreenShotWindow_state;
                    if (penButtonSwitchWindow.IsWindowShow)
                    {
                        penButtonSwitchWindow.WindowState = (System.Windows.WindowState)KeypadUtility.Properties.Settings.Default.PenButtonSwitchWindow_state;
                    }
                }
            }
            // 初期化時に失敗してるなら削除する
            catch (ConfigurationErrorsException ex)
            {
                // The inner exception is itself cast to ConfigurationErrorsException to read the
                // Filename of the file that failed to load.
                filename = ((ConfigurationErrorsException)ex.InnerException).Filename;
            }
            // filename is still null when nothing was thrown; File.Exists(null) returns false, so
            // nothing is deleted on a normal start.
            try
            {
                // ファイルが存在していたら削除する
                if (System.IO.File.Exists(filename))
                { 
                    // Any exception from the delete, such as denied access, is swallowed so
                    // startup goes on.
                    System.IO.File.Delete(filename);
                }
            }
            catch
            {
                // アクセス不許可でも処理継続する
            }

            // 全ウィンドウを作った後に、表示非表示のコールバックを登録しておく
            VirtualKeyManager.SetWindowVisibility(WindowVisibilityCallback);
        }

        /// <summary>
        /// すべてのウィンドウの保存状態が最小化かどうかを返す。
        /// </summary>
        /// <returns></returns>
        private Boolean IsAllWindowMinimized()
        {
            // 最小化状態の値
            Int32 min = (int)System.Windows.WindowState.Minimized;

            // すべての表示情報を取得して評価
            Boolean isAllMin = KeypadUtility.Properties.Settings.Default.KeyboardWindow_state == min
                && KeypadUtility.Properties.Settings.Default.MouseKeyWindow_state == min
                && KeypadUtility.Properties.Settings.Default.NumericKeyPadWindow_state == min
                && KeypadUtility.Properties.Settings.Default.ScreenShotWindow_state == min;
            PenButton.PenButtonSwitch.PenButtonSwitchWindow penButtonSwitchWindow = PenButton.PenButtonSwitch.PenButtonSwitchWindow.GetInstance();
            if (penButtonSwitchWindow.IsWindowShow)
            {
                // Example: the four states are Minimized but the shown pen window is Normal; the
                // result becomes false and saved states are applied.
                isAllMin &= KeypadUtility.Properties.Settings.Default.PenButtonSwitchWindow_state == min;
            }

            return isAllMin;
        }

        /// <summary>
        /// ウィンドウの状態管理を設定する
        /// </summary>
        /// <param name="windowName"></param>
        /// <param name="window"></param>
        private void InitializeWinVM(string windowName, BaseWindow window)
        {
            WindowsStateManager manager = WindowsStateManager.GetInstance();
            // Each call gets the manager through GetInstance and stores the created view model on
            // the window.
            window.WinVM = manager.CreateWinVM(windowName);
        }

        /// <summary>
        /// アプリケーション終了処理
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Null only when Startup returned early, so only the process that created the windows
            // saves orientation and layout.
            if (this._displaySettingManager != null)
            {
                // 起動時の画面の向きを保存
                WindowPropertySetting.GetInstance().WriteOrientation(this._displaySettingManager.IsDisplayLandscape);

                // 画面位置のレイアウト情報を保存しプロパティファイルの内容を更新
                WindowPropertySetting.SaveLayout();
            }

            // Non-null only in the process that got the mutex; ReleaseMutex must come before
            // Close, and EndVirtualKey pairs with InitVirtualKey in Startup.
            if (mutex != null)
            {
                // 開放
                mutex.ReleaseMutex();
                mutex.Close();
                mutex = null;
                // dll開放
                VirtualKeyManager.EndVirtualKey();
            }
        }
        #endregion

        #region 重複起動管理
        /// <summary>
        /// Mutexオブジェクトの取得を試みる
        /// </summary>
        /// <param name="mutex">Mutexオブジェクト</param>
        /// <returns>Mutexオブジェクトの取得可否（true:取得成功 false:既に誰かが占有中）</returns>
        private bool TryGetMutex(Mutex targetMutex)
        {
            // Stays false if WaitOne throws anything other than AbandonedMutexException, so such a
            // failure is treated like a running instance and the application shuts down.
            bool hasGotMutex = false;
            try
            {
                // 他に占有中の者がいないかチェック
                if (targetMutex.WaitOne(0, false))
                {
                    // WaitOne with a zero timeout returns at once; true means this process now
                    // owns the mutex until Application_Exit releases it.
                    hasGotMutex = true;
                }
                // Mutex占有中の場合、もともとのソフトをアクティブ化する
                else
                {
                    //アクティブにする
                    this.ShowSameApp();

                    // 取得失敗
                    hasGotMutex = false;
                }
            }
            // 前回のプロセスが解放せずに終了した場合も、Mutexは取得できている
            catch (AbandonedMutexException)
            {
                // When the previous owner ended without releasing, WaitOne throws this exception,
                // but ownership has still passed to this thread.
                hasGotMutex = true;
            }
            catch { }
            return hasGotMutex;
        }

        /// <summary>
        /// アクティブにする
        /// </summary>
        private void ShowSameApp()
        {
            // 2重起動を防ぐため起動されているウインドウを探してアクティブにする
            IntPtr targetWindow = FindWindow(null, Const.WINDOW_TITLE);
            // IsIconic is true for a minimized window; it is restored first so that
            // SetForegroundWindow brings up a visible window.
            if (IsIconic(targetWindow))
            {
                ShowWindowAsync(targetWindow, (int)ShowWindowAsyncCommand.SW_RESTORE);
            }
            SetForegroundWindow(targetWindow);
        }
        #endregion

        /// <summary>
        /// Windowの表示非表示再現
        /// </summary>
        /// <returns></returns>
        void WindowVisibilityCallback(bool isVisible)
        { 
            // When isVisible is false, every window is hidden. When it is true, each window is
            // shown again, except a pen window whose IsWindowShow is false, and the keyboard
            // settings window reopens as a modal dialog.
            foreach (Window window in Application.Current.Windows)
            {
                if (isVisible)
                {
                    PenButton.PenButtonSwitch.PenButtonSwitchWindow psw = window as PenButton.PenButtonSwitch.PenButtonSwitchWindow;
                    // Keeps a pen window hidden when it is marked not shown, so that hiding
                    // everything and showing it again does not reveal it.
                    if (psw != null && !psw.IsWindowShow)
                    {
                        window.Hide();
                    }
                    else if (window is Keyboard.KeyboardSettingsWindow)
                    {
                        // 設定画面はモーダルで再表示する
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Both operations are queued on the dispatcher. ShowDialog does not
                            // return until the dialog closes, so the second queued operation runs
                            // inside the dialog's nested message loop after the dialog appears.
                            window.ShowDialog();
                        }));
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // 一度最小化しないと正常に表示できない
                            window.WindowState = System.Windows.WindowState.Minimized;
                            // Setting Minimized and then Normal in one operation forces a state
                            // change even when the dialog is already Normal.
                            window.WindowState = System.Windows.WindowState.Normal;
                        }
                        ));
                    }
                    else
                    {
                        window.Show();
                    }
                }
                else
                {   
                    window.Hide();
                }
            }
        }
    }
}
