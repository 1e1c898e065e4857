/*
 * Tests that window positions and states land in application settings, that the resources hold the
 * expected strings, and that the screenshot manager lists only .png files from its folder in
 * descending name order.
 */
using System;
using System.IO;
using System.Linq;
using KeypadUtility.Common;
using KeypadUtility.Properties;
using KeypadUtility.ScreenShot;
using Xunit;

namespace KeypadUtility.Tests
{
    public class SettingsTests
    {
        [Theory]
        [InlineData(Const.WindowType.KeyboardWindow)]
        [InlineData(Const.WindowType.MouseKeyWindow)]
        [InlineData(Const.WindowType.NumericKeyPadWindow)]
        [InlineData(Const.WindowType.PenButtonSwitchWindow)]
        [InlineData(Const.WindowType.ScreenShotWindow)]
        public void WindowPositionAndStateAreWrittenIntoSettings(Const.WindowType type)
        {
            WindowPropertySetting.GetInstance().WriteWindowPosition(type, 12.5, 34.5);
            WindowPropertySetting.GetInstance().WriteWindowState(type, 1);

            // Setting keys are the enum name plus a suffix, such as "KeyboardWindow_x"; positions
            // are stored as doubles and the state as an int.
            Assert.Equal(12.5, Settings.Default[type + "_x"]);
            Assert.Equal(34.5, Settings.Default[type + "_y"]);
            Assert.Equal(1, Settings.Default[type + "_state"]);
        }

        [Fact]
        public void ResourcesHoldTheConfirmationAndTheApplicationName()
        {
            Assert.False(string.IsNullOrEmpty(Resources.ResourceManager.GetString("PenButtonDescription")));
            // The application name resource must match exactly, while the description only has to
            // be present.
            Assert.Equal("KeypadUtility", Resources.ResourceManager.GetString("ApplicationName"));
        }

        [Fact]
        public void ThumbnailsListThePngFilesNewestFirst()
        {
            // A fresh folder under the temp path keeps runs from seeing each other's files.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // The .txt file checks that files without the .png extension are left out.
                foreach (string name in new[] { "20240101120000.png", "20250101120000.png", "20230101120000.png", "note.txt" })
                {
                    File.WriteAllText(Path.Combine(dir, name), "");
                }
                var manager = new ScreenShotManager { ImageSaveDir = dir };

                manager.LoadThumbnailImage();

                // The .png names are written out of order and are expected back sorted from
                // highest to lowest.
                Assert.Equal(new[] { "20250101120000.png", "20240101120000.png", "20230101120000.png" },
                             manager.ScreenShotPathList.Select(image => Path.GetFileName(image.Path)));
            }
            finally
            {
                // Recursive delete in finally removes the folder and its files even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
