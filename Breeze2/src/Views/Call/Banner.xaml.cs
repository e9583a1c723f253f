/*
 * Makes the banner discreet about five seconds after it appears, when TurnsDiscreet is set. A
 * deadline field holds the moment to switch. A one-second System.Timers.Timer checks that deadline
 * and sets Discreet on the UI thread; the timer is created on load and disposed on unload. Showing
 * the banner or moving the pointer off it restarts the countdown, while hovering cancels it and
 * restores the full look.
 */
namespace Breeze2.Views.Call
{
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Breeze2.ViewModels.Call;
    using CyviVex;

    public partial class Banner : UserControl
    {
        public static readonly DependencyProperty L10nKeyProperty =
            DependencyProperty.Register("L10nKey", typeof(string), typeof(Banner));

        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register("IconSource", typeof(string), typeof(Banner), new FrameworkPropertyMetadata());

        /// <summary>
        /// Only the timer callback sets this true; hovering, becoming visible and any TurnsDiscreet
        /// change set it back to false.
        /// </summary>
        public static readonly DependencyProperty DiscreetProperty =
            DependencyProperty.Register("Discreet", typeof(bool), typeof(Banner), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty TurnsDiscreetProperty =
            DependencyProperty.Register("TurnsDiscreet", typeof(bool), typeof(Banner), new FrameworkPropertyMetadata(false, TurnsDiscreetChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(Banner), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(Banner), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CommandL10nKeyProperty =
            DependencyProperty.Register("CommandL10nKey", typeof(string), typeof(Banner));

        /// <summary>
        /// Exists only between Loaded and Unloaded, and only if TurnsDiscreet was true at load.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// UTC moment after which the next tick makes the banner discreet; null means no switch is
        /// pending.
        /// </summary>
        private DateTime? _turnDiscreetTime;

        static Banner()
        {
            // Gives every Banner a fixed solid background by default, which an explicit Background
            // still overrides.
            Control.BackgroundProperty.OverrideMetadata(typeof(Banner), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 197, 81))));
        }

        public string L10nKey
        {
            get { return (string)this.GetValue(L10nKeyProperty); }
            set { this.SetValue(L10nKeyProperty, value); }
        }

        public string IconSource
        {
            get { return (string)this.GetValue(IconSourceProperty); }
            set
            {
                this.SetValue(IconSourceProperty, value);
            }
        }

        public bool Discreet
        {
            get { return (bool)this.GetValue(DiscreetProperty); }
            set
            {
                this.SetValue(DiscreetProperty, value);
            }
        }

        public bool TurnsDiscreet
        {
            get { return (bool)this.GetValue(TurnsDiscreetProperty); }
            set
            {
                this.SetValue(TurnsDiscreetProperty, value);
            }
        }

        private static void TurnsDiscreetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var banner = d as Banner;
            if (banner == null) return;

            banner.TurnsDiscreetChanged((bool)e.NewValue);
        }

        private void TurnsDiscreetChanged(bool newValue)
        {
            // Any change returns the banner to the full look; while the timer is null, the start
            // or stop call does nothing.
            this.Discreet = false;

            if (newValue)
            {
                _turnDiscreetTime = DateTime.UtcNow.AddSeconds(5);
                _timer?.Start();
            }
            else
            {
                _timer?.Stop();
            }
        }

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        public string CommandL10nKey
        {
            get { return (string)this.GetValue(CommandL10nKeyProperty); }
            set { this.SetValue(CommandL10nKeyProperty, value); }
        }

        public Banner()
        {
            this.InitializeComponent();

            this.Loaded += (a, b) =>
            {
                // Example: loading at time t sets the deadline to t+5 s, and with one-second ticks
                // Discreet flips within about a second after that.
                _turnDiscreetTime = DateTime.UtcNow.AddSeconds(5);

                // The null check stops repeated Loaded events from adding a second timer and
                // handler.
                if (this.TurnsDiscreet && _timer == null)
                {
                    _timer = new Timer(1000.0);
                    _timer.Elapsed += this._timer_Elapsed;
                    _timer.Start();
                }
            };
            this.Unloaded += (a, b) =>
            {
                // This pairs with the creation on load, so a later load starts with a new timer.
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Elapsed -= this._timer_Elapsed;
                    _timer.Dispose();
                    _timer = null;
                }
            };
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the dependency property is only changed
            // inside Dispatcher.Invoke; clearing the deadline makes each deadline switch only
            // once.
            if (_turnDiscreetTime.HasValue && DateTime.UtcNow >= _turnDiscreetTime)
            {
                Dispatcher.Invoke(() =>
                {
                    if (_turnDiscreetTime.HasValue && DateTime.UtcNow >= _turnDiscreetTime)
                    {
                        this.Discreet = true;
                        _turnDiscreetTime = null;
                    }
                });
            }
        }

        private void MouseLeave(object sender, MouseEventArgs e)
        {
            _turnDiscreetTime = DateTime.UtcNow.AddSeconds(5);
        }

        private void MouseEnter(object sender, MouseEventArgs e)
        {
            // Clearing the deadline stops the ticks from making the banner discreet while the
            // pointer is over it.
            _turnDiscreetTime = null;
            this.Discreet = false;
        }

        private void BannerRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the banner reappears it starts in the full look with a new countdown;
            // hiding it changes nothing.
            if (this.IsVisible && this.TurnsDiscreet)
            {
                _turnDiscreetTime = DateTime.UtcNow.AddSeconds(5);
                this.Discreet = false;
            }
        }
    }
}
