/*
 * Keeps a background opacity that drops from full to a dimmed level a set time after the last
 * activation. Activate sets full opacity and cancels any pending countdown, and
 * StartDeactivateTimer, when OpacityTimer is true, starts a single DispatcherTimer countdown that
 * ends by setting the dimmed value. ActivateWithStartTimer runs the two in that order. The handler
 * field holds the current Tick handler so it can be detached before a new countdown or
 * cancellation.
 */
using System;
using System.Windows.Threading;

namespace KeypadUtility.Common
{
    /// <summary>
    /// ウィンドウの状態を示すViewModel
    /// </summary>
    public class WindowStateViewModel : BindableBase
    {
        public const double OPACITY_MAX = 1.0f;
        /// <summary>
        /// Opacity applied when the countdown fires; full opacity comes back only through Activate.
        /// </summary>
        private const double OPACITY_MIN = 0.3;

        /// <summary>
        /// バックグラウンドウィンドウの状態遷移時間。
        /// </summary>
        private const int OPACITY_CHANGE_TIME = 10;

        /// <summary>
        /// 背景ウィンドウ透明度。
        /// </summary>
        private double _backgroundOpacity;

        /// <summary>
        /// 状態遷移タイマのイベントハンドラ。
        /// </summary>
        private EventHandler handler;

        public double BackgroundOpacity
        {
            get => _backgroundOpacity;
            private set => SetProperty(ref _backgroundOpacity, value);
        }

        /// <summary>
        /// バックグラウンドウィンドウの状態遷移をコントロールするタイマ。
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(OPACITY_CHANGE_TIME) };

        /// <summary>
        /// 所有者がオーナーになったりなる必要がない時に通知されるフラグ
        /// </summary>
        private bool _opacityTimer = true;


        /// <summary>
        /// Write-only and given in seconds; without it the countdown is 10 seconds.
        /// </summary>
        public double Interval
        {
            set => _timer.Interval = TimeSpan.FromSeconds(value);
        }

        public WindowStateViewModel()
        {
        }

        /// <summary>
        /// バックグラウンドの透明度を変更するタイマーを始動する
        /// </summary>
        private void BackGroundOpacityChange()
        {
            // Detaching the old handler before adding a new one keeps exactly one handler on Tick,
            // and stopping then starting restarts the countdown from zero.
            if (_timer.IsEnabled)
            {
                _timer.Tick -= handler;
                _timer.Stop();
            }
            // The handler detaches itself and stops the timer, so dimming happens once per start
            // rather than on every interval.
            handler = (s, e) =>
            {
                _timer.Tick -= handler;
                _timer.Stop();
                BackgroundOpacity = OPACITY_MIN;
            };
            _timer.Tick += handler;
            _timer.Start();
        }

        /// <summary>
        /// 所有者がオーナーになったとき、または保持したい時に通知される
        /// </summary>
        public void Activate()
        {
            // Opacity is raised at once, even if no countdown was running.
            BackgroundOpacity = OPACITY_MAX;

            // もし状態遷移タイマが開始していたら止める
            if (_timer.IsEnabled)
            {
                _timer.Tick -= handler;
                _timer.Stop();
            }
        }

        /// <summary>
        /// ウィンドウを非アクティブ時の透明度にする
        /// </summary>
        private void Deactivate()
        {
            BackgroundOpacity = OPACITY_MIN;
        }

        /// <summary>
        /// Activate() とStartDeactivateTimer() を続けて呼び出します。
        /// </summary>
        public void ActivateWithStartTimer()
        {
            Activate();
            StartDeactivateTimer();
        }
        /// <summary>
        /// タイマーを開始したいタイミングでのみ呼びます。
        /// </summary>
        public void StartDeactivateTimer()
        {
            // With OpacityTimer false no countdown starts, so opacity stays where Activate left
            // it.
            if (OpacityTimer)
                BackGroundOpacityChange();
        }


        /// <summary>
        /// オーナーウィンドウの透明度の変化が必要かどうかを取得・指定する値
        /// 所有者がオーナーになったりなる必要がない時に通知される
        /// </summary>
        public bool OpacityTimer
        {
            get => _opacityTimer;
            set => _opacityTimer = value;
        }
    }
}
