/*
 * Tests the fading of WindowStateViewModel and the way WindowsStateManager stores its settings and
 * switches fading on the view models it creates. Timers run on the dispatcher, so each test pumps
 * it with DispatcherPump before checking opacity.
 */
using System;
using KeypadUtility.Common;
using Xunit;

namespace KeypadUtility.Tests
{
    public class WindowStateTests
    {
        /// <summary>
        /// Pumping time given to the dispatcher so that timers started by ActivateWithStartTimer
        /// get to fire.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromMilliseconds(400);

        [Fact]
        public void ViewModelFadesAfterItsIntervalOnlyWhileItsTimerIsOn()
        {
            var fading = new WindowStateViewModel { Interval = 0.05 };
            var steady = new WindowStateViewModel { Interval = 0.05, OpacityTimer = false };

            fading.ActivateWithStartTimer();
            steady.ActivateWithStartTimer();
            // Activation sets full opacity at once, before any timer has run.
            Assert.Equal(WindowStateViewModel.OPACITY_MAX, fading.BackgroundOpacity);
            DispatcherPump.Run(Wait);

            // With its timer on, the view model drops to 0.3; with the timer off it stays at full
            // opacity.
            Assert.Equal(0.3, fading.BackgroundOpacity);
            Assert.Equal(WindowStateViewModel.OPACITY_MAX, steady.BackgroundOpacity);
        }

        [Fact]
        public void ManagerKeepsSettingsAndSwitchesTheFadeOfItsViewModels()
        {
            WindowsStateManager manager = WindowsStateManager.GetInstance();
            // Both settings live in the user's registry and outlast the test, so they are saved
            // here and restored in finally.
            int pen = manager.PenButtonSettingInfo;
            int opacity = manager.OpacityStateInfo;
            try
            {
                manager.PenButtonSettingInfo = 1;
                manager.OpacityStateInfo = WindowsStateManager.OPACITY_DISABLED_STATE_INFO;
                Assert.Equal(1, manager.PenButtonSettingInfo);
                // With fading saved as disabled, a new view model starts with OpacityTimer off.
                Assert.False(manager.CreateWinVM("Disabled").OpacityTimer);

                manager.OpacityStateInfo = WindowsStateManager.OPACITY_ENABLED_STATE_INFO;
                WindowStateViewModel winVM = manager.CreateWinVM("Enabled");
                winVM.Interval = 0.05;
                winVM.ActivateWithStartTimer();
                // Turning fading off after activation must stop the running fade, so opacity is
                // still full after the pump.
                manager.SetOpacityTimer(false);
                DispatcherPump.Run(Wait);

                Assert.Equal(WindowStateViewModel.OPACITY_MAX, winVM.BackgroundOpacity);
            }
            finally
            {
                manager.PenButtonSettingInfo = pen;
                manager.OpacityStateInfo = opacity;
            }
        }
    }
}
