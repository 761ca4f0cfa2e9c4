/*
 * Checks a box's settings and then installs a firmware update on it, following the install until
 * the box comes back with the target version. The constructor runs DoStuffAsync in the background;
 * it finds the newest offered update and, for boxes on major version 1, runs the LAN,
 * client-system and KT checks. A click on the update button either shows an error modal naming the
 * failed checks, or starts the update, optionally after a reboot. When no newer update was
 * offered, the firmware archive is first downloaded, unpacked and uploaded to the box. A
 * background worker then polls the install status, and the connection handlers keep polling while
 * the box restarts. UpdateStep, UpdateStatus, IsValid and the error flags are the state shared
 * across these threads.
 */
using FontAwesome.WPF;
using TiAssist.Core.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using TiAssist.Core.Model;
using VelriLin.ServiceTool.Shell;
using static TiAssist.Core.Connector.VelrilinBox;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Wizard.Base;
using VelriLin.ServiceTool.Modal.Content;
using System.Windows.Media;

namespace VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages
{
    /// <summary>
    /// Interaktionslogik für UpdateWizardUpdateBoxPage.xaml
    /// </summary>
    public partial class UpdateWizardUpdateBoxPage : WizardPage, INotifyPropertyChanged
    {

        /// <summary>
        /// Each flag is set by one check below; if any is true, btnUpdate_Click blocks the update
        /// and passes all of them to the error modal.
        /// </summary>
        private bool routesErr, DHCPErr, TCLErr, KTErr;
        /// <summary>
        /// The version the box must report after its restart for UpdateStatus_ConnectionEstablished
        /// to count the update as installed; it is set from BoxUpdateInfo or from the fixed
        /// fallback in RefreshDownloadDate.
        /// </summary>
        string targetVersion = string.Empty;
        /// <summary>
        /// True when the lookup found no newer update or failed; DoUpdate then downloads and
        /// uploads the firmware itself before scheduling the install.
        /// </summary>
        bool needsManualUpload = false;
        public bool isUpdating = false;
        /// <summary>
        /// Starts true and is set false only when the install fails; OnUpdateFinished and the
        /// delayed-error thread both read it.
        /// </summary>
        private bool isValid = true;

        private AsyncExecuter Executer { get; set; }

        /// <summary>
        /// Work starts as soon as the page is built; the loading panel stays up until
        /// DoStuffAsync's finally block swaps it for the info panel.
        /// </summary>
        public UpdateWizardUpdateBoxPage()
        {
            InitializeComponent();
            this.DataContext = this;

            Executer = new AsyncExecuter();
            Executer.addTask(new AsyncTask<object>("Do Stuff", DoStuffAsync));
            Executer.execute();
        }

        /// <summary>
        /// Runs on the executer's task, off the UI thread, so every control access is marshalled
        /// through the dispatcher. The finally block always reveals the info panel, even when the
        /// lookup or checks throw.
        /// </summary>
        public void DoStuffAsync(IAsyncTask asyncTask)
        {
            try
            {
                RefreshDownloadDate();

                // RefreshDownloadDate sets this flag inside a synchronous Dispatcher.Invoke, so it
                // is already set here; the checks must run after the lookup, not before.
                if (DoExitScenarioCheck)
                {
                    DoLanSettingsCheck();
                    DoKTNameCheck();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    stkLoading.Visibility = System.Windows.Visibility.Hidden;
                    stkInfo.Visibility = System.Windows.Visibility.Visible;
                }));
            }

        }

        /// <summary>
        /// 0 until an update begins; read and written from the worker, the download thread and the
        /// connection handlers through UpdateStep.
        /// </summary>
        private long updateStep = 0;

        /// <summary>
        /// Finds the update to install and fills both version labels. It goes to the fallback path
        /// whenever no newer update is found or anything throws, and it sets DoExitScenarioCheck
        /// for version-1 boxes.
        /// </summary>
        private void RefreshDownloadDate()
        {
            List<UpdateResponse> v3Updates = null;

            try
            {
                int retryCount = 0;
                int maxRetries = 3;

                // Tries at most three times and stops at the first non-null answer. For example
                // null, null, list makes three calls; three nulls leave v3Updates null and lead to
                // manual upload.
                while (retryCount < maxRetries && v3Updates == null)
                {
                    ShellContext.VelrilinBoxInstance.RefreshDownloadData();
                    v3Updates = ShellContext.VelrilinBoxInstance.GetUpdateInfo();

                    retryCount++;
                }

                if (v3Updates != null)
                {

                    // Only entries flagged IS_NEWER are considered; if none are left, the code
                    // falls through to the manual-upload path.
                    var v3UpdateList = v3Updates.Where(x => x.IS_NEWER).ToList();

                    if (v3UpdateList.Count > 0)
                    {
                        GetHighestVersionUpdate(v3UpdateList);

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            lblCWVersion.Text = BoxUpdateInfo.FW_VERSION_CURRENT;

                            // The major version is the text before the first dot: "1.5.0" gives
                            // "1" and enables the checks, while "2.0.1" does not.
                            if (BoxUpdateInfo.FW_VERSION_CURRENT.Split('.')[0] == "1")
                                DoExitScenarioCheck = true;

                            lblFWVersion.Text = BoxUpdateInfo.FW_VERSION;
                            targetVersion = BoxUpdateInfo.FW_VERSION;
                        }));

                        // Returning here skips setting needsManualUpload, so the finally block
                        // below leaves the labels just written untouched.
                        return;
                    }
                }

                needsManualUpload = true;

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                v3Updates = null;
                needsManualUpload = true;

            }
            finally
            {
                // Runs both after an empty result and after an exception: it shows the box's
                // current version from the info service and the fixed fallback target.
                if (needsManualUpload)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        lblCWVersion.Text = ShellContext.VelrilinBoxInstance.GetInfoServiceDetails();
                        lblFWVersion.Text = "4.2.12";
                        targetVersion = "4.2.12";
                    }));
                }
            }
        }
    
        /// <summary>
        /// Chooses the entry with the numerically highest dotted FW_VERSION and publishes it. The
        /// first entry is taken as the start; each later one replaces it only if it compares
        /// higher, so among equal versions the earliest wins. An empty list leaves the result null.
        /// </summary>
        private void GetHighestVersionUpdate(List<UpdateResponse> updateList)
        {
            UpdateResponse highestUpdate = null;

            foreach (UpdateResponse update in updateList)
            {
                if (highestUpdate == null)
                {
                    highestUpdate = update;
                }
                else
                {
                    string[] highestParts = highestUpdate.FW_VERSION.Split('.');
                    string[] updateParts = update.FW_VERSION.Split('.');

                    int minLength = 0;
                    if (highestParts.Length < updateParts.Length)
                    {
                        minLength = highestParts.Length;
                    }
                    else
                    {
                        minLength = updateParts.Length;
                    }

                    for (int i = 0; i < minLength; i++)
                    {
                        // Parts are compared as integers, not strings: "4.2.9" against "4.2.12" is
                        // equal on 4 and 2, then 9 < 12, so 4.2.12 wins.
                        if (int.Parse(highestParts[i]) < int.Parse(updateParts[i]))
                        {
                            highestUpdate = update;
                            break;
                        }
                        else if (int.Parse(highestParts[i]) > int.Parse(updateParts[i]))
                        {
                            break;
                        }
                        else if (i == minLength - 1 && updateParts.Length > highestParts.Length)
                        {
                            // When all shared parts are equal, the longer version wins: "4.2"
                            // against "4.2.1" picks 4.2.1.
                            highestUpdate = update;
                        }
                    }
                }
            }

            // Stored on ShellContext as well as in BoxUpdateInfo, which is what DoActualUpdate
            // sends to the box.
            ShellContext.VelrilinBoxUWUpdate = highestUpdate;
            BoxUpdateInfo = ShellContext.VelrilinBoxUWUpdate;
        }

        /// <summary>
        /// This declaration hides the base page's event of the same name; UpdateStep, UpdateStatus
        /// and IsValid notify through this one by way of OnPropertyChanged below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public delegate void UpdateStartedHandler();
        /// <summary>
        /// Raised by SetUiForUpdate, which can run more than once for one update (reboot path,
        /// manual download, then scheduling).
        /// </summary>
        public event UpdateStartedHandler UpdateStarted;
        public delegate void UpdateFinishedHandler();
        public event UpdateFinishedHandler UpdateFinished;

        protected void OnUpdateStarted()
        {
            if (UpdateStarted != null)
                UpdateStarted();
        }

        /// <summary>
        /// Called on success and on failure alike, often from a background thread. The success view
        /// and the enabled Next button appear only while IsValid is true, so UpdateFinished
        /// subscribers cannot assume a successful install.
        /// </summary>
        protected void OnUpdateFinished()
        {
            // The update is over, so the page stops following the box's connection.
            ShellContext.VelrilinBoxInstance.ConnectionLost -= UpdateStatus_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished -= UpdateStatus_ConnectionEstablished;

            if (IsValid)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    imgSpinnerIP.Visibility = System.Windows.Visibility.Collapsed;
                    stkWarning.Visibility = System.Windows.Visibility.Hidden;
                    grdVersions.Visibility = System.Windows.Visibility.Hidden;
                    imgCheck.Visibility = System.Windows.Visibility.Visible;
                    btnNext.IsEnabled = true;
                }));

            if (UpdateFinished != null)
                UpdateFinished();
        }

        /// <summary>
        /// The update the box is told to install; only GetHighestVersionUpdate sets it.
        /// </summary>
        UpdateResponse BoxUpdateInfo { get; set; }

        /// <summary>
        /// Set from worker threads, so the progress-bar colour change is marshalled to the UI
        /// thread: green while valid, red once the install has failed.
        /// </summary>
        bool IsValid
        {
            get { return isValid; }
            set
            {
                isValid = value;

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (isValid)
                    {
                        pbUpdate.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    else
                    {
                        pbUpdate.Foreground = new SolidColorBrush(Color.FromRgb(178, 10, 48));
                    }

                }));
                
                OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Progress value: 1 reboot, 2 download, 3 import, box step plus extraStepOffset while
        /// installing, 9 after the connection drops, 10 on success.
        /// </summary>
        public long UpdateStep
        {
            get { return updateStep; }
            set
            {
                updateStep = value;
                OnPropertyChanged("UpdateStep");
            }
        }
        private long currentStep = -1;

        #region ErrorChecking

        private void DoKTNameCheck()
        {
            // True when the box reports invalid KT names.
            KTErr = ShellContext.VelrilinBoxInstance.AreKTNamesInvalid();
        }

        bool SISVPNErr = false;
        private void DoSISVPNCheck()
        {
            // The flag is the inverse of the box's IsSISVpnValid answer.
            SISVPNErr = !ShellContext.VelrilinBoxInstance.IsSISVpnValid();
        }

        /// <summary>
        /// Set by RefreshDownloadDate when the current firmware's major version is "1"; without it
        /// no settings check runs and their flags stay false.
        /// </summary>
        bool DoExitScenarioCheck = false;

        /// <summary>
        /// Three independent checks, each in its own try; a failing box call clears that flag
        /// instead of blocking the update.
        /// </summary>
        private void DoLanSettingsCheck()
        {
            try
            {
                routesErr = ShellContext.VelrilinBoxInstance.CheckIfIntranetSettingsExist();
            }
            catch (Exception)
            {
                routesErr = false;
            }

            try
            {
                LanWanSettings model = ShellContext.VelrilinBoxInstance.GetLanWanSettings();

                string[] wanIp = model.ANLW_WAN_IP_ADDRESS.Split('.');
                string[] lanIp = model.ANLW_LAN_IP_ADDRESS.Split('.');

                // The WAN address takes precedence; the LAN address is used only when the WAN
                // address does not split into four parts, and if neither does the DHCP check
                // fails.
                if (wanIp.Length == 4)
                {
                    DHCPErr = !CheckIpRange(wanIp);
                }
                else if (lanIp.Length == 4)
                {
                    DHCPErr = !CheckIpRange(lanIp);
                }
                else
                {
                    DHCPErr = true;
                }
            }
            catch (Exception)
            {
                DHCPErr = false;
            }

            try
            {
                ClientsystemModel model = ShellContext.VelrilinBoxInstance.GetClientSystems();

                // Only certificate mode set as mandatory counts as an error; any other combination
                // leaves TCLErr unchanged.
                if (model.ANCL_CAUT_MODE == "CERTIFICATE" && model.ANCL_CAUT_MANDATORY == "ENABLE")
                    TCLErr = true;
            }
            catch (Exception)
            {

                TCLErr = false;
            }
        }

        private bool CheckIpRange(string[] ip)
        {
            if (ip[0] == "10")
            {
                for (int i = 1; i < ip.Length; i++)
                    if (int.Parse(ip[i]) < 0 || int.Parse(ip[i]) > 255)
                        return false;

                return true;
            }

            if (ip[0] == "172")
            {
                if (int.Parse(ip[1]) < 16 || int.Parse(ip[1]) > 31)
                    return false;

                if (int.Parse(ip[2]) < 0 || int.Parse(ip[2]) > 255)
                    return false;

                if (int.Parse(ip[3]) < 0 || int.Parse(ip[3]) > 255)
                    return false;

                return true;
            }

            if (ip[0] == "192")
            {
                if (int.Parse(ip[1]) != 168)
                    return false;

                if (int.Parse(ip[2]) < 0 || int.Parse(ip[2]) > 255)
                    return false;

                if (int.Parse(ip[3]) < 0 || int.Parse(ip[3]) > 255)
                    return false;

                return true;

            }

            return true;
        }

        #endregion

        #region UpdateMethods

        /// <summary>
        /// All five flags must be false to proceed. Otherwise the box reports home, a modal lists
        /// the failures, and the update button stays disabled for the rest of this page's life.
        /// NeedsRestartBeforeUpdate chooses the reboot path, which reaches DoUpdate once the
        /// connection comes back.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!DHCPErr && !routesErr && !TCLErr && !KTErr && !SISVPNErr)
            {
                if (Settings.Default.NeedsRestartBeforeUpdate)
                    DoReboot();
                else
                    DoUpdate();
            }
            else
            {
                ShellContext.VelrilinBoxInstance.SendInfoBackHomeForExitScenario();

                ShellContext.Shell.Modal.Show(new ModalConnectorUpdateError(routesErr, DHCPErr, TCLErr, KTErr, SISVPNErr));
                btnUpdate.IsEnabled = false;
            }
        }

        /// <summary>
        /// The delayed-error thread; UpdateStatus_ConnectionLost starts it only when none is alive,
        /// and UpdateStatus_ConnectionEstablished aborts it.
        /// </summary>
        Thread thread;
        /// <summary>
        /// Set once the box drops off during the install, so a later polling exception is read as
        /// the expected restart and not as a failure.
        /// </summary>
        bool lostConectionWhileUpdating = false;

        /// <summary>
        /// Waits RestartErrorDelay minutes (a setting of 5 sleeps 300000 ms), then shows the error
        /// modal and reports home, but only if IsValid is still true; an install already marked
        /// failed suppresses it.
        /// </summary>
        private void EndUpdateAfterPeriod()
        {
            try
            {
                thread = new Thread(() =>
               {
                   Logger.Info("SECONDARY THREAD START:::::::::::::::::::" + DateTime.Now);
                   Thread.Sleep(Settings.Default.RestartErrorDelay * 60 * 1000);
                   Logger.Info("SECONDARY THREAD SHOW:::::::::::::::::::" + DateTime.Now);
                   if (IsValid)
                       Application.Current.Dispatcher.Invoke(new Action(() =>
                       {
                             ShellContext.VelrilinBoxInstance.SendInfoBackHomeAfterFileSystemError();
                           
                             ShellContext.Shell.Modal.Show(new UpdateErrorWithPicModal());
                       }));
               });

                thread.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Schedules the install with a null time. On success it starts status polling, otherwise
        /// it shows the failure modal. Callers invoke it on the UI thread because it touches
        /// controls.
        /// </summary>
        private void DoActualUpdate()
        {
            if(ShellContext.VelrilinBoxInstance.SetUpdateForSpecifiedTime(BoxUpdateInfo, null))
            {
                SetUpdateStatusTimer();
            }
            else
                ShellContext.Shell.Modal.Show(new ModalMessage(VelriLin.ServiceTool.Properties.Resources.UpdateFailed));
        }


        private void Restart_ConnectionLost(object sender, EventArgs e)
        {
            Logger.Info(VelriLin.ServiceTool.Properties.Resources.LoggingConnectionLost);
        }

        /// <summary>
        /// Subscribes the restart handlers before calling Reboot, so the reconnection after the
        /// reboot continues into DoUpdate.
        /// </summary>
        private void DoReboot()
        {
            ShellContext.Shell.Modal.Show(new ModalMessage(VelriLin.ServiceTool.Properties.Resources.UpdateSet, VelriLin.ServiceTool.Properties.Resources.UpdateSetTitle, string.Empty));

            SetUiForUpdate();
            UpdateStep = 1;
            UpdateStatus = "Starte Konnektor neu...";

            ShellContext.VelrilinBoxInstance.ConnectionLost += Restart_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished += Restart_ConnectionEstablished;

            ShellContext.VelrilinBoxInstance.Reboot();
        }

        /// <summary>
        /// The handlers are removed before DoUpdate, so later reconnects during the install reach
        /// only the UpdateStatus handlers.
        /// </summary>
        private void Restart_ConnectionEstablished(object sender, EventArgs e)
        {
            Logger.Info(VelriLin.ServiceTool.Properties.Resources.LoggingConnectionReestablished);

            //remove handler
            ShellContext.VelrilinBoxInstance.ConnectionLost -= Restart_ConnectionLost;
            ShellContext.VelrilinBoxInstance.ConnectionEstablished -= Restart_ConnectionEstablished;

            DoUpdate();
        }

        /// <summary>
        /// Marshalled to the UI thread because it is called both from the click and from a
        /// connection event. In the manual path, DoActualUpdate runs later from
        /// client_DownloadFileCompleted; any exception here is only logged.
        /// </summary>
        private void DoUpdate()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (needsManualUpload)
                    {
                        SetUiForUpdate();
                        startDownload();
                    }
                    else
                    {
                        DoActualUpdate();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }));
        }

        /// <summary>
        /// The thread only starts the asynchronous download into archiveName; the WebClient
        /// callbacks below drive every later step.
        /// </summary>
        private void startDownload()
        {
            Thread downloadThread = new Thread(new ThreadStart(() =>
            {
                UpdateStep = 2;
                WebClient client = new WebClient();
                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri("http://rollout.example/tiassist/connector/updates/4212/firmware.zip"), archiveName);
            }));
            downloadThread.Start();
        }

        /// <summary>
        /// Sizes are shown in whole megabytes, truncated: 52428800 of 104857600 bytes shows 50 and
        /// 100.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    var bytesIn = double.Parse(e.BytesReceived.ToString());
                    var totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                    var percentage = bytesIn / totalBytes * 100;

                    UpdateStatus = string.Format("Lade Firmware ({0}MB von {1}MB)", Math.Truncate(e.BytesReceived / Math.Pow(1024, 2)), Math.Truncate(e.TotalBytesToReceive / Math.Pow(1024, 2)));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Disposes the client and turns a cancelled or failed download into the failure modal.
        /// After uploading, it reads the update info again so BoxUpdateInfo points at the uploaded
        /// firmware; that list is passed unfiltered, without the IS_NEWER filter. It then schedules
        /// the install on the UI thread.
        /// </summary>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            try
            {
                if (e.Cancelled || e.Error != null)
                    throw e.Error ?? new OperationCanceledException();

                DoUpload();
                GetHighestVersionUpdate(ShellContext.VelrilinBoxInstance.GetUpdateInfo());

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DoActualUpdate();
                }));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ShellContext.Shell.Modal.Show(new ModalMessage(VelriLin.ServiceTool.Properties.Resources.UpdateFailed));
                }));
            }
        }


        //Path to the files which will be uploaded to the connector
        string archiveName = Directory.GetCurrentDirectory() + "\\firmware.zip";
        string destinationFolder = Directory.GetCurrentDirectory() + "\\Firmware";

        /// <summary>
        /// DoUpload sends these two paths, so they must match the file names inside the downloaded
        /// archive after extraction.
        /// </summary>
        string sigFile = Directory.GetCurrentDirectory() + "\\Firmware" + "\\konnektor_update-v4.2.12-2d82af41576e3eabff0e181c_OPB.sig";
        string zipFile = Directory.GetCurrentDirectory() + "\\Firmware" + "\\konnektor_update-v4.2.12-2d82af41576e3eabff0e181c_OPB.zip";
        void DoUnarchive()
        {
            ZipFile.ExtractToDirectory(archiveName, destinationFolder);
        }

        /// <summary>
        /// Shows step 3, extracts the archive, then uploads the signature before the zip; a
        /// response that is not OK throws. Errors are logged and rethrown to
        /// client_DownloadFileCompleted, and the finally block removes the archive and the
        /// extracted folder in every case.
        /// </summary>
        void DoUpload()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateStep = 3;
                    UpdateStatus = "Importiere Firmware...";
                }));

                // Leftovers from an earlier run are removed first, because
                // ZipFile.ExtractToDirectory throws when a target file already exists.
                if (File.Exists(sigFile) || File.Exists(zipFile))
                    Directory.Delete(destinationFolder, true);




                DoUnarchive();
                UploadResponseModel sig = ShellContext.VelrilinBoxInstance.UploadUpdate(sigFile);

                if (!sig.OK)
                    throw new Exception("Error in sig file");

                UploadResponseModel zip = ShellContext.VelrilinBoxInstance.UploadUpdate(zipFile);

                if (!zip.OK)
                    throw new Exception("Error in zip file");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
            finally
            {
                if (File.Exists(archiveName))
                    File.Delete(archiveName);

                if (Directory.Exists(destinationFolder))
                    Directory.Delete(destinationFolder, true);
            }

        }

        /// <summary>
        /// Copies the handler to a local so that an unsubscribe between the null check and the call
        /// cannot leave it null.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region UpdateStatus

        /// <summary>
        /// Blocks wizard navigation and swaps the version view for the progress view; it runs on
        /// the UI thread because it sets control visibility.
        /// </summary>
        private void SetUiForUpdate()
        {
            ShellContext.AllowNavigation = false;

            OnUpdateStarted();

            btnUpdate.Visibility = Visibility.Hidden;
            grdVersions.Visibility = Visibility.Hidden;

            stpUpdate.Visibility = Visibility.Visible;
            stkWarning.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Starts the polling worker and then subscribes to connection events, both only after the
        /// box has accepted the scheduled install.
        /// </summary>
        private void SetUpdateStatusTimer()
        {

            try
            {
                SetUiForUpdate();

                BackgroundWorker _worker = new BackgroundWorker();
                _worker.WorkerReportsProgress = true;
                _worker.DoWork += SetUpdateStatusDetails;
                _worker.RunWorkerAsync();

                ShellContext.VelrilinBoxInstance.ConnectionLost += UpdateStatus_ConnectionLost;
                ShellContext.VelrilinBoxInstance.ConnectionEstablished += UpdateStatus_ConnectionEstablished;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Polls the box once per second and adds extraStepOffset to its step, so box step 4 shows
        /// as 7. The loop ends when UpdateStep reaches 9, either when the box reports step 6 or
        /// higher or when UpdateStatus_ConnectionLost sets 9. Box step 7 marks the install failed.
        /// An exception counts as a failure only if the connection had not been lost, since a
        /// restart is expected.
        /// </summary>
        private void SetUpdateStatusDetails(object sender, DoWorkEventArgs e)
        {
            try
            {
                while (UpdateStep < 9)
                {
                    VelrilinUpdateResponse model = ShellContext.VelrilinBoxInstance.UpdateInstallingStatus();
                    if (model != null)
                    {
                        UpdateStep = model.UPDATE_STATUS_STEP + extraStepOffset;
                        UpdateStatus = model.UPDATE_STATUS_DESC;

                        if (model.UPDATE_STATUS_STEP == 7)
                        {
                            IsValid = false;

                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                Logger.Info("SHOWIN MESSAGE BOX");
                                ShellContext.Shell.Modal.Show(new ModalMessage(VelriLin.ServiceTool.Properties.Resources.UpdateErrorModalText, VelriLin.ServiceTool.Properties.Resources.UpdateErrorModalTitle, string.Empty));
                            }));

                            OnUpdateFinished();
                        }
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {

                Logger.Error(ex);
                if (!lostConectionWhileUpdating)
                {
                    IsValid = false;
                    OnUpdateFinished();
                }
            }
        }

        /// <summary>
        /// Shifts box-reported steps past the page's own steps 1 to 3.
        /// </summary>
        private const int extraStepOffset = 3;
        private string updateStatus;


        /// <summary>
        /// Treats a lost connection during the install as the box restarting: it arms the
        /// delayed-error thread if none is running and sets step 9, which stops the polling worker.
        /// </summary>
        private void UpdateStatus_ConnectionLost(object sender, EventArgs e)
        {
            lostConectionWhileUpdating = true;

            if (thread == null || !thread.IsAlive)
                EndUpdateAfterPeriod();

            UpdateStep = 9;
            UpdateStatus = "Starte Konnektor neu...";
        }

        /// <summary>
        /// Loops with no pause until the box reports targetVersion (success, step 10) or reports
        /// step 6 or higher. For example box step 4 gives UpdateStep 7 and continues, while box
        /// step 6 stops at 9 without the success view. The delayed-error thread is aborted
        /// afterwards.
        /// </summary>
        private void UpdateStatus_ConnectionEstablished(object sender, EventArgs e)
        {
            try
            {
                VelrilinUpdateResponse model = null;
                do
                {
                    Logger.Info("Reestablished a connection");
                    string response = ShellContext.VelrilinBoxInstance.GetInfoServiceDetails();
                    if (response == targetVersion)
                    {
                        OnUpdateFinished();
                        UpdateStatus = "Update erfolgreich installiert";
                        UpdateStep = 10;
                    }
                    else
                    {
                        model = ShellContext.VelrilinBoxInstance.UpdateInstallingStatus();
                        if (model != null)
                        {
                            UpdateStep = model.UPDATE_STATUS_STEP + extraStepOffset;
                            UpdateStatus = model.UPDATE_STATUS_DESC;

                            if (model.UPDATE_STATUS_STEP == 7)
                            {
                                IsValid = false;

                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    Logger.Info("SHOWIN MESSAGE BOX");
                                    ShellContext.Shell.Modal.Show(new ModalMessage(VelriLin.ServiceTool.Properties.Resources.UpdateErrorModalText, VelriLin.ServiceTool.Properties.Resources.UpdateErrorModalTitle, string.Empty));
                                }));

                                OnUpdateFinished();
                            }
                        }
                    }
                }
                while (UpdateStep < 10 && (model == null || model.UPDATE_STATUS_STEP < 6));

                Logger.Info("Closing Aditional Message Box");
                if (thread.IsAlive)
                    thread.Abort();
            }
            catch (Exception ex)
            {
                IsValid = false;
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// Status text bound in the view; like UpdateStep, it is written from worker threads.
        /// </summary>
        public string UpdateStatus
        {
            get { return updateStatus; }
            set
            {
                updateStatus = value;
                OnPropertyChanged("UpdateStatus");
            }
        }

        #endregion

        /// <summary>
        /// Enabled only by a successful OnUpdateFinished.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            ShellContext.Navigation.GoToUpdateWizardCTPage();

        }

        /// <summary>
        /// Clicks with ClickCount of 2 or more are marked handled, so only the first click of a
        /// double click reaches the Next button.
        /// </summary>
        private void btnNext_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
            }
        }


    }
}
