/*
 * Wizard page that, when it is built, checks the major number of the box firmware version and
 * either shows update information or hands off to the main update wizard page. For major version 4
 * or higher, an AsyncExecuter runs DoStuffAsync. That method asks the upUpdateInfo control to
 * fetch update info and then hides the loading panel, after which LoadingFinished shows either the
 * no-updates panel or the info control. Below 4, DoPageChangeAsync navigates away on the UI
 * dispatcher. The page also exposes bindable version, status and restart-progress properties, and
 * a config download that writes an encrypted file and its password file into the parent of the
 * current directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VelriLin.ServiceTool.Controls;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for Updating.xaml
    /// </summary>
    public partial class Updating : WizardPage
    {
        private bool showDetailsForRestart = false;
        private String mCurrentversion;
        /// <summary>
        /// Format used by CurrentVersion, which puts a single space before the value.
        /// </summary>
        private const string mComponentName = " {0}";
        private bool LoginDone = false;
        private bool restartedOnce = false;
        private System.Timers.Timer updateStatusTimer = null;
        private string updateTime;
        private string updateStatus;
        private Stream zipStream;
        /// <summary>
        /// Starts true and is set again by DoCertificateDownload: true after a successful download,
        /// false after a failure.
        /// </summary>
        private bool downloadCFGDone = true;
        private String filename;

        private List<UpdateResponse> tempBox;

        private CardTerminalUpdateResponse tempCard;

        private Thread secondaryThread = null;
        private Thread setInfoThread = null;
        private System.Timers.Timer timer = null;
        private System.Timers.Timer cfgTimer = null;
        private System.Timers.Timer timedUpdate = null;
        /// <summary>
        /// Reference point from which both elapsed-time timer handlers measure
        /// RestartElapsedMilliseconds.
        /// </summary>
        private DateTime startTime;
        private int _restartExpectedMilliseconds;
        private int _restartElapsedMilliseconds = 0;

        private const string mCurrentFirmwareConst = "aktuelle Firmwareversion: {0}";
        private String mCurrentFirm;

        private const string mNewFirmWareConst = "neue Firmwareversion: {0}";
        private string mNewFirmWare;

        public Updating()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this page's properties; grdDetails gets the
            // same context set directly.
            this.DataContext = this;
            grdDetails.DataContext = this;
            // MainWindow can be null while the application is starting, so the help background
            // style is applied only when a window exists.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Style = (Style)Application.Current.Resources["AppWindowHelpBackground"];
            }

            // CheckIisNewVersion uses int.Parse, so a version string whose first part is not a
            // number makes this constructor throw.
            if (!CheckIisNewVersion())
            {
                Executer = new AsyncExecuter();
                Executer.addTask(new AsyncTask<Object>("Do Stuff", DoPageChangeAsync));
                Executer.execute();
            }
            else
            {
                Executer = new AsyncExecuter();
                Executer.addTask(new AsyncTask<Object>("Do Stuff", DoStuffAsync));
                // Only this branch subscribes LoadingFinished, so the result panels are switched
                // only after update info was requested.
                Executer.ExecutionFinished += LoadingFinished;
                Executer.execute();
            }
        }



        /// <summary>
        /// Reads the current firmware of VelrilinBoxUWUpdate when it is set, otherwise the info
        /// service details string, and compares the part before the first dot. For example, "4.1.2"
        /// gives 4, which is not below 4, so it returns true; "3.9" returns false.
        /// </summary>
        public bool CheckIisNewVersion()
        {
            string[] versions;
            if (ShellContext.VelrilinBoxUWUpdate != null)
                versions = ShellContext.VelrilinBoxUWUpdate.FW_VERSION_CURRENT.Split('.');
            else
                versions = ShellContext.VelrilinBoxInstance.GetInfoServiceDetails().Split('.');
            if (int.Parse(versions[0]) < 4)
                return false;
            else
                return true;
        }
        public string CurrentVersion
        {
            get { return mCurrentversion; }
            // The stored value is already formatted, so setting "2.0" makes the getter return "
            // 2.0".
            set { mCurrentversion = string.Format(mComponentName, value); OnPropertyChanged("CurrentVersion"); }
        }
        public string UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; OnPropertyChanged("UpdateTime"); }
        }
        public string UpdateStatus
        {
            get { return updateStatus; }
            set { updateStatus = value; OnPropertyChanged("UpdateStatus"); }
        }
        public bool ShowDetailsForRestart
        {
            get { return showDetailsForRestart; }
            set { showDetailsForRestart = value; OnPropertyChanged("ShowDetailsForRestart"); }
        }
        public String CurrentFrim
        {
            get { return mCurrentFirm; }
            // Setting "1.2" stores "aktuelle Firmwareversion: 1.2"; NewFirmware below formats its
            // value the same way with its own prefix.
            set { mCurrentFirm = string.Format(mCurrentFirmwareConst, value); OnPropertyChanged("CurrentFrim"); }
        }
        public String NewFirmware
        {
            get { return mNewFirmWare; }
            set { mNewFirmWare = string.Format(mNewFirmWareConst, value); OnPropertyChanged("NewFirmware"); }
        }

        /// <summary>
        /// Executes Async
        /// </summary>
        private AsyncExecuter Executer
        {
            get;
            set;
        }

        private void LoadingFinished(object sender, EventArgs e)
        {
            // Runs after DoStuffAsync has asked the control for update info; an empty result shows
            // the no-updates stack instead of the info control.
            if (upUpdateInfo.IsEmpty)
            {
                //switch to page for no updates available
                stkUpdated.Visibility = Visibility.Visible;
            }
            else
                upUpdateInfo.Visibility = Visibility.Visible;

            // Raises a change notification under the name LoadingFinished, so anything bound to
            // that name re-reads it.
            OnPropertyChanged("LoadingFinished");
        }


        /// <summary>
        /// Runs as the executer's task. The finally block hides the loading panel even when
        /// GetUpdateInfo throws, and Dispatcher.Invoke moves that UI change onto the UI thread.
        /// </summary>
        public void DoStuffAsync(IAsyncTask asyncTask)
        {
            try
            {
                upUpdateInfo.GetUpdateInfo();
            }
            catch (Exception ex)
            {
                // The exception still propagates after the finally block has collapsed the loading
                // panel.
                throw ex;
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    stkLoading.Visibility = Visibility.Collapsed;
                }));
            }
        }

        public void DoPageChangeAsync(IAsyncTask asyncTask)
        {

            // Navigation touches the UI, so it is marshalled to the dispatcher from the executer's
            // task.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ShellContext.Navigation.GoToUpdateWizardMainPage();
            }));
        }


        public void DoDownloadConfig()
        {

            try
            {
                List<string> nextSMB = ShellContext.VelrilinBoxInstance.GetSMB();

                // Downloads only when GetSMB returns exactly one entry; zero or several entries
                // leave the method without doing anything.
                if (nextSMB.Count == 1)
                {
                    // The same file-time suffix goes into both file names, so the config file and
                    // its password file can be matched.
                    string filenameTemp = DateTime.Now.ToFileTime().ToString();

                    Dictionary<string, string> cfgResponse = ShellContext.VelrilinBoxInstance.PrepareDownloadCFG(nextSMB[0]);

                    // Relative to the current directory, so the file lands in its parent folder.
                    filename = "..\\config" + filenameTemp + ".p7e";

                    //download P7E
                    // File.Create overwrites any existing file with the same name.
                    using (zipStream = ShellContext.VelrilinBoxInstance.GenerateAndDownloadP7E(cfgResponse["token"]))
                    using (FileStream fileStream = File.Create(filename))
                    {
                        zipStream.CopyTo(fileStream);
                        zipStream.Close();
                        fileStream.Close();
                    }

                    // Cuts everything after the last backslash. For example, "..\config123.p7e"
                    // becomes "..\", and the next line makes it "..\ConfigPassword123.txt".
                    filename = filename.Remove(filename.LastIndexOf("\\") + 1);
                    filename = filename + "ConfigPassword" + filenameTemp + ".txt";
                    using (FileStream fileStream = File.Create(filename))
                    {
                        fileStream.Close();
                        // The empty file was created and closed above; WriteAllText then writes
                        // only the password from the prepare response into it.
                        File.WriteAllText(filename, cfgResponse["password"]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures propagate to the caller; DoCertificateDownload catches them and reports
                // them to the user.
                throw ex;
            }
        }


        /// <summary>
        /// Both restart values raise change notifications on set, so bound controls can show
        /// restart progress as expected against elapsed time.
        /// </summary>
        public int RestartExpectedMilliseconds
        {
            get { return _restartExpectedMilliseconds; }
            set { _restartExpectedMilliseconds = value; OnPropertyChanged("RestartExpectedMilliseconds"); }
        }

        public int RestartElapsedMilliseconds
        {
            get { return _restartElapsedMilliseconds; }
            set { _restartElapsedMilliseconds = value; OnPropertyChanged("RestartElapsedMilliseconds"); }
        }

        private bool _isExecutionInProgress = false;
        public bool IsExecutionInProgress
        {
            get { return _isExecutionInProgress; }
            set { _isExecutionInProgress = value; OnPropertyChanged("IsExecutionInProgress"); }
        }

        /// <summary>
        /// Downloads the configuration
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used here</param>
        private void DoCertificateDownload(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Has the signature of a timer Elapsed handler. On failure it shows a
                // connection-failed modal, allows navigation again, hides the loading grid and
                // sets downloadCFGDone to false.
                Logger.Info(Properties.Resources.InfoCFGDownload);
                DoDownloadConfig();
                downloadCFGDone = true;
            }
            catch (System.Exception)
            {
                Logger.Error(Properties.Resources.ErrCfgDownload);
                ShellContext.Shell.Modal.Show(new ModalMessage(Properties.Resources.UpdateConnectionFailed), null, false);
                downloadCFGDone = false;
                ShellContext.AllowNavigation = true;
                grdLoading.Visibility = Visibility.Collapsed;
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Milliseconds since startTime, rounded by Convert.ToInt32; for example, 90 seconds
            // after startTime this sets 90000.
            RestartElapsedMilliseconds = Convert.ToInt32(new TimeSpan(DateTime.Now.Ticks - startTime.Ticks).TotalMilliseconds);
        }

        private void Timer_ElapsedPreUpdate(object sender, ElapsedEventArgs e)
        {
            // Same elapsed-time calculation as Timer_Elapsed, for the pre-update timer.
            RestartElapsedMilliseconds = Convert.ToInt32(new TimeSpan(DateTime.Now.Ticks - startTime.Ticks).TotalMilliseconds);
        }

        private void Timer_Elaspsed_Update(object sender, ElapsedEventArgs e)
        {
        }

        private void btnUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void dtUpdateDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
    }
}
