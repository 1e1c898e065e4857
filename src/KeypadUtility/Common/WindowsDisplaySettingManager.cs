/*
 * Keeps the app's windows and the native DLL in step with Windows display changes, through a
 * single lazily created instance. The constructor subscribes to
 * SystemEvents.DisplaySettingsChanged and records the internal display's position from the current
 * display list. Each change event is queued to the WPF dispatcher. There it refreshes that data,
 * sends the screen of the first BaseWindow to VirtualKeyManager, and decides whether the windows
 * need reorienting and moving to default positions or only an adjustment for the resolution. The
 * old display list and the stored orientation are compared against the new state before either is
 * overwritten, so the order of steps in the handler matters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace KeypadUtility.Common
{
    public class WindowsDisplaySettingManager
    {
        /// <summary>
        /// Created on the first GetInstance call and kept in this field; the static SystemEvents
        /// subscription also keeps the instance referenced.
        /// </summary>
        private static WindowsDisplaySettingManager _own;

        /// <summary>
        /// Holds the display list from the previous update; IsDisplayRotated compares the new list
        /// against it, so it is replaced only at the end of each change handler.
        /// </summary>
        private List<Display> _displaySettingDataList;

        /// <summary>
        /// 現在の向きが横向きかどうかを判定します。
        /// </summary>
        public bool IsDisplayLandscape { get; set; }

        /// <summary>
        /// 左上座標
        /// </summary>
        public Point InternalLeftTop { get; set; }

        /// <summary>
        /// 内蔵ディスプレイがあるかどうかを判定します。
        /// </summary>
        public bool IsUsedInternalDisplay { get; set; }

        private WindowsDisplaySettingManager()
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += DisplaySettingChanged;

            _displaySettingDataList = DisplaySetting.GetDisplaySetting();
            UpdateDeviceSettingInfo(_displaySettingDataList);
        }

        /// <summary>
        /// Screen of the first BaseWindow, set by SetDisplayInfo (null if no BaseWindow exists);
        /// IsInternalDisplayLandscape reads its bounds.
        /// </summary>
        private System.Windows.Forms.Screen _windowShowScreen;

        /// <summary>
        /// 自身インスタンスを取得する。
        /// </summary>
        /// <returns></returns>
        public static WindowsDisplaySettingManager GetInstance()
        {
            if (_own == null)
            {
                _own = new WindowsDisplaySettingManager();
            }

            return _own;
        }

        /// <summary>
        /// DisplaySettingChangedのときの処理を行います。
        /// </summary>
        /// <param name="sender">何かしらのオブジェクト（たぶん使わない）</param>
        /// <param name="e">イベント引数（たぶんつかわない）</param>
        private void DisplaySettingChanged(object sender, EventArgs e)
        {
            // SystemEvents raises the event on its own thread, so the work is marshalled to the
            // WPF dispatcher at ContextIdle priority before any window is touched.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                List<Display> newDisplayList = DisplaySetting.GetDisplaySetting();

                //-----------------------------------------------
                // 参照する内部データ更新
                //-----------------------------------------------
                UpdateDeviceSettingInfo(newDisplayList);

                //-----------------------------------------------
                // 内部データを各ウインドウに反映
                //-----------------------------------------------
                var windowList = System.Windows.Application.Current.Windows;
                // Must run before IsDisplayRotated, because that check reads _windowShowScreen
                // through IsInternalDisplayLandscape, and this call refreshes it.
                SetDisplayInfo(windowList);
                bool overAllVisible = IsVisibleAllWindow(windowList);

                //----------------------------------------------
                // （解像度ではなく）解像度が回転した場合、適切な位置にセット
                //----------------------------------------------
                bool isRotateRelocate =
                    IsDisplayRotated(newDisplayList)
                    || !ExistsAllWindowInternalDisplay(windowList) && overAllVisible;  // [Win10接続、解像度回転]PC,Window：表示、PenTool：非表示の状態で、内蔵画面から外部画面に移動させたもの

                // The && binds tighter than ||, so windows are relocated when a display rotated,
                // or when all windows count as visible while some lie outside the internal
                // display.
                foreach (var value in windowList)
                {
                    var window = value as BaseWindow;
                    if (window != null)
                    {
                        if (isRotateRelocate)
                        {
                            // On rotation each window updates its orientation and then moves to
                            // its default position; otherwise visible windows get only a
                            // resolution-adjusted position.
                            window.UpdateDisplayOrientation();
                            window.LocateDefaultPosition(true);
                        }
                        else if (overAllVisible)
                        {
                            window.LocateResolutionAdjustedPosition();
                        }

                        // 表示中であれば再表示する
                        if (window.Visibility == Visibility.Visible)
                        {
                            // Windows that were visible are hidden and shown again after
                            // repositioning; hidden windows stay hidden.
                            window.Hide();
                            window.Show();
                        }
                    }
                }

                if (isRotateRelocate)
                {
                    // The new orientation is saved only when a relocation happened.
                    WindowPropertySetting.GetInstance().WriteOrientation(IsInternalDisplayLandscape());
                }

                // Refreshes the stored orientation after IsDisplayRotated has used the old value,
                // so the next change compares against this one.
                UpdateInternalDisplayOrientation();

                _displaySettingDataList = newDisplayList;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }


        /// <summary>
        /// デバイス構成を設定する
        /// </summary>
        /// <param name="displayList">デバイス構成</param>
        public void UpdateDeviceSettingInfo(List<Display> displayList)
        {
            // When there is no internal display the position resets to (0,0), which SetDisplayInfo
            // then sends to the DLL.
            var displayInfo = FindInternalDisplay(displayList);
            if (displayInfo != null)
            {
                IsUsedInternalDisplay = true;
                InternalLeftTop = displayInfo.LeftTop;
            }
            else
            {
                IsUsedInternalDisplay = false;
                InternalLeftTop = new Point();
            }
        }

        /// <summary>
        /// 内蔵ディスプレイを発見できたら返す。
        /// </summary>
        /// <param name="displayList">ディスプレイの情報</param>
        /// <returns></returns>
        private Display FindInternalDisplay(List<Display> displayList)
        {
            // Returns the first display flagged as internal, or null for an empty list or one with
            // no such display.
            Display result = null;
            foreach (Display dispData in displayList)
            {
                if (dispData.IsInternalDisplay)
                {
                    result = dispData;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 回転したかどうかを判定します。
        /// </summary>
        /// <param name="displayList">ディスプレイの情報</param>
        /// <returns>true:回転した場合 false:解像度を変更した場合</returns>
        private bool IsDisplayRotated(List<Display> displayList)
        {
            // Only displays whose DeviceID appears in both lists are compared, so a display that
            // was added or removed alone does not count as a rotation.
            foreach(var cur in _displaySettingDataList)
            {
                foreach(var next in displayList)
                {
                    if (cur.DisplayInfo.DeviceID == next.DisplayInfo.DeviceID)
                    {
                        if (cur.IsLandscape != next.IsLandscape)
                        {
                            return true;
                        }
                    }
                }
            }
            // Also reports a rotation when the stored orientation no longer matches the current
            // window screen, even if no matched display changed.
            if (IsDisplayLandscape != IsInternalDisplayLandscape()) // win8.1->win10で切断→接続した場合
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 内蔵ディスプレイの向きを更新します。
        /// </summary>
        public void UpdateInternalDisplayOrientation()
        {
            IsDisplayLandscape = IsInternalDisplayLandscape();
        }

        public bool IsInternalDisplayLandscape()
        {
            // Defaults to landscape when no window screen is known; a square screen also counts as
            // landscape because of >=, while 1080x1920 gives -840 and so portrait.
            bool isWidthLarger = true;
            if (_windowShowScreen != null)
            {
                isWidthLarger = 0 <= _windowShowScreen.Bounds.Width - _windowShowScreen.Bounds.Height;
            }
            return isWidthLarger;
        }

        public void SetDisplayInfo(WindowCollection windowList)
        {
            // Sends the window screen's size and device name together with InternalLeftTop, the
            // internal display's position, rather than the window screen's own position.
            if (this.TryGetScreen(windowList, out _windowShowScreen))
            {
                Size screenSize = new Size(this._windowShowScreen.Bounds.Width,
                    this._windowShowScreen.Bounds.Height);

                VirtualKeyManager.SetDisplayInfo(screenSize, this.InternalLeftTop, _windowShowScreen.DeviceName);
            }
        }

        private bool TryGetScreen(WindowCollection windowList, out Screen screen)
        {
            // Only the first BaseWindow found decides the screen; other windows are ignored.
            foreach (object value in windowList)
            {
                BaseWindow window = value as BaseWindow;
                if (window != null)
                {
                    screen = window.GetWindowShowScreen();
                    return true;
                }
            }
            screen = null;
            return false;
        }

        /// <summary>
        /// ウインドウの位置を切り替える。
        /// </summary>
        public void LocateWindowCorrectPosition(WindowCollection windowList)
        {
            // Windows are moved to default positions only when at least one lies outside the
            // internal display; with no BaseWindow the check is false, but the loop then has
            // nothing to move.
            if (!ExistsAllWindowInternalDisplay(windowList)) 
            {
                foreach (object value in windowList)
                {
                    BaseWindow window = value as BaseWindow;
                    if (window != null)
                    {
                        window.LocateDefaultPosition(true);
                    }
                }
            }
        }

        /// <summary>
        /// 全ウインドウ内蔵ディスプレイ内に存在するかどうかを判定する。
        /// </summary>
        /// <param name="windowList"></param>
        /// <returns></returns>
        private bool ExistsAllWindowInternalDisplay(WindowCollection windowList)
        {
            // Returns false when there is no BaseWindow, and stops at the first window outside the
            // internal display.
            bool ret = false;
            foreach (object value in windowList)
            {
                BaseWindow window = value as BaseWindow;
                if (window != null)
                {
                    ret = window.ExistsInternalDisplay();
                    if (!ret)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 全ウインドウの表示状態を取得する
        /// </summary>
        /// <param name="windowList">ウインドウ一覧</param>
        /// <returns></returns>
        private bool IsVisibleAllWindow(WindowCollection windowList)
        {
            // Returns false as soon as a hidden window has IsWindowShow set; otherwise returns
            // true only if some window is visible. For example, a visible window plus a hidden one
            // with IsWindowShow false gives true, but if that hidden window has IsWindowShow true
            // the result is false.
            bool ret = false;
            foreach (object value in windowList)
            {
                BaseWindow window = value as BaseWindow;
                if (window != null)
                {
                    if (window.Visibility == Visibility.Visible)
                    {
                        ret = true;
                    }
                    else if (window.IsWindowShow)
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }
    }
}
