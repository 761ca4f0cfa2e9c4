/*
 * Shows one card terminal as a row with its firmware versions and an update button, and follows
 * one update of that terminal to its end. A click looks the terminal up on the box, asks for an
 * admin password when it has none, notes the newest matching entry already in the update table and
 * schedules the update. A background worker then polls the update table once a second for a newer
 * entry and feeds its step and status into bound properties, while a second thread forces the
 * error state after five minutes. UpdateStarted and UpdateFinished tell the owner when the row is
 * busy.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Content;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Controls
{
    /// <summary>
    /// Interaction logic for CardTerminalUpdateDetailUI.xaml
    /// </summary>
    public partial class CardTerminalUpdateDetailUI : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Terminal data passed in at construction; its CTID and SHORTNAME select the matching rows
        /// on the box, and its check field is set to 1 before scheduling.
        /// </summary>
        private CardTerminalUpdateResponse CardTerminal;

        public event UpdateStartedHandler UpdateStarted;
        public delegate void UpdateStartedHandler();
        public event UpdateFinishedHandler UpdateFinished;
        public delegate void UpdateFinishedHandler();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Set true by OnUpdateStarted and false by OnUpdateFinished, so the owner can read whether
        /// this row is busy.
        /// </summary>
        public bool isUpdating = false;

        private SetTerminalAdminPasswordModal PassPopUp { get; set; }
        
        /// <summary>
        /// Highest UPDATE_ID among this terminal's entries before the update was scheduled, or -1
        /// when there were none. Polling only accepts entries with a higher ID, so an older run of
        /// the same terminal is not taken for the new one: with existing IDs 12 and 15 this holds
        /// 15, and a poll hit needs ID 16 or more.
        /// </summary>
        private long minimumEntryInUpdateTable;

        /// <summary>
        /// Timer thread started by EndUpdateAfterPeriod; the polling worker aborts it when the
        /// worker ends first.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Step taken from the box's update entry; 7 is also set here on timeout or on the third
        /// missed poll and switches the row to its error state.
        /// </summary>
        private int _updateStepValue = 0;
        private bool isValid = true;
        private string updateStatus;

        public CardTerminalUpdateDetailUI(CardTerminalUpdateResponse cardTerminal, string cardTerminalName, bool ShowCW = true)
        {
            InitializeComponent();
            DataContext = this;

            // With ShowCW false the grid column c1 gets zero width, so its content takes no space.
            if (!ShowCW)
                c1.Width = new GridLength(0);

            CardTerminal = cardTerminal;

            lblName.Content = cardTerminalName;
            lblFWVersion.Content = CardTerminal.FW_VERSION;
            lblCWVersion.Content = CardTerminal.FW_VERSION_CURRENT;


            // These subscriptions cover the first showing; each later Loaded goes through
            // SetBoxHandlers, which removes the handlers before adding them, so a Loaded right
            // after construction does not double them.
            ShellContext.VelrilinBoxInstance.ConnectionLost += VelrilinBoxInstance_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished += VelrilinBoxInstance_ConnectionEstablished;
            // A row taken off screen lets go of the box and takes it up again when shown.
            Unloaded += (s, e) => SetBoxHandlers(false);
            Loaded += (s, e) => SetBoxHandlers(true);
        }

        /// <summary>
        /// Removing first keeps the handlers from being added twice. Without a box, as after a
        /// password change, there is nothing to do.
        /// </summary>
        private void SetBoxHandlers(bool add)
        {
            var box = ShellContext.VelrilinBoxInstance;
            if (box == null) return;
            box.ConnectionLost -= VelrilinBoxInstance_ConnectionLost;
            box.ConnectionEstablished -= VelrilinBoxInstance_ConnectionEstablished;
            if (!add) return;
            box.ConnectionLost += VelrilinBoxInstance_ConnectionLost;
            box.ConnectionEstablished += VelrilinBoxInstance_ConnectionEstablished;
        }

        private void VelrilinBoxInstance_ConnectionEstablished(object sender, EventArgs e)
        {
            // Invoke runs the change on the UI thread whatever thread raises the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                btnUpdate.IsEnabled = true;
            });
        }

        /// <summary>
        /// Shows the password dialog modally on the UI thread; Invoke waits until it closes, so
        /// btnUpdate_Click continues only after the dialog is done. Exceptions from the dialog are
        /// caught and dropped, and the click carries on.
        /// </summary>
        void OpenPasswordPopUp(CardTerminalModel CT)

        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        this.PassPopUp = new SetTerminalAdminPasswordModal();
                        this.PassPopUp.TerminalModel = CT;
                        PassPopUp.ShowDialog();
                    }
                    catch (Exception)
                    {

                    }
                });
            }
            catch (Exception)
            {
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Takes the current terminal record from the box by CTID; when no record matches,
                // the click ends with a connection error.
                var CTS = ShellContext.VelrilinBoxInstance.GetCardTerminals();
                var CT = CTS.rows.Where(x => x.CTID == this.CardTerminal.CTID).FirstOrDefault();

                if (CT == null)
                    throw new Exception("Connection Error. please try again.");

                // A null, empty or whitespace admin password opens the password dialog before
                // anything is scheduled.
                if (string.IsNullOrWhiteSpace(CT.ADMIN_PASSWORD))
                {
                    this.OpenPasswordPopUp(CT);
                }

                var updateTable = ShellContext.VelrilinBoxInstance.GetAllUpdateInstallingStatus();
                // A null table means there is no earlier entry, so -1 lets any UPDATE_ID match
                // later.
                if (updateTable == null)
                {
                    this.minimumEntryInUpdateTable = -1;
                }
                else
                {
                    // Matches on SHORTNAME and on ADDITIONAL_INFO containing the CTID, and keeps
                    // the entry with the highest UPDATE_ID.
                    var entry = updateTable.Where(x => x.SHORTNAME == this.CardTerminal.SHORTNAME && x.ADDITIONAL_INFO.Contains(this.CardTerminal.CTID)).OrderByDescending(x => x.UPDATE_ID).FirstOrDefault();
                    if (entry != null)
                    {
                        this.minimumEntryInUpdateTable = entry.UPDATE_ID;
                    }
                    else
                    {
                        this.minimumEntryInUpdateTable = -1;
                    }
                }

                this.CardTerminal.check = 1;

                // Only a successful scheduling switches the row to its progress view, sets
                // ShellContext.UpdateSet and starts polling; otherwise a message box is shown and
                // the button stays.
                if (ShellContext.VelrilinBoxInstance.SetUpdateForSpecifiedTime(null, this.CardTerminal))
                {
                    btnUpdate.Visibility = Visibility.Collapsed;
                    grdProgress.Visibility = Visibility.Visible;
                    ShellContext.UpdateSet = true;
                    ShowLoadingBar();
                }
                else
                {
                    MessageBox.Show("Felhner");
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected void OnUpdateStarted()
        {
            this.isUpdating = true;

            if (UpdateStarted != null)
            {
                UpdateStarted();
            }
        }
        protected void OnUpdateFinished()
        {
            this.isUpdating = false;

            if (UpdateFinished != null)
            {
                UpdateFinished();
            }
        }


        private void VelrilinBoxInstance_ConnectionLost(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.btnUpdate.IsEnabled = false;
                Logger.Info(Properties.Resources.LoggingConnectionLost);
            });
        }
        private void ShowLoadingBar()
        {
            btnUpdate.Visibility = Visibility.Collapsed;
            grdProgress.Visibility = Visibility.Visible;

            // UpdateStarted is raised before the timer thread and the polling worker start, so the
            // owner sees the row busy before any progress arrives.
            OnUpdateStarted();

            EndUpdateAfterPeriod();

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += SetUpdateStatusDetails;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerAsync();

        }

        private void EndUpdateAfterPeriod()
        {
            // After 300000 ms, five minutes, the step is forced to 7, which marks the row invalid
            // and, since 7 is not below 6, also ends the polling loop at its next check;
            // UpdateFinished is then raised from this thread.
            this.thread = new Thread(() =>
            {
                Thread.Sleep(300000);
                this.UpdateStepValue = 7;
                OnUpdateFinished();
            });
            this.thread.Start();
        }

        int UpdateStepValue {
            get { return _updateStepValue; }
            // Setting 7 also clears IsValid; every set raises change notices for both properties,
            // also when called from the worker or timer thread.
            set
            {
                _updateStepValue = value;
                if (_updateStepValue == 7)
                    IsValid = false;
                OnPropertyChanged("UpdateStepValue");
                OnPropertyChanged("IsValid");
            }
        }


        /// <summary>
        /// BackgroundWorker raises ProgressChanged on the context of the thread that called
        /// RunWorkerAsync, here the UI thread, so the bar can be set directly; its value is the
        /// step number.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbUpdate.Value = e.ProgressPercentage;

        }

        public string UpdateStatus
        {
            get
            {
                return updateStatus;
            }
            // Empty or whitespace values keep the last status, but a change notice is still
            // raised.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                    updateStatus = value;
                OnPropertyChanged("UpdateStatus");
            }
        }

        bool IsValid {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
                // IsValid is set from the worker and timer threads, so the visuals are changed
                // through the dispatcher; the invalid state shows stkErr, hides the progress grid
                // and recolours the bar.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (isValid)
                    {
                        stkErr.Visibility = Visibility.Collapsed;
                        pbUpdate.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else
                    {
                        stkErr.Visibility = Visibility.Visible;
                        grdProgress.Visibility = Visibility.Collapsed;
                        pbUpdate.Foreground = new SolidColorBrush(Color.FromRgb(178, 10, 48));
                    }
                });
                OnPropertyChanged("IsValid");
            }
        }
        void SetUpdateStatusDetails(object sender, DoWorkEventArgs e)
        {
            int errcount = 0;
            // Polls once a second until the step reaches 6 or more or three polls find no entry;
            // misses are counted over the whole run and a hit does not reset them. With hits at
            // polls 1 and 2 and misses at 3, 4 and 5, the third miss finds errcount 2, sets step 7
            // and the loop ends.
            while (UpdateStepValue < 6 && errcount < 3)
            {
                var updateTable = ShellContext.VelrilinBoxInstance.GetAllUpdateInstallingStatus();
                TiAssist.Core.Connector.VelrilinBox.VelrilinUpdateResponse RES = null;

                // Only entries newer than minimumEntryInUpdateTable count, and the first such
                // entry in table order is used.
                if (updateTable != null)
                    RES = updateTable.Where(x => x.SHORTNAME == this.CardTerminal.SHORTNAME && x.ADDITIONAL_INFO.Contains(this.CardTerminal.CTID) && x.UPDATE_ID > this.minimumEntryInUpdateTable).FirstOrDefault();


                if (RES != null)
                {
                    // A hit first sets IsValid true, so a row marked invalid by an earlier poll
                    // recovers when a later entry no longer holds the error text.
                    IsValid = true;
                    UpdateStatus = RES.UPDATE_STATUS_DESC;
                    UpdateStepValue = (int)RES.UPDATE_STATUS_STEP;
                    // An execution error text containing 20031 marks the row invalid while polling
                    // goes on.
                    if (RES.EXECUTIONERROR.Contains("20031"))
                        IsValid = false;
                }
                else
                {
                    if (errcount == 2)
                    {
                        UpdateStepValue = 7;
                        IsValid = false;
                    }
                    errcount++;
                }

                (sender as BackgroundWorker).ReportProgress(UpdateStepValue);
                System.Threading.Thread.Sleep(1000);
            }
            // Ending by step or by misses stops the five-minute thread so it cannot force step 7
            // later; UpdateFinished is then raised from the worker thread.
            if (thread.IsAlive)
                thread.Abort();
            OnUpdateFinished();
        }

        private void btnSolveProblem_Click(object sender, RoutedEventArgs e)
        {
            var modal = new ModalYesNo(Properties.Resources.CTErrorMessage, "Problem beheben");
            modal.Height = 550;
            // A yes answer resets the row to its starting view with step 0, so the update can be
            // started again.
            if ((bool)modal.ShowDialog()) //Refresh
            {
                IsValid = true;
                grdProgress.Visibility = Visibility.Collapsed;
                btnUpdate.Visibility = Visibility.Visible;
                UpdateStepValue = 0;
            }
        }
    }
}
