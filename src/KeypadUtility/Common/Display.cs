namespace KeypadUtility.Common {
    using System.Windows;

    /// <summary>
    /// ディスプレイ設定保管クラス
    /// </summary>
    public class Display {

        /// <summary>
        /// 内蔵ディスプレイ？
        /// </summary>
        public bool IsInternalDisplay { get; set; }

        /// <summary>
        /// 左上座標
        /// </summary>
        public Point LeftTop { get; set; }

        /// <summary>
        /// 横画面設定
        /// </summary>
        public bool IsLandscape { get; set; }

        /// <summary>
        /// 物理ディスプレイ状態
        /// </summary>
        public Win32API.DISPLAY_DEVICE DisplayInfo { get; set; }

        /// <summary>
        /// DisplayInfo stays this empty struct when the adapter has no monitor attached to the
        /// desktop.
        /// </summary>
        public Display() {
			DisplayInfo = new Win32API.DISPLAY_DEVICE();
        }
    }
}
