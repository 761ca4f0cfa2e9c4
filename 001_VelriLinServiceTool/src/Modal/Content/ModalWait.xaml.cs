/*
 * Shows a wait page that closes itself after 30 seconds.
 */
namespace VelriLin.ServiceTool.Modal.Content
{
    using VelriLin.ServiceTool.Modal.Base;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for ModalWait.xaml
    /// </summary>
    public partial class ModalWait : ModalPage
    {
        public ModalWait()
        {
            InitializeComponent();
            this.OnPropertyChanged(".ctor");
            // Two independent timers each close the page after 30 seconds: this Task.Delay
            // continuation and the DispatcherTimer below, whose Tick runs on the dispatcher
            // thread.
            Task.Delay(30000).ContinueWith(_ =>
            {
                this.Close();
            });

            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(30) };
            timer.Start();
            timer.Tick += (object sender, EventArgs args) =>
            {
                // Stopping the timer first makes the Tick fire only once.
                timer.Stop();
                this.Close();
                this.OnPropertyChanged(".ctor");

            };


        }
    }
}
