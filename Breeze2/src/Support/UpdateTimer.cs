using System;
using System.Windows.Threading;

namespace Breeze2.Support
{
    /// <summary>
    /// One shared clock for the views that show relative times ("5 minutes ago", "today"): it
    /// ticks on the UI thread at the start of every minute and passes the current time.
    /// </summary>
    public static class UpdateTimer
    {
        private static readonly DispatcherTimer _timer = Start();

        public static event EventHandler<DateTime> Elapsed;

        private static DispatcherTimer Start()
        {
            var timer = new DispatcherTimer { Interval = UntilNextMinute() };
            timer.Tick += (sender, e) =>
            {
                timer.Interval = UntilNextMinute();
                Elapsed?.Invoke(null, DateTime.Now);
            };
            timer.Start();
            return timer;
        }

        private static TimeSpan UntilNextMinute()
        {
            var now = DateTime.Now;
            return TimeSpan.FromSeconds(60 - now.Second) - TimeSpan.FromMilliseconds(now.Millisecond);
        }
    }
}
