namespace KeypadUtility.Common {

    /// <summary>
    /// ウィンドウの初期配置の基準となる方向
    /// </summary>
    public enum WindowMarginDirection {
        /// <summary>
        /// 左下
        /// </summary>
        LeftBottom,

        /// <summary>
        /// 右上
        /// </summary>
        RightTop,
    }
}
