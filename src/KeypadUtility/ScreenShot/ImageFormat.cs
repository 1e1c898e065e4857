namespace KeypadUtility.ScreenShot
{
    /// <summary>
    /// スクリーンショットの保存形式。
    /// </summary>
    public enum ImageFormat
    {
        /// <summary>
        /// PNG形式。
        /// </summary>
        Png,
    }
}
