/*
 * Picks a font size from the length of a bound string: names of up to 15 characters get size 18
 * and longer ones get 13.
 */
using System;
using System.Windows.Data;

namespace KeypadUtility.Keyboard
{
    /// <summary>
    /// 文字列の長さによってフォントサイズを変換するコンバータ
    /// </summary>
    class LengthToFontSizeConverter : IValueConverter
    {
        /// <summary>通常のフォントサイズ</summary>
        private const int DEFAULT_SIZE = 18;
        /// <summary>小さいフォントサイズ</summary>
        private const int SMALLER_SIZE = 13;

        /// <summary>長さの境界値</summary>
        private const int LENGTH = 15;

        /// <summary>
        /// バインディング先の値を変換して、ビューに渡す
        /// </summary>
        /// <param name="value">バインディング</param>
        /// <returns>対応するフォントサイズ</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a string. A 16-character key name, for example, exceeds
            // LENGTH and gets SMALLER_SIZE.
            string keyName = (string)value;
            if (keyName.Length <= LENGTH)
            {
                return DEFAULT_SIZE;
            }
            else
            {
                return SMALLER_SIZE;
            }
        }

        /// <summary>
        /// ビューの値を変換して、バインディング先に渡す
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A font size cannot be turned back into a name, so bindings that use this converter
            // must be one-way.
            throw new NotSupportedException();
        }
    }
}
