/*
 * Counts down Seconds once a second, optionally after waiting Delay seconds, and then swaps its
 * in-progress panel for its done panel. Both phases run on DispatcherTimers on the application
 * dispatcher, and TimeLeft carries the remaining seconds to the bound view. Each Loaded stops any
 * running timers and starts the whole sequence again, and SetCompleted lets the owner jump
 * straight to the done view.
 */
using FontAwesome.WPF;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VelriLin.ServiceTool.Controls
{
    /// <summary>
    /// Interaction logic for Countdown.xaml
    /// </summary>
    public partial class Countdown : UserControl, INotifyPropertyChanged
    {
        #region Dependency Properties

        /// <summary>
        /// Seconds to wait before counting; 0, the default, starts the count at once.
        /// </summary>
        public static readonly DependencyProperty DelayDependency = DependencyProperty.Register("Delay", typeof(int), typeof(Countdown), new PropertyMetadata(0));

        public int Delay
        {
            get { return (int)GetValue(DelayDependency); }
            set { SetValue(DelayDependency, value); }
        }
        /// <summary>
        /// Length of the countdown in seconds, 30 by default.
        /// </summary>
        public static readonly DependencyProperty SecondsDependency = DependencyProperty.Register("Seconds", typeof(int), typeof(Countdown), new PropertyMetadata(30));

        public int Seconds
        {
            get { return (int)GetValue(SecondsDependency); }
            set { SetValue(SecondsDependency, value); }
        }

        public static readonly DependencyProperty IconDependency = DependencyProperty.Register("Icon", typeof(FontAwesomeIcon), typeof(Countdown), new PropertyMetadata(FontAwesomeIcon.Check));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconDependency); }
            set { SetValue(IconDependency, value); }
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private DispatcherTimer Timer { get; set; }
        private DispatcherTimer DelayTimer { get; set; }
        private TimeSpan Time { get; set; }
        private TimeSpan DelayTime { get; set; }
        private double timeLeft;

        /// <summary>
        /// Remaining seconds; the change notice refreshes bindings, which reach this control
        /// through its DataContext set to itself.
        /// </summary>
        public double TimeLeft
        {
            get { return timeLeft; }
            set
            {
                timeLeft = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TimeLeft"));
            }
        }

        public Countdown()
        {
            InitializeComponent();
            this.DataContext = this;

            this.Loaded += Countdown_Loaded;
        }

        private void Countdown_Loaded(object sender, RoutedEventArgs e)
        {
            // A repeated Loaded first stops the timers of the start before.
            Stop();
            TimeLeft = Seconds;
            DelayStart();
        }

        /// <summary>
        /// Starts the countdown, after the configured delay if one is set
        /// </summary>
        public void DelayStart()
        {
            // In the designer nothing starts, so no timers run at design time.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                if (Delay == 0)
                {
                    StartCountdown();
                }
                else
                {
                    DelayTime = TimeSpan.FromSeconds(Delay);
                    // The zero test comes before the decrement, so the count starts one tick after
                    // reaching zero: Delay 2 goes 2 to 1 to 0 on the first two ticks and starts
                    // the countdown on the third, about three seconds after DelayStart.
                    DelayTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
                    {
                        if (DelayTime == TimeSpan.Zero)
                        {
                            DelayTimer.Stop();
                            StartCountdown();
                        }
                        DelayTime = DelayTime.Add(TimeSpan.FromSeconds(-1));
                    }, Application.Current.Dispatcher);

                    DelayTimer.Start();
                }
            }
        }
        /// <summary>
        /// Executes the countdown logic
        /// </summary>
        public void StartCountdown()
        {
            Time = TimeSpan.FromSeconds(Seconds);
            // TimeLeft takes Time before the decrement, so Seconds 30 shows 30 on the first tick
            // and 0 on the 31st, when Done runs.
            Timer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
            {
                TimeLeft = Time.TotalSeconds;
                if (Time == TimeSpan.Zero)
                {
                    Timer.Stop();
                    Done();
                }
                Time = Time.Add(TimeSpan.FromSeconds(-1));
            }, Application.Current.Dispatcher);

            Timer.Start();
        }

        /// <summary>
        /// Stops the countdown logic
        /// </summary>
        internal void Stop()
        {
            // This does nothing if the countdown never started or has already stopped. A delay
            // still running is stopped too, so it cannot start the countdown later.
            if (Timer != null && Timer.IsEnabled)
            {
                Timer.Stop();
            }
            DelayTimer?.Stop();
        }

        /// <summary>
        /// Is a method that can be called to late trigger the done state 
        /// </summary>
        public void SetCompleted()
        {
            // Stopping first keeps a running countdown or delay from ticking on after the done
            // view is shown.
            Stop();
            Done();
        }

        private void Done()
        {
            CountdownInProgress.Visibility = Visibility.Collapsed;
            CountdownDone.Visibility = Visibility.Visible;
        }

    }
}
