/*
 * Reads the display DPI stored in the current user's registry and turns it into a rounded-up
 * display magnification.
 */
namespace KeypadUtility.Common {
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// 各種共通の処理を記述
    /// </summary> 
    class ProcLibrary {

        /// <summary>
        /// ディスプレイ倍率取得
        /// </summary>
        /// <returns>表示倍率</returns>
        public static double GetDisplayMagnification() {
            // Example: LogPixels 96 gives ceil(99.84) = 100, 120 gives 125 and 144 gives 150. A
            // missing value gives 0.
            double scriptsFont = 0;

            // ディスプレイ倍率取得
            scriptsFont = Math.Ceiling(GetLogPixelsData() * 1.04);
            
            return scriptsFont;
        }

        /// <summary>
        /// レジストリよりディスプレイに規定されるLogPixelsのデータを取得
        /// </summary>
        /// <returns>ディスプレイの表示倍率</returns>
        private static int GetLogPixelsData() {

            // 検索するキーのパス
            string keyPath = @"Control Panel\Desktop";

            string valueNames = "LogPixels";

            int resultValue = 0;

            // レジストリの読込を行う
             try {
                // If the key is missing, OpenSubKey returns null and the resulting exception is
                // swallowed. The same happens for a value that is not an int. Either way the
                // result stays 0.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyPath);
                resultValue = (int)regKey.GetValue(valueNames, 0);
                regKey.Close();

            }
            catch (Exception) {
            }

            return resultValue;
        }
    }
}
