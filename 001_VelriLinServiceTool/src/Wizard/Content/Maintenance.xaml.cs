/*
 * Runs the maintenance actions of a wizard page for the current Velrilin box. These are a reboot
 * that is timed until the box reconnects, a certificate refresh and an SNK activation; the last
 * two are each built as a queue of task methods on a new AsyncExecuter.
 * ShellContext.AllowNavigation works as a shared busy flag. The restart, certificate and SNK
 * buttons return early while it is false and clear it before starting, and their finish or failure
 * handlers set it back. Most task methods catch exceptions and report them through task.Failure,
 * while executer events move the progress bar and status text. The page validates only after a
 * reboot has completed.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.utils;
using VelriLin.ServiceTool.Wizard.Base;
using System;
using System.Collections.Generic;
using TiAssist.Core;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using System.Linq.Expressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using TiAssist.Core.Connector;
using System.Diagnostics;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Properties;
using Parent = System.Windows.DependencyObject;

namespace VelriLin.ServiceTool.Wizard.Content
{
    public partial class Maintenance : WizardPage
    {
        #region Properties 

        /// <summary>
        /// Total time the restart bar assumes a reboot takes; btnRestart_Click sets it to 6 * 60 *
        /// 1000 = 360000 ms.
        /// </summary>
        int _restartExpectedMilliseconds;
        public int RestartExpectedMilliseconds
        {
            get { return this._restartExpectedMilliseconds; }
            set
            {
                this._restartExpectedMilliseconds = value;
                OnPropertyChanged("RestartExpectedMilliseconds");
            }
        }
        /// <summary>
        /// Milliseconds since the reboot was requested. The timer refreshes it about once a second,
        /// and on reconnect it is forced to the expected total so the bar shows complete.
        /// </summary>
        int _restartElapsedMilliseconds;
        public int RestartElapsedMilliseconds
        {
            get { return this._restartElapsedMilliseconds; }
            set
            {
                this._restartElapsedMilliseconds = value;
                OnPropertyChanged("RestartElapsedMilliseconds");
            }
        }

        /// <summary>
        /// Step counter for the certificate and SNK runs. The setter writes straight into
        /// pbRestartProgress as well as raising change notification, so setting it touches a UI
        /// control.
        /// </summary>
        int _currentValue;
        public int CurrentValue
        {
            get { return _currentValue; }
            set
            {
                _currentValue = value;
                this.pbRestartProgress.Value = _currentValue;
                OnPropertyChanged("CurrentValue");
            }
        }

        bool _isExecutionFinished = false;
        public Boolean IsExecutionFinished
        {
            get { return this._isExecutionFinished; }
            set
            {
                _isExecutionFinished = value;
                OnPropertyChanged("IsExecutionFinished");
            }
        }

        /// <summary>
        /// Set when a certificate run's executer reports it has finished; nothing on this page
        /// clears it.
        /// </summary>
        bool _isCRLUpdated = false;
        public bool IsCRLUpdated
        {
            get { return _isCRLUpdated; }
            set
            {
                _isCRLUpdated = value;
                OnPropertyChanged("IsCRLUpdated");
            }
        }

        /// <summary>
        /// True from the restart click until the box reconnects, when IsExecutionFinished takes
        /// over.
        /// </summary>
        bool _isExecutionInProgress = false;
        public bool IsExecutionInProgress
        {
            get { return _isExecutionInProgress; }
            set
            {
                _isExecutionInProgress = value;
                OnPropertyChanged("IsExecutionInProgress");
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// The page counts as valid only after a reboot has reconnected; the certificate and SNK
        /// runs do not affect this result.
        /// </summary>
        public override WizardValidationResult GetValidation()
        {
            return new WizardValidationResult(restartFinished, restartFinished);
        }

        /// <summary>
        /// Only logs the drop. The restart ends on reconnection, not here.
        /// </summary>
        private void VelrilinBoxInstance_ConnectionLost(object sender, EventArgs e)
        {
            Logger.Info(Properties.Resources.LoggingConnectionLost);
           
        }

        /// <summary>
        /// Velrilin.Box has been restarted
        /// </summary>
        private void VelrilinBoxInstance_ConnectionEstablished(object sender, EventArgs e)
        {
            // Runs when the box reconnects after a reboot. It fills the bar, marks the restart
            // done (which GetValidation reports) and unlocks the action buttons.
            RestartElapsedMilliseconds = RestartExpectedMilliseconds;
            restartFinished = true;
            IsExecutionInProgress = false;
            IsExecutionFinished = true;
          
            ShellContext.AllowNavigation = true;

            // Stopping the timer first keeps later ticks from overwriting the full value just set.
            // A new timer is created on each restart click.
            timer.Stop();
            timer.Close();
            // Released once the restart is over; the next restart click subscribes again.
            ((VelrilinBox)sender).ConnectionLost -= VelrilinBoxInstance_ConnectionLost;
            ((VelrilinBox)sender).ConnectionEstablished -= VelrilinBoxInstance_ConnectionEstablished;

            Logger.Info(Properties.Resources.LoggingConnectionReestablished);
            // Re-runs validation now that restartFinished is true, so the wizard can move on.
            Validate();
        }
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed time comes from the tick difference; for example, a tick 90 s after
            // startTime gives 90000. System.Timers.Timer without a SynchronizingObject raises this
            // on a thread-pool thread.
            RestartElapsedMilliseconds = Convert.ToInt32(TimeSpan.FromTicks(DateTime.Now.Ticks - startTime.Ticks).TotalMilliseconds);
        }

        public void DoChangePassword()
        {
            // Runs on the UI thread through the dispatcher, because it may open a modal. It asks
            // the box whether its password must be changed first.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    var changePw = ShellContext.VelrilinBoxInstance.NeedsChangePassword();
                    if (changePw)
                    {
                        ShellContext.Shell.Modal.Show(new ChangePassword(), () =>
                        {

                            // After the modal closes, an unset box instance sends the wizard back
                            // to its first page.
                            if (ShellContext.VelrilinBoxInstance == null)
                            {
                                ShellContext.Navigation.Go(0);

                            }

                        }, false);
                    }

                    // Logged whether or not the password dialog was shown. Any error from the box
                    // call is logged instead of thrown.
                    Logger.Info(Properties.Resources.LogginLoginSuccessful);

                } catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            });
        }
        #endregion



        /// <summary>
        /// Set only when the box reconnects after a reboot; GetValidation reads it.
        /// </summary>
        bool restartFinished = false;
        /// <summary>
        /// Shared between two SNK tasks: CheckSNKModelState sets it, and SetVPNModelState reads it
        /// to skip resending. Nothing on this page resets it to false.
        /// </summary>
        bool snkAlreadyActive = false;
        /// <summary>
        /// Captured just before Reboot is sent; Timer_Elapsed measures from it.
        /// </summary>
        DateTime startTime;
        /// <summary>
        /// One-second ticker, created per restart click and closed on reconnect.
        /// </summary>
        System.Timers.Timer timer;
        Thread secondaryThread;
        
        public Maintenance()
        {
             InitializeComponent();
          

        }

        public IAsyncTask CurrentTask { get; set; }
        /// <summary>
        /// Replaced by a new instance at the start of each certificate or SNK run.
        /// </summary>
        private AsyncExecuter _executer;
        public AsyncExecuter Executer
        {
            get { return _executer; }
            set
            {
                this._executer = value;
                this.OnPropertyChanged("Executer");
            }
        }
        /// <summary>
        /// Only re-runs page validation; the message text does not affect it.
        /// </summary>
        private void updateStatus(string msg)
        {
           
                Validate();

        }

        /// <summary>
        /// Goes through the dispatcher so it can be called from any thread and still write the text
        /// block.
        /// </summary>
        private void SetUpdateText(string msg)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.txtUpdateMessage.Text = msg;
            });
        }
        /// <summary>
        /// Records the running task and shows its description, e.g. "Zeit synchronisieren..."
        /// during the third certificate step.
        /// </summary>
        void Executer_TaskStarted(object sender, IAsyncTask e)
        {
            this.CurrentTask = e;

            SetUpdateText(e.Description);
            updateStatus(e.Description);
        }
        /// <summary>
        /// Finish handler for the certificate run: unlocks the buttons and marks IsCRLUpdated.
        /// </summary>
        void Executer_ExecutionFinished(object sender, EventArgs e)
        {
            ShellContext.AllowNavigation = true;
            IsCRLUpdated = true;

            updateStatus("Konfiguration abgeschlossen");
            SetUpdateText("Konfiguration abgeschlossen");

            Logger.Info(Properties.Resources.InfoRestartComplete);
        }

        /// <summary>
        /// Finish handler for the SNK run. It does the same unlock and message as the certificate
        /// run but does not set IsCRLUpdated.
        /// </summary>
        void Executer_SetVPNFinished(object sender, EventArgs e)
        {
            ShellContext.AllowNavigation = true;
            updateStatus("SNK-Konfiguration abgeschlossen...");
            SetUpdateText("SNK-Konfiguration abgeschlossen...");

            Logger.Info("SNK set successfully");
        }

        /// <summary>
        /// SNK failure handler: unlocks the buttons and asks the user to retry. Unlike
        /// Executer_TaskFailed, it makes no attempt to bring the box back online.
        /// </summary>
        void Executer_SetVPNTaskFailed(object sender, IAsyncTask e)
        {
            ShellContext.AllowNavigation = true;
            updateStatus("Fehler bei der Konfiguration. Bitte wiederholen Sie den Vorgang.");
            SetUpdateText("Fehler bei der Konfiguration. Bitte wiederholen Sie den Vorgang.");
            Logger.Error("SNK set unsuccessfully");
        }

        void Executer_TaskFailed(object sender, IAsyncTask e)
        {
            try
            {
                // Certificate run failure. The first step switched the box offline, so this tries
                // up to three times to switch it online again. It pauses 1.5 s after each refused
                // attempt, at most 4.5 s in all. On static-IP setups it then drops the fallback
                // address.
                bool shouldReset = false;
                for(int retries=0;retries < 3;retries++)
                {
                    StoreMessageResponseModel res = ShellContext.VelrilinBoxInstance.SetManagementOnline(VelrilinStates.ENABLE);
                    // A reply that is neither OK nor NOP counts as refused and is retried; either
                    // flag ends the loop.
                    if (!res.OK && !res.NOP)
                    {
                        shouldReset = true;
                        Thread.Sleep(1500);
                    } else
                    {
                        shouldReset = false;
                        break;
                    }
                    
                }
                


                // With DHCP the fallback address is left alone; otherwise it is removed from the
                // configured adapter.
                if (!ShellContext.NetworkIsDhcpEnabled)
                {
                    string fallbackIp = ResourceUtil.GetExp(() => TiAssistCore.FallbackIpAddress);
                    NetworkUtils.RemoveFallbackNetworkAddress(ShellContext.NetworkAdapterName, fallbackIp);
                }
            } catch (Exception ex) { Logger.Error(ex); }

            // Re-enables the buttons so the certificate run can be started again.
            ShellContext.AllowNavigation = true;
            // Shows the failing task's error. updateStatus only re-validates, so the text block
            // keeps that task's description from TaskStarted.
            updateStatus(e.Error.Message);

            
        }

        void Executer_TaskCompleted(object sender, IAsyncTask e)
        {
            // One step per completed task. With Maximum 4 in the certificate run, four completions
            // fill the bar.
            CurrentValue += 1;
        }
        /// <summary>
        /// Last certificate step. It uses the same three-try loop as the failure handler, but a
        /// final refusal marks the task failed.
        /// </summary>
        private void SwitchOnline(IAsyncTask task)
        {
            try
            {
                bool shouldReset = false;
                for (int retries = 0; retries < 3; retries++)
                {
                    StoreMessageResponseModel res = ShellContext.VelrilinBoxInstance.SetManagementOnline(VelrilinStates.ENABLE);
                    if (!res.OK && !res.NOP)
                    {
                        shouldReset = true;
                        Thread.Sleep(1500);
                    }
                    else
                    {
                        shouldReset = false;
                        break;
                    }

                }

                if (shouldReset)
                {
                    Logger.Error(Properties.Resources.ErrSwitchOnline);
                    task.Failure("Die Velrilin-Box konnte nicht in den Online Modues versetzt werden");
                }
                else
                {
                    Logger.Info(Properties.Resources.InfoSwitchOnline);
                }


                try
                {
                    // Fallback removal runs even after a failed switch. Its own error is reported
                    // only if the switch succeeded, so the first failure message stays.
                    this.RemoveFallbackIp(task);
                }
                catch (Exception ex)
                {
                    if (!shouldReset) task.Failure(ex.Message);
                }

            }
            catch (Exception ex)
            {
                // An exception from the box call skips fallback removal and fails the task.
                Logger.Error(ex);
                task.Failure("Die Velrilin-Box konnte nicht in den Online Modues versetzt werden");
            }

        }

        private void RemoveFallbackIp(IAsyncTask task)
        {
            // DHCP setups are skipped. Exceptions from the removal are not caught here and reach
            // the caller.
            if (!ShellContext.NetworkIsDhcpEnabled)
            {
                string fallbackIp = ResourceUtil.GetExp(() => TiAssistCore.FallbackIpAddress);
                NetworkUtils.RemoveFallbackNetworkAddress(ShellContext.NetworkAdapterName, fallbackIp);
            }
        }
        private void SetVelrilinBoxTme(IAsyncTask task)
        {
            try
            {
                // A non-OK reply and a thrown error both fail the task with the same message.
                StoreMessageResponseModel res = ShellContext.VelrilinBoxInstance.SyncClock();
                if (!res.OK)
                {
                    Logger.Error(Properties.Resources.ErrClock);
                    task.Failure("Fehler beim Synchronisieren mit dem Zeitserver");
                }
                else
                {
                    Logger.Info(Properties.Resources.InfoClockSucc);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                task.Failure("Fehler beim Synchronisieren mit dem Zeitserver");
            }

        }

        private void ImportCertificates(IAsyncTask task)
        {
            try
            {
                // TSL goes first. The CRL is uploaded only if that left the task successful,
                // because UpdateTSLCertificate signals failure through the task rather than by
                // throwing.
                UpdateTSLCertificate(task);

                if (task.IsSuccessfull)
                {
                    UpdateCRLCertificate(task);
                    Logger.Info(Properties.Resources.LoggingImpCert);
                }
                else
                {
                    Logger.Error(Properties.Resources.ErrImpCErt);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either upload become the task's failure message.
                task.Failure(ex.Message);
            }
        }

        private void UpdateTSLCertificate(IAsyncTask task)
        {
            string source = GetTSLCertificateUri();
            // A non-OK upload reply marks the task failed. Exceptions pass up to
            // ImportCertificates.
            UploadResponseModel res = ShellContext.VelrilinBoxInstance.UploadTSL(source);
            if (!res.OK)
                task.Failure("Fehler beim aktualisieren des TSL-Zertifikats");
        }

        private void UpdateCRLCertificate(IAsyncTask task)
        {
            string source = GetCRLCertificateUri();
            UploadResponseModel res = ShellContext.VelrilinBoxInstance.UploadCRL(source);
            if (!res.OK)
                task.Failure("Fehler beim aktualisieren des CRL-Zertifikats");
        }

        private string GetCRLCertificateUri()
        {
            // Test mode reads the test CRL source, otherwise the production one;
            // GetTSLCertificateUri makes the same choice for TSL.
            if (ShellContext.IsTestmode)
                return ResourceUtil.GetExp(() => TiAssistCore.CrlFileSource);
            else
                return ResourceUtil.GetExp(() => TiAssistCore.CrlFileSourceProduction);
        }

        private string GetTSLCertificateUri()
        {
            if (ShellContext.IsTestmode)
                return ResourceUtil.GetExp(() => TiAssistCore.TslFileSource);
            else
                return ResourceUtil.GetExp(() => TiAssistCore.TslFileSourceProduction);
        }

        private void CheckSNKModelState(IAsyncTask task)
        {
            try
            {
                // Looks for the entry whose ID is "snk" in any letter case and stops at the first
                // match.
                SNKModelList = ShellContext.VelrilinBoxInstance.GetSNKActiveModels();
                Logger.Info("Checking model State");
                for(int i=0;i < SNKModelList.Count; i++) {
                    if (SNKModelList[i].ID.ToLower() == "snk"){
                        Logger.Info("Found SNK");
                        if (SNKModelList[i].ACTIVE)
                        {
                            snkAlreadyActive = true;
                        }
                        break;
                    }
                }
                Logger.Info("Leaving Found SNK");
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the run continues and SetVPNModelState sees
                // snkAlreadyActive unchanged.
                Logger.Error(ex);
            }
        }
        private void SetVPNModelState(IAsyncTask task)
        {
            try
            {
                Logger.Info("Checking if SNK already Set");
                // Skipped when the check found SNK already active.
                if (!snkAlreadyActive)
                {
                    Logger.Info("Getting SNk Settings");
                    VPNModel m = ShellContext.VelrilinBoxInstance.GetVPNModel();
                    Logger.Info("Got SNk Settings");
                    // Sets the first "snk" entry in the fetched model to active. If none matches,
                    // the model is sent back unchanged.
                    for (int i = 0; i < m.ANLW_AKTIVE_BESTANDSNETZE.Count; i++)
                    {
                        if (m.ANLW_AKTIVE_BESTANDSNETZE[i].ID.ToLower() == "snk")
                        {
                            m.ANLW_AKTIVE_BESTANDSNETZE[i].ACTIVE = true;
                            Logger.Info("Set SNk Setting internally to active");
                            break;
                        }
                    }
                    Logger.Info("Sending Settings");
                    // A non-OK reply from the box fails the task.
                    if (!ShellContext.VelrilinBoxInstance.SetVPNState(m).OK)
                    {
                        Logger.Error("SNK send failed");
                        task.Failure("Task Failed");
                    } else
                    {
                        Logger.Info("SNK set succsessfully");
                    }

                }
                else
                {
                    Logger.Info("SNK already set, skipping this step");
                }

            } catch(Exception e)
            {
                task.Failure("Couldn't set SNK");
                Logger.Error(e);
            }
        }
        private void RunCMDLine(IAsyncTask task)
        {
            try
            {
                Logger.Info("Begin CMD");
                // Any exception from setting the VPN route fails the task.
                ShellContext.VelrilinBoxInstance.SetRoutingPathForVPN();
            } catch (Exception e)
            {
                task.Failure("Couldn't set SNK");
                Logger.Error(e);
            }
        }

        private void TestConfig(IAsyncTask task)
        {
            try
            {
                // The dialog is built and shown on the UI thread through the dispatcher. Answering
                // no leaves the task successful; yes opens the test URL.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ModalYesNo yesNo = new ModalYesNo(VelriLin.ServiceTool.Properties.Resources.TestSnkVPNConnection);
                    bool? result = yesNo.ShowDialog();
                    if ((bool)result == false) return;

                    Process.Start(VelriLin.ServiceTool.Properties.Resources.TestSNKUrl);
                });

            } catch (Exception e) {
                task.Failure("Couldn't set SNK");
                Logger.Error(e);
            }
        }
        private void SwitchOffline(IAsyncTask task)
        {
            // First certificate step; NOP counts as success, like OK. Exceptions are not caught
            // here.
            StoreMessageResponseModel res = ShellContext.VelrilinBoxInstance.SetManagementOnline(VelrilinStates.DISABLE);
            if (!res.OK && !res.NOP)
            {
                Logger.Error(Properties.Resources.ErrorSwitcgOffline);
                task.Failure("Die Velrilin-Box konnte nicht in den Offline Modues versetzt werden");
            }
            else
            {
                Logger.Info(Properties.Resources.LoggingSwitchOffLine);
            }

        }

        private void btnRestart_Click(object sender, MouseButtonEventArgs e)
        {
            // The busy guard shared with the other action buttons.
            if (!ShellContext.AllowNavigation) return;
            ShellContext.AllowNavigation = false;
            // 0 selects the timed restart bar.
            ShowAppropiateProgressBar(0);
            RestartExpectedMilliseconds = 6 * 60 * 1000;
            RestartElapsedMilliseconds = 0;
            this.pbRestartProgress2.DataContext = this;

            timer = new System.Timers.Timer();
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            timer.Interval = 1000;
            timer.Start();

            // Subscribed before Reboot so the reconnect event cannot be missed; the
            // ConnectionEstablished handler detaches both.
            ShellContext.VelrilinBoxInstance.ConnectionLost += VelrilinBoxInstance_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished += VelrilinBoxInstance_ConnectionEstablished;
            startTime = System.DateTime.Now;
            IsExecutionInProgress = true;
            Validate();
            ShellContext.VelrilinBoxInstance.Reboot();
        }

        private void btnUpdateCRL_Click(object sender, MouseButtonEventArgs e)
        {
            if (!ShellContext.AllowNavigation) return;

            ShellContext.AllowNavigation = false;
            // 1 selects the step bar; Minimum 0 and Maximum 4 match the four queued tasks.
            ShowAppropiateProgressBar(1);
            Executer = new AsyncExecuter();
            this.pbRestartProgress.DataContext = Executer;
            this.pbRestartProgress.Minimum = 0;
            this.pbRestartProgress.Maximum = 4;
            this.CurrentValue = 0;

            // Queued in the order offline, certificates, clock, online, with SwitchOnline last so
            // the box returns online after the uploads.
            Executer.addTask("Offline Modus setzen...", SwitchOffline);
            Executer.addTask("Zertifikate einspielen...", ImportCertificates);
            Executer.addTask("Zeit synchronisieren...", SetVelrilinBoxTme);
            Executer.addTask("Online Modus setzen...", SwitchOnline);

            // Handlers are attached to the new executer before execute is called.
            Executer.TaskStarted += new EventHandler<IAsyncTask>(Executer_TaskStarted);
            Executer.TaskCompleted += new EventHandler<IAsyncTask>(Executer_TaskCompleted);
            Executer.TaskFailed += new EventHandler<IAsyncTask>(Executer_TaskFailed);
            Executer.ExecutionFinished += new EventHandler(Executer_ExecutionFinished);
            Executer.execute();
        }

        /// <summary>
        /// 0, the default, shows the restart bar; any other value shows the step bar.
        /// </summary>
        private void ShowAppropiateProgressBar(int pb = 0)
        {
            if (pb == 0)
            {
                this.pbRestartProgress.Visibility = System.Windows.Visibility.Collapsed;
                this.pbRestartProgress2.Visibility = System.Windows.Visibility.Visible;
            } else
            {
                this.pbRestartProgress.Visibility = System.Windows.Visibility.Visible;
                this.pbRestartProgress2.Visibility = System.Windows.Visibility.Collapsed;
            }
            OnPropertyChanged("ShowAppropiateProgressBar");
        }

        private List<SNKActiveModel> SNKModelList;

        private void btnActivateSNK_Click(object sender, MouseButtonEventArgs e)
        {
            if (!ShellContext.AllowNavigation) return;

            ModalYesNo yesNo = new ModalYesNo();
            bool? requestresult = yesNo.ShowDialog();
            // Answering no returns before the busy flag is cleared, so the buttons stay usable.
            if (requestresult.Value == false) return;

            ShellContext.AllowNavigation = false;
            ShowAppropiateProgressBar(1);
            Executer = new AsyncExecuter();
            this.pbRestartProgress.DataContext = Executer;
            this.CurrentValue = 0;

            // CheckSNKModelState is queued before SetVPNModelState because it sets the
            // snkAlreadyActive flag that step reads.
            Executer.addTask("Prüfe Konnektor-Konfiguration...", CheckSNKModelState);
            Executer.addTask("Aktiviere SNK-Anbindung im Konnektor...", SetVPNModelState);
            Executer.addTask("Setze lokale Netzwerkroute...", RunCMDLine);
            Executer.addTask("Prüfe Anbindung...", TestConfig);

            Executer.TaskStarted += new EventHandler<IAsyncTask>(Executer_TaskStarted);
            Executer.TaskCompleted += new EventHandler<IAsyncTask>(Executer_TaskCompleted);
            // SNK-specific failure and finish handlers; the started and completed handlers are
            // shared with the certificate run.
            Executer.TaskFailed += new EventHandler<IAsyncTask>(Executer_SetVPNTaskFailed);
            Executer.ExecutionFinished += new EventHandler(Executer_SetVPNFinished);
            Executer.execute();
        }

        private void btnChangePassword_Click(object sender, MouseButtonEventArgs e)
        {
            // Opens the password dialog with no close callback and without checking the busy flag.
            ShellContext.Shell.Modal.Show(new ChangePassword(), null, false);
        }
    }
}
