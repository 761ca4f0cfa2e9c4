/*
 * Applies post-update settings on the box as soon as the page is built, then lists the SMC-B cards
 * for the config download. The constructor runs three steps in order. First it raises the EPA
 * request timeout to at least 60 and clears the default context info. Next it sets the card
 * terminal keep-alive try count to 5. Last it sends the update's firmware version home. Check and
 * deny images show each step's result. The card button queues DoDownloadConfigAsync on an
 * AsyncExecuter and shows a countdown modal, which that task closes when it ends. DoDownloadConfig
 * writes the box's P7E stream and the matching password into two files that share one suffix.
 */
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using System.Windows;

namespace VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages
{
    /// <summary>
    /// Interaction logic for UpdateWizardConfigPage.xaml
    /// </summary>
    public partial class UpdateWizardConfigPage : WizardPage
    {
        /// <summary>
        /// Backing field for SmcbCards; it stays null when the box returns no card list.
        /// </summary>
        List<SmcbCard> smcbCards;

        /// <summary>
        /// Replaced by a new executer on every card button click.
        /// </summary>
        public AsyncExecuter Executer { get; set; }
        SmcbCard selectedSmcbCard;

        /// <summary>
        /// Countdown modal shown while the download task runs; DoDownloadConfigAsync closes it in
        /// its finally block.
        /// </summary>
        private CheckPinCountdownModal Popup { get; set; }

        /// <summary>
        /// Raises PropertyChanged so bound controls follow the selection; DoDownloadConfig reads
        /// the ICCSN of this card.
        /// </summary>
        public SmcbCard SelectedSmcbCard
        {
            get => selectedSmcbCard;
            set
            {
                selectedSmcbCard = value;
                OnPropertyChanged("SelectedSmcbCard");
            }
        }

        public List<SmcbCard> SmcbCards
        {
            get => smcbCards;
            set
            {
                smcbCards = value;
                OnPropertyChanged("SmcbCards");
            }
        }



        /// <summary>
        /// Each step catches its own exceptions, so a failing step does not stop the later ones or
        /// GetSIMCards.
        /// </summary>
        public UpdateWizardConfigPage()
        {
            InitializeComponent();

            // setze Konnektor "Kontextinformation" auf keine Eingabe; Step 1
            try
            {
                // Read-modify-write: the current settings are fetched, changed in place and
                // written back wrapped in an update model. A timeout of 30 becomes 60, while 90
                // stays 90.
                TLS_VerdModel velriLin = ShellContext.VelrilinBoxInstance.GetTLSVerd();
                
                //Prüfung mindestens 60s
                if (velriLin.FM_EPA_REQUEST_TIMEOUT < 60)
                    velriLin.FM_EPA_REQUEST_TIMEOUT = 60;

                velriLin.FM_EPA_DEFAULT_KONTEXT_INFO = string.Empty;

                ShellContext.VelrilinBoxInstance.SetTLSVerd(new TLS_VerdUpdateModel(velriLin));


            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            // Step 2
            try
            {
                //try Keep Alive as 5
                try
                {

                    CTServiceModel ctService = ShellContext.VelrilinBoxInstance.GetCTService();
                    ctService.CTM_KEEP_ALIVE_TRY_COUNT = 5;
                    bool ct = ShellContext.VelrilinBoxInstance.ChangeCTService(ctService);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
            finally
            {
                // Runs in a finally block, and steps 1 and 2 both catch their own errors, so this
                // check image appears even when either of them failed.
                imgCheck1.Visibility = Visibility.Visible;

            }

            // Step 3
            try
            {

                // A true result shows the check image and false shows the deny image. An exception
                // also shows deny and collapses the check.
                bool res = ShellContext.VelrilinBoxInstance.SendInfoBackHomeAfterUpdate(ShellContext.VelrilinBoxUWUpdate.FW_VERSION);
                if (res)
                    imgCheck2.Visibility = Visibility.Visible;
                else
                    imgDeny2.Visibility = Visibility.Visible;
            }
            catch (Exception er)
            {
                Logger.Error(er);
                imgCheck2.Visibility = Visibility.Collapsed;
                imgDeny2.Visibility = Visibility.Visible;
            }


            GetSIMCards();

        }

        public void GetSIMCards()
        {
            try
            {
                // The null-conditional chain leaves SmcbCards null instead of throwing when
                // GetCards or its rows are null. Only rows whose TYPE is exactly "SMC-B" are kept,
                // each reduced to holder name and ICCSN.
                SmcbCards = ShellContext.VelrilinBoxInstance.GetCards()?.rows?.Where(card => card.TYPE == "SMC-B")?.Select
                    (
                    card => new SmcbCard()
                    {
                        CardHolder = card.CARDHOLDERNAME,
                        Iccsn = card.ICCSN
                    }
                    )?.ToList();
                // Logs 0 when the list is null.
                Logger.Info("SMC Cards found: " + (SmcbCards?.Count ?? 0));
                // The first card is preselected so a download has a card to use. With no cards the
                // button is disabled, so no download can start from it.
                if (SmcbCards != null && SmcbCards.Count > 0)
                {
                    SelectedSmcbCard = SmcbCards[0];
                }
                else
                {
                    btnIccs.IsEnabled = false;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Disabled before navigating so a second click cannot navigate again.
            btnNext.IsEnabled = false;
           ShellContext.Navigation.GoToUpdateWizardDonePage();

        }

        private void btnIccs_Click(object sender, RoutedEventArgs e)
        {

            try
            {


                Executer = new AsyncExecuter();

                // The task is queued and started before the modal is shown. This catch only sees
                // setup errors, because failures inside the task are handled in
                // DoDownloadConfigAsync.
                Executer.addTask(new AsyncTask<object>("Download Stuff", DoDownloadConfigAsync, null, null));
                Executer.execute();

                Popup = new CheckPinCountdownModal();
                ShellContext.Shell.Modal.Show(Popup, null, false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                imgDeny3.Visibility = Visibility.Visible;
            }
        }

        public void ShowCountDownTimer(IAsyncTask asyncTask)
        {
            ShellContext.Shell.Modal.Show(new CheckPinCountdownModal(), null, false);
        }

        /// <summary>
        /// UI changes go through Application.Current.Dispatcher.Invoke because this method runs as
        /// the executer's task. On success the button is hidden so the config is not downloaded
        /// twice. On failure the button stays and the deny image shows.
        /// </summary>
        public void DoDownloadConfigAsync(IAsyncTask asyncTask)
        {
            try
            {

                if (DoDownloadConfig())
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        btnIccs.Visibility = Visibility.Collapsed;
                        imgCheck3.Visibility = Visibility.Visible;
                        imgDeny3.Visibility = Visibility.Collapsed;
                    });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        imgCheck3.Visibility = Visibility.Collapsed;
                        imgDeny3.Visibility = Visibility.Visible;
                    });
                }


            }
            catch (Exception e)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Logger.Error(e);
                    imgDeny3.Visibility = Visibility.Visible;
                });
            }
            finally
            {
                // Closes the countdown modal on success, failure and exception alike.
                Popup.Close();
            }
        }

        /// <summary>
        /// Errors from PrepareDownloadCFG, including a null SelectedSmcbCard, happen outside the
        /// try and reach the caller's catch. A missing "token" or "password" key throws inside the
        /// try and returns false.
        /// </summary>
        public bool DoDownloadConfig()
        {

            // The same suffix names both files, so the P7E and its password file can be paired.
            string suffix = DateTime.Now.ToFileTime().ToString();
            Dictionary<string, string> res = ShellContext.VelrilinBoxInstance.PrepareDownloadCFG(SelectedSmcbCard.Iccsn);
            //get P7EStream from Box
            string path = "..\\config" + suffix + ".p7e";
            try
            {


                // File.Create overwrites an existing file of the same name, and the whole stream
                // is copied into it.
                using (Stream P7Estream = ShellContext.VelrilinBoxInstance.GenerateAndDownloadP7E(res["token"]))
                using (FileStream file = File.Create(path))
                {
                    P7Estream.CopyTo(file);
                    P7Estream.Close();
                    file.Close();
                }

                //generate file for Password in same directory
                path = path.Remove(path.LastIndexOf("\\") + 1);
                path = path + "ConfigPassword" + suffix + ".txt";
                using (FileStream fs = File.Create(path))
                {
                    fs.Close();
                    // WriteAllText writes the password itself; the File.Create above only creates
                    // the file and closes it.
                    File.WriteAllText(path, res["password"]);
                }
                return true;
            }
            catch (Exception ex)
            {

                // Only the message is logged. If the password step fails, the P7E file may already
                // be on disk.
                Logger.Error(ex.Message);
                return false;
            }


        }

        private void btnNext_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Prevent double button press on fast double click
            if (e.ClickCount >= 2)
            {
                // The second click of a double click is marked handled so Click does not fire
                // twice.
                e.Handled = true;

            }
        }

    }

    /// <summary>
    /// helper class to hold card info for SMC-B cards
    /// </summary>
    public class SmcbCard
    {
        /// <summary>
        /// name of the cardholder
        /// </summary>
        public string CardHolder { get; set; }
        /// <summary>
        /// ICCSN identifier of the card holder
        /// </summary>
        public string Iccsn { get; set; }

        /// <summary>
        /// Lets the card show as its holder name wherever it is rendered as text.
        /// </summary>
        public override string ToString() => CardHolder;
    }
}
