using System;
using System.Windows.Threading;

namespace KeypadUtility.Tests
{
    /// <summary>Runs the current thread's dispatcher for a while, so that its timers fire.</summary>
    internal static class DispatcherPump
    {
        public static void Run(TimeSpan duration)
        {
            var frame = new DispatcherFrame();
            var stop = new DispatcherTimer { Interval = duration };
            // Stopping the timer and ending the frame makes PushFrame return after one interval,
            // not on every tick.
            stop.Tick += (s, e) => { stop.Stop(); frame.Continue = false; };
            stop.Start();
            // Blocks and processes dispatcher work, including other timers, until the stop timer
            // fires.
            Dispatcher.PushFrame(frame);
        }
    }
}
