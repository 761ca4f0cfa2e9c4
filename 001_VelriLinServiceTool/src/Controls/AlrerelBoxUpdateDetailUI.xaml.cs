/*
 * Shows one firmware update for the box and follows its installation. Built with an update, it
 * offers a start button; built with null, it reads the install already running on the box and
 * starts following it at once. Following means a BackgroundWorker that polls the box's install
 * status every second until step 6. After that, the box's ConnectionLost and ConnectionEstablished
 * events carry it to the end at step 7. Start and end are announced through UpdateStarted and
 * UpdateFinished, with isUpdating set before each is raised so listeners can read it.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Controls
{
    public partial class AlrerelBoxUpdateDetailUI : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Null when the control was built to follow an install already running.
        /// </summary>
        private UpdateResponse BoxUpdateInfo { get; }
        private bool isValid = true;
        private bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;

                // The setter is called from the polling worker, so the brush is set through the
                // dispatcher on the UI thread: green while valid, a dark red once the update or a
                // check has failed.
                App.Current.Dispatcher.Invoke(() =>
                {
                    if (isValid)
                    {
                        pbUpdate.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else
                    {
                        pbUpdate.Foreground = new SolidColorBrush(Color.FromRgb(0xb2, 0x0a, 0x30));
                    }
                });
                OnPropertyChanged("IsValid");
            }
        }
        /// <summary>
        /// True from the moment tracking starts until OnUpdateFinished; the parent page reads it to
        /// lock the other update buttons.
        /// </summary>
        public bool isUpdating = false;

        private long updateStep = 0;
        private long currentStep = -1;

        /// <summary>
        /// Install step reported by the box; tracking polls while it is below 6 and treats 7 as the
        /// end, whether success or failure.
        /// </summary>
        public long UpdateStep
        {
            get
            {
                return updateStep;
            }
            set
            {
                updateStep = value;
                OnPropertyChanged("UpdateStep");
            }
        }


        //true falls Konfig nicht gültig
        private bool SISVPNErr = false;

        private bool routesErr;
        private bool DHCPErr;
        private bool TCLErr;
        private bool KTErr;

        /// <summary>
        /// Set by ConnectionLost. It tells the box's expected restart apart from a status query
        /// that simply returned nothing, and ConnectionEstablished counts as success only after it
        /// is set.
        /// </summary>
        private bool lostConectionWhileUpdating = false;

        public event PropertyChangedEventHandler PropertyChanged;
        public AlrerelBoxUpdateDetailUI(UpdateResponse boxUpdate)
        {
            InitializeComponent();

            this.DataContext = this;

            if (boxUpdate != null)
            {
                BoxUpdateInfo = boxUpdate;

                lblName.Content = BoxUpdateInfo.SHORTNAME;
                lblCWVersion.Content = BoxUpdateInfo.FW_VERSION_CURRENT;
                lblFWVersion.Content = BoxUpdateInfo.FW_VERSION;
            }
            else
            {
                // No update given: show the install the box reports as running, and resume
                // tracking from its current step.
                var data = ShellContext.VelrilinBoxInstance.UpdateInstallingStatus();

                if (data != null)
                {
                    lblName.Content = data.SHORTNAME;

                    lblFWVersion.Content = data.FW_VERSION;

                    UpdateStep = data.UPDATE_STATUS_STEP;
                    SetUpdateStatusTimer();
                }
            }
        }

        public delegate void UpdateStartedHandler();
        public delegate void UpdateFinishedHandler();

        public event UpdateStartedHandler UpdateStarted;
        public event UpdateFinishedHandler UpdateFinished;

        /// <summary>
        /// isUpdating is set before the event fires, so handlers that read it see the new state.
        /// </summary>
        protected void OnUpdateStarted()
        {
            isUpdating = true;
            UpdateStarted?.Invoke();
        }

        protected void OnUpdateFinished()
        {
            // The update is over, so the control stops following the box's connection.
            ShellContext.VelrilinBoxInstance.ConnectionLost -= UpdateStatus_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished -= UpdateStatus_ConnectionEstablished;
            isUpdating = false;
            UpdateFinished?.Invoke();
        }

        private void DoKTNameCheck()
        {
            // KTErr is true when the box reports invalid card terminal names.
            KTErr = ShellContext.VelrilinBoxInstance.AreKTNamesInvalid();
        }

        private void DoSISVPNCheck()
        {
            SISVPNErr = (!ShellContext.VelrilinBoxInstance.IsSISVpnValid());
        }

        private void DoLanSettingsCheck()
        {
            bool CheckedWAN_Successfully = false;
            try
            {
                // Writes the backing field directly, so neither the bar colour nor a change notice
                // is touched; since the flag is false, this resets validity to true before the
                // checks.
                isValid = !CheckedWAN_Successfully;
                var settings = ShellContext.VelrilinBoxInstance.GetLanWanSettings();

                var wanIp = settings.ANLW_WAN_IP_ADDRESS.Split('.');
                var lanIp = settings.ANLW_LAN_IP_ADDRESS.Split('.');

                // The WAN address is checked when it has four parts, and the LAN address only when
                // the WAN one does not. Any exception while fetching or parsing, including a
                // non-numeric part in CheckIpRange, lands in the catch and marks DHCPErr.
                if (wanIp.Length == 4)
                {
                    CheckIpRange(wanIp);
                }
                else if (lanIp.Length == 4)
                {
                    CheckIpRange(lanIp);
                }
                else
                {
                    IsValid = false;
                    DHCPErr = true;
                }
            }
            catch (System.Exception ex)
            {
                DHCPErr = true;
            }

            try
            {
                // TCLErr is set only when certificate authentication is mandatory; otherwise it
                // keeps its earlier value. A failure to read the client systems also counts as an
                // error.
                ClientsystemModel clientSetting = ShellContext.VelrilinBoxInstance.GetClientSystems();

                //nur Error wenn [1] != HTTP && [2] Cert == ENABLE

                if (clientSetting.ANCL_CAUT_MODE == "CERTIFICATE" && clientSetting.ANCL_CAUT_MANDATORY == "ENABLE")
                    TCLErr = true;

            }
            catch (System.Exception ex)
            {
                TCLErr = true;
            }
        }


        /// <summary>
        /// Accepts only the private ranges 10.x.x.x, 172.16–31.x.x and 192.168.x.x. A failing part
        /// sets IsValid false through the property, so the bar turns red, and nothing here sets it
        /// back to true. It expects four parts, and int.Parse throws on a non-numeric one.
        /// </summary>
        private void CheckIpRange(string[] ip)
        {
            if (ip[0] == "10") // Schaue nach 10.xx.xx.xx
            {
                for (int i = 1; i < ip.Length; i++)
                    if (int.Parse(ip[i]) < 0 || int.Parse(ip[i]) > 255)
                        IsValid = false;
            }
            else if (ip[0] == "172") // Schaue nach 172.16 - 172.31
            {
                if (int.Parse(ip[1]) < 16 || int.Parse(ip[1]) > 31)
                    IsValid = false;
                else if (int.Parse(ip[2]) < 0 || int.Parse(ip[2]) > 255)
                    IsValid = false;
                else if (int.Parse(ip[3]) < 0 || int.Parse(ip[3]) > 255)
                    IsValid = false;
            }
            else if (ip[0] == "192") // Schaue nach 192.168
            {
                if (int.Parse(ip[1]) != 168) // Check Value == 168
                    IsValid = false;
                else if (int.Parse(ip[2]) < 0 || int.Parse(ip[2]) > 255)
                    IsValid = false;
                else if (int.Parse(ip[3]) < 0 || int.Parse(ip[3]) > 255)
                    IsValid = false;
            }
            else
                IsValid = false;
        }


        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // On success the confirmation is shown and tracking starts, which hides the button; on
            // failure only a message appears and the button stays.
            if (ShellContext.VelrilinBoxInstance.SetUpdateForSpecifiedTime(BoxUpdateInfo, null))
            {
                ShellContext.Shell.Modal.Show(new ModalMessage(Properties.Resources.UpdateSet, Properties.Resources.UpdateSetTitle, string.Empty));
                SetUpdateStatusTimer();
            }
            else
            {
                ShellContext.Shell.Modal.Show(new ModalMessage(Properties.Resources.UpdateFailed));
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Order matters: OnUpdateStarted sets isUpdating before the worker starts, so the worker's
        /// no-data branch cannot end tracking in its first round. The connection events subscribed
        /// here are removed again in OnUpdateFinished.
        /// </summary>
        private void SetUpdateStatusTimer()
        {
            OnUpdateStarted();
            btnUpdate.Visibility = Visibility.Hidden;
            grdProgress.Visibility = Visibility.Visible;

            BackgroundWorker b = new BackgroundWorker();
            b.WorkerReportsProgress = true;
            b.DoWork += SetUpdateStatusDetails;
            b.RunWorkerAsync();

            ShellContext.VelrilinBoxInstance.ConnectionLost += UpdateStatus_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished += UpdateStatus_ConnectionEstablished;
        }

        /// <summary>
        /// Runs on the worker thread, reading the status in each round. Step 7 from the box marks
        /// failure and ends tracking. If no status comes back while neither a connection loss nor
        /// an update is in progress, the update is taken as failed and the step is forced to 7. The
        /// loop also ends once ConnectionLost moves the step to 6, leaving the rest to the
        /// connection handlers.
        /// </summary>
        private void SetUpdateStatusDetails(object sender, DoWorkEventArgs e)
        {
            while (UpdateStep < 6)
            {
                var data = ShellContext.VelrilinBoxInstance.UpdateInstallingStatus();

                if (data != null)
                {
                    UpdateStep = data.UPDATE_STATUS_STEP;
                    UpdateStatus = data.UPDATE_STATUS_DESC;

                    if (data.UPDATE_STATUS_STEP == 7)
                    {
                        IsValid = false;
                        OnUpdateFinished();
                    }
                }
                else if (!lostConectionWhileUpdating && !isUpdating)
                {
                    IsValid = false;
                    UpdateStep = 7;
                    OnUpdateFinished();
                }
                // One status query per second.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// The box dropping its connection during the install is taken as its restart: step 6 stops
        /// the polling, and the shown status says the connector is restarting.
        /// </summary>
        private void UpdateStatus_ConnectionLost(object sender, System.EventArgs e)
        {
            lostConectionWhileUpdating = true;

            UpdateStep = 6;
            UpdateStatus = "Starte Konnektor neu...";
        }

        /// <summary>
        /// Reconnecting after the restart is taken as success, unless the box reported a failed
        /// update or the connection was never lost; the step is set to 7 last, so the bar fills
        /// only after the message is shown.
        /// </summary>
        private void UpdateStatus_ConnectionEstablished(object sender, System.EventArgs e)
        {
            if (!lostConectionWhileUpdating || !IsValid) return;
            OnUpdateFinished();
            UpdateStatus = "Update erfolgreich installiert";
            UpdateStep = 7;
        }

        /// <summary>
        /// Status text shown with the progress; it is written from the polling worker and from the
        /// connection handlers.
        /// </summary>
        private string updateStatus;
        public string UpdateStatus
        {
            get
            {
                return updateStatus;
            }
            set
            {
                updateStatus = value;
                OnPropertyChanged("UpdateStatus");
            }
        }
    }
}
