/*
 * Works out a per-user folder for the ini file and seeds it with the default ini shipped beside
 * the executable. The folder is computed once by the static initializers: local application data,
 * then the company name, product name and product version of the running application.
 * CreateInifile copies from DefaultIniFilePath to IniFilePath only when the per-user file is
 * missing.
 */
namespace KeypadUtility.Common {
    using System;
    using System.IO;

    /// <summary>
    /// iniファイル設定取得クラス
    /// </summary>
    public class AppSettingManager {

        #region Constants

        public const string DEFAULT_INI_FILE_NAME = "vtusetting.ini";

        /// <summary>
        /// REPLACED_STRING is the text being replaced (a space) and REPLACE_STRING is its
        /// substitute, so spaces in the company name become underscores in the folder name.
        /// </summary>
        private const string REPLACED_STRING = " ";

        private const string REPLACE_STRING = "_";

        #endregion

        #region Readonly Properties

        public static string IniFilePath {
            get {
                return _iniFilePath;
            }
        }

        public static string DefaultIniFilePath {
            get {
                return _defaultIniFilePath;
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so this field must stay above _iniFilePath,
        /// which combines it with the file name.
        /// </summary>
        private static readonly string _iniFileDirectoryPath = GetInifileDirectory();
        private static readonly string _iniFilePath = Path.Combine(_iniFileDirectoryPath, DEFAULT_INI_FILE_NAME);
        private static readonly string _defaultIniFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, DEFAULT_INI_FILE_NAME);

        #endregion

        /// <summary>
        /// 製品上使用している、設定ファイルを作成
        /// </summary>
        /// <returns>作成フラグ</returns>
        public static bool CreateInifile() {
            var createFlag = false;
            try {
                if (!Directory.Exists(_iniFileDirectoryPath)) {
                    Directory.CreateDirectory(_iniFileDirectoryPath);
                }
                if (!File.Exists(IniFilePath)) {
                    File.Copy(DefaultIniFilePath, IniFilePath);
                }
                // Reached only when the directory exists and the file exists or was copied. Any
                // exception from either step is swallowed, such as a missing default file or no
                // write access, and the result stays false.
                createFlag = true;
            } catch {
            }
            return createFlag;
        }

        private static string GetInifileDirectory() {
            var productNameSpace = System.Windows.Forms.Application.CompanyName.Replace(REPLACED_STRING, REPLACE_STRING);
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                productNameSpace,
                System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.Application.ProductVersion);
        }
    }
}
