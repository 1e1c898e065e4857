/*
 * Shared helpers for handling the application's WPF windows and saving screenshots.
 * GetDisplayedWindowHandle collects native handles of the app's shown windows, and
 * MinimizeWindowSize and RestoreWindowSize take such a list and change each window's display state
 * through Win32API.ShowWindow without moving focus. SaveWindowImage captures the screen area a
 * window occupies and writes it into a directory.
 */
namespace KeypadUtility.Common {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows;
    using System.Windows.Interop;
    using KeypadUtility.ScreenShot;

    /// <summary>
    /// ウィンドウ操作・画像保存の共通処理クラス
    /// </summary>
    public static class Utility {

        /// <summary>
        /// 画像形式の拡張子を取得
        /// </summary>
        /// <param name="format">画像形式</param>
        /// <returns>拡張子(".png" など)</returns>
        public static string GetImageFormatExtension(ImageFormat format) {
            // The enum member name is lowercased with a dot in front, so ImageFormat.Png gives
            // ".png".
            return "." + format.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// 自身の表示中(最小化されていない)ウィンドウのハンドル一覧を取得
        /// </summary>
        /// <returns>ウィンドウハンドル一覧</returns>
        public static List<IntPtr> GetDisplayedWindowHandle() {
            var list = new List<IntPtr>();
            foreach (Window window in System.Windows.Application.Current.Windows) {
                // Hidden and minimized windows are left out, so the list holds only windows the
                // user can currently see.
                if (window.IsVisible && window.WindowState != WindowState.Minimized) {
                    list.Add(new WindowInteropHelper(window).Handle);
                }
            }
            return list;
        }

        /// <summary>
        /// ウィンドウをアクティブにせず最小化
        /// </summary>
        /// <param name="handles">ウィンドウハンドル一覧</param>
        public static void MinimizeWindowSize(List<IntPtr> handles) {
            foreach (var handle in handles) {
                // The SW_ value shows each window minimized while the active window keeps its
                // focus.
                Win32API.ShowWindow(handle, Win32API.SW_SHOWMINNOACTIVE);
            }
        }

        /// <summary>
        /// ウィンドウをアクティブにせず元のサイズに戻す
        /// </summary>
        /// <param name="handles">ウィンドウハンドル一覧</param>
        public static void RestoreWindowSize(List<IntPtr> handles) {
            foreach (var handle in handles) {
                Win32API.ShowWindow(handle, Win32API.SW_SHOWNOACTIVATE);
            }
        }

        /// <summary>
        /// ウィンドウの画像をファイルへ保存
        /// </summary>
        /// <param name="hWnd">対象ウィンドウ</param>
        /// <param name="dir">保存先ディレクトリ</param>
        /// <param name="nameWithoutExtension">拡張子を除いたファイル名</param>
        /// <param name="format">画像形式</param>
        public static void SaveWindowImage(IntPtr hWnd, string dir, string nameWithoutExtension, ImageFormat format) {
            Win32API.RECT rect;
            // If the window rectangle cannot be read, nothing is saved and no error is raised.
            if (!Win32API.GetWindowRect(hWnd, out rect)) {
                return;
            }
            // The size comes from screen coordinates: left 100 and right 500 give a width of 400.
            // A zero-width or zero-height rectangle makes the Bitmap constructor throw.
            using (var bitmap = new Bitmap(rect.right - rect.left, rect.bottom - rect.top))
            using (var graphics = Graphics.FromImage(bitmap)) {
                // CopyFromScreen copies whatever is on screen inside the rectangle, so anything
                // covering the window is captured too.
                graphics.CopyFromScreen(rect.left, rect.top, 0, 0, bitmap.Size);
                // 保存形式は PNG のみ
                bitmap.Save(Path.Combine(dir, nameWithoutExtension + GetImageFormatExtension(format)),
                            System.Drawing.Imaging.ImageFormat.Png);
            }
        }
    }
}
