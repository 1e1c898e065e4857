namespace KeypadUtility.ScreenShot
{
    /// <summary>
    /// サムネイルに表示する画像の情報。
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// 画像ファイルのパス。
        /// </summary>
        public string Path { get; set; }
    }
}
