/*
 * Builds one Display entry for each display adapter attached to the desktop, combining three views
 * of it. EnumDisplayDevices lists adapters and then their monitors. EnumDisplaySettings lists each
 * adapter's supported modes to spot the internal display by resolution. Screen.AllScreens, matched
 * by device name, supplies orientation and the top-left corner.
 */
namespace KeypadUtility.Common {

    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ディスプレイ設定クラス
    /// </summary>
    public static class DisplaySetting {

        /// <summary>
        /// ディスプレイ設定一覧取得
        /// </summary>
        /// <returns>ディスプレイ設定一覧</returns>
        public static List<Display> GetDisplaySetting() {
            var list = new List<Display>();
            // ディスプレイデバイス情報
            var d = new Win32API.DISPLAY_DEVICE();
            // cb and dmSize must hold the struct sizes before the Win32 calls read them. The same
            // structs are reused on every iteration.
            d.cb = Marshal.SizeOf(d);
            var dd = new Win32API.DISPLAY_DEVICE();
            dd.cb = Marshal.SizeOf(dd);
            var dv = new Win32API.DEVMODE();
            dv.dmSize = (short)Marshal.SizeOf(dv);
            Screen[] screens = Screen.AllScreens;
            for (uint id = 0; Win32API.EnumDisplayDevices(null, id, ref d, 0); id++) {
                // デスクトップに接続されているディスプレイのみ取得
                if ((d.StateFlags & Win32API.DisplayDeviceStateFlags.AttachedToDesktop)
                    == Win32API.DisplayDeviceStateFlags.AttachedToDesktop) {
                    var displayClass = new Display();
                    // 設定完了しているｅモニタ情報
                    for (uint childId = 0; Win32API.EnumDisplayDevices(d.DeviceName, childId, ref dd, 0); childId++) {
                        if ((dd.StateFlags & Win32API.DisplayDeviceStateFlags.AttachedToDesktop)
                            == Win32API.DisplayDeviceStateFlags.AttachedToDesktop) {
                            displayClass.DisplayInfo = dd;
                            break;
                        }
                    }
                    displayClass.IsInternalDisplay = false;
                    // ディスプレイ設定
                    for (var childDevNum = 0; Win32API.EnumDisplaySettings(d.DeviceName, childDevNum, ref dv); childDevNum++)
                    {
                        // 内蔵ディスプレイ
                        if ((dv.dmPelsHeight == Const.SETTING_DISP_HEIGHT && dv.dmPelsWidth == Const.SETTING_DISP_WIDTH)
                            || (dv.dmPelsHeight == Const.SETTING_DISP_WIDTH && dv.dmPelsWidth == Const.SETTING_DISP_HEIGHT))
                        {
                            displayClass.IsInternalDisplay = true;
                            break;
                        }
                    }
                    // 縦横表示タイミングで
                    foreach (var s in screens) {
                        // ディスプレイ名が同じディスプレイ
                        if (d.DeviceName == s.DeviceName) {
                            // 横画面？
                            displayClass.IsLandscape = (0 <= s.Bounds.Width - s.Bounds.Height);
                            // 左上座標
                            displayClass.LeftTop = new Point(s.Bounds.X/2d, (s.Bounds.Y)/2d);
                        }
                    }
                    list.Add(displayClass);
                }
            }
            return list;
        }
    }
}
