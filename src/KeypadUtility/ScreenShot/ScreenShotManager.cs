/*
 * Captures the foreground window into timestamp-named image files in a folder under the user's
 * Pictures folder, and keeps an observable list of the images there for binding. A
 * FileSystemWatcher on that folder rescans the list on every create, change, delete or rename.
 * When the folder is missing, loading, capturing or opening it recreates it and rebuilds the
 * watcher with retries. The editor path comes from an ini profile with mspaint as fallback. Most
 * failures are swallowed and leave state as it was.
 */
using KeypadUtility.Common;
using static KeypadUtility.Common.Const;
using KeypadUtility.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace KeypadUtility.ScreenShot
{
    public class ScreenShotManager : BindableBase
    {
        /// <summary>
        /// 保存先ディレクトリのルートフォルダ名。
        /// </summary>
        private const string ROOT_DIR_NAME = "KeypadUtility";
        /// <summary>
        /// 保存ファイルフォーマット。
        /// </summary>
        private const ImageFormat IMG_FORMAT = ImageFormat.Png;
        /// <summary>
        /// 生成する画像ファイル(拡張子を除く)のフォーマット。
        /// </summary>
        private const string FILE_FORMAT = "yyyyMMddHHmmss";
        /// <summary>
        /// 標準設定のペイントツールパス。
        /// </summary>
        private const string DEFAULT_PAINT_TOOL = @"C:\Windows\System32\mspaint.exe";
        /// <summary>
        /// ScreenShot プロファイル。
        /// </summary>
        private const string PROFILE_SCREENSHOT = "ScreenShot";
        /// <summary>
        /// Application プロファイル。
        /// </summary>
        private const string PROFILE_APPLICATION = "APPLICATION";
        /// <summary>
        /// ペイントツールパス取得用バッファサイズ。
        /// </summary>
        private const int PAINT_TOOL_BUFFER_SIZE = 1024;
        /// <summary>
        /// FileSystemWatcherが侵入不許可になっていた時のリトライ回数。
        /// </summary>
        private const int RETRY_FILE_WATCHER_COUNT = 3;
        /// <summary>
        /// 監視対象のファイルを絞り込むフィルタ。
        /// </summary>
        private string _searchPattern;
        /// <summary>
        /// Built once on first use: a wildcard followed by the extension that Utility gives for the
        /// save format, shared by the watcher and the listing so both see the same files.
        /// </summary>
        private string SearchPattern => _searchPattern ?? (_searchPattern = "*" + Utility.GetImageFormatExtension(IMG_FORMAT));

        /// <summary>
        /// 設定された保存先。
        /// </summary>
        public string ImageSaveDir { get; set; }
        /// <summary>
        /// 設定された編集用のアプリケーションのパス。
        /// </summary>
        public string Application { get; set; }
        /// <summary>
        /// フォルダ監視ウォッチャー。
        /// </summary>
        private FileSystemWatcher _watcher;
        private ObservableCollection<ImageData> _screenShotPath = new ObservableCollection<ImageData>();
        /// <summary>
        /// The setter replaces the whole collection and raises change notification, so bindings
        /// receive a new list on each rescan instead of item changes.
        /// </summary>
        public ObservableCollection<ImageData> ScreenShotPathList
        {
            get => _screenShotPath;
            set => SetProperty(ref _screenShotPath,value);
        }

        /// <summary>
        /// The watcher is set up before anything creates the folder; if the folder does not exist
        /// yet, no watcher exists until InitDir runs.
        /// </summary>
        public ScreenShotManager()
        {
            // 保存先
            ImageSaveDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), ROOT_DIR_NAME);
            // ウォッチャー
            InitFileWatcher();
            //使用するアプリケーションのパス
            try
            {
                var builder = new StringBuilder(PAINT_TOOL_BUFFER_SIZE);
                // When the section or key is absent, the Win32 call copies the default path into
                // the buffer, so Application becomes mspaint; the buffer capacity bounds the path
                // length.
                Win32API.GetPrivateProfileString(PROFILE_SCREENSHOT, PROFILE_APPLICATION, DEFAULT_PAINT_TOOL, builder, (uint)builder.Capacity, AppSettingManager.IniFilePath);
                Application = builder.ToString();
            }
            catch
            {
                //プロファイルから取得できなければ初期値
            }
        }

        /// <summary>
        /// ファイル監視ウォッチャー初期化処理。
        /// </summary>
        private bool InitFileWatcher()
        {
            // True only when the folder exists and a watcher was created and enabled; InitDir
            // retries on false.
            bool result = false;
            if (Directory.Exists(ImageSaveDir))
            {
                try
                {
                    // ディレクトリを再作成した時は前のウォッチャーを破棄する
                    _watcher?.Dispose();
                    _watcher = new FileSystemWatcher(ImageSaveDir, SearchPattern);
                    _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
                    _watcher.Changed += OnChanged;
                    _watcher.Created += OnChanged;
                    _watcher.Deleted += OnChanged;
                    _watcher.Renamed += OnRenamed;
                    // Events are raised on thread-pool threads, so LoadThumbnailImage and the list
                    // replacement run off the UI thread.
                    _watcher.EnableRaisingEvents = true;
                    result = true;
                }
                catch
                {
                    // ウォッチャー初期化失敗時は何もしない
                }
            }
            return result;
        }

        /// <summary>
        /// ファイル名が変更された時にコールバックされます。
        /// </summary>
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            // サムネイル反映
            LoadThumbnailImage();
        }

        /// <summary>
        /// ファイルが変更された時にコールバックされます。
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Each event triggers a full rescan, so one saved file can cause several rescans, for
            // example a Created followed by Changed.
            LoadThumbnailImage();
        }

        /// <summary>
        /// サムネイルに画像を読み込ませる処理。
        /// </summary>
        public void LoadThumbnailImage()
        {
            try
            {
                if (Directory.Exists(ImageSaveDir))
                {
                    string[] files = Directory.GetFiles(ImageSaveDir, SearchPattern, SearchOption.TopDirectoryOnly);
                    // Names are fixed-width 14-digit timestamps, so sorting full paths in
                    // descending order puts the newest capture first.
                    ScreenShotPathList = new ObservableCollection<ImageData>(
                        files
                        .OrderByDescending(file => file)
                        .Select(file => new ImageData { Path=file }));
                }
                else
                {
                    // ディレクトリが存在しない場合はディレクトリを再作成する
                    InitDir();
                }
            }
            catch
            {
                // ここでの例外は無視する（Thumbnailが無いだけのエラー
            }
        }

        /// <summary>
        /// アクティブなウィンドウのスクリーンショットを取得しファイルへ保存する。
        /// </summary>
        public async Task SaveActiveWindowImage()
        {
            if (!Directory.Exists(ImageSaveDir))
                await InitDir();
            IntPtr activeWindow = IntPtr.Zero;
            List<IntPtr> displayedWindows = null;
            try
            {
                try
                {
                    activeWindow = Win32API.GetForegroundWindow();
                    // When Utility returns null, the capture still runs but nothing is minimized.
                    if ((displayedWindows = Utility.GetDisplayedWindowHandle()) != null)
                    {
                        // 自身のウィンドウがアクティブな場合は撮影しない
                        if (displayedWindows.Contains(activeWindow))
                            return;
                        // スクリーンショットに自身のウィンドウが入らないように最小化
                        Utility.MinimizeWindowSize(displayedWindows);
                    }
                    // 最小化を確実に完了させるため、1000ミリ秒のウエイト
                    await Task.Delay(1000);

                    // The name has one-second resolution, so two captures within the same second
                    // get the same base name.
                    Utility.SaveWindowImage(activeWindow, ImageSaveDir, GetNewImageNameWithoutExtension(), IMG_FORMAT);
                }
                catch
                {
                    // スクリーンショット取得失敗時は何もしない
                }
            }
            finally
            {
                if (displayedWindows != null)
                {
                    // Runs whether the capture succeeded, threw or returned early, so minimized
                    // windows are restored in every case.
                    Utility.RestoreWindowSize(displayedWindows);
                }
            }
            // ウィンドウサイズ復帰後のアクティブウィンドウの状態取得タイミングによっては自分自身のIMEウィンドウが表示されるので
            // 復帰後一度アクティブウィンドウを変更して安定化を図る
            if (activeWindow != IntPtr.Zero)
            {
                await Task.Delay(1000);
                Win32API.SetForegroundWindow(activeWindow);
            }

        }

        /// <summary>
        /// 保存先ディレクトリ作成処理。
        /// </summary>
        private async Task InitDir()
        {
            try
            {
                Directory.CreateDirectory(ImageSaveDir);
            }
            catch
            {
                // ディレクトリ作成失敗時は何もしない
            }
            if (!InitFileWatcher())
            {
                // Up to three more attempts one second apart, so four tries over about three
                // seconds; after that no watcher exists until the next InitDir.
                for (int i = 0; i < RETRY_FILE_WATCHER_COUNT; i++)
                {
                    await Task.Delay(1000);
                    if (InitFileWatcher())
                        break;
                }
            }
        }

        /// <summary>
        /// 新しい画像名の拡張子を除いた部分を取得する。
        /// </summary>
        /// <returns>新しい画像名。</returns>
        private string GetNewImageNameWithoutExtension()
        {
            // Gives year through second as 14 digits, which is what makes name order match capture
            // order.
            return DateTime.Now.ToString(FILE_FORMAT);
        }

        /// <summary>
        /// 設定で指定された編集プログラムで画像を開く。
        /// </summary>
        public void EditThumb(ImageData image)
        {
            if (image != null && System.IO.File.Exists(image.Path))
            {
                try
                {
                    // Quoting keeps a path with spaces as one argument; if Application is null or
                    // invalid, the exception is swallowed and nothing opens.
                    Process.Start(Application, "\"" + image.Path + "\"");
                }
                catch
                {
                    // プロセスのスタート失敗時には何もしない
                }
            }
        }

        /// <summary>
        /// エクスプローラーでディレクトリを開きます。
        /// ディレクトリが無ければ再作成して開きます。
        /// </summary>
        public async void OpenTargetDir()
        {
            // Being async void, callers cannot await this, and exceptions from the awaited InitDir
            // end up in this catch.
            try
            {
                if(!Directory.Exists(ImageSaveDir))
                    await InitDir();
                Process.Start(ImageSaveDir);
            }
            catch
            {
                // 対象ディレクトリを開けない時は何もしない
            }
        }
    }
}
