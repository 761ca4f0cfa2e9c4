/*
 * Lists the card terminals reported by the shared box connection, pairs the one the user picks and
 * lets the wizard move on. Work runs as ordered task chains on an AsyncExecuter: a refresh fetches
 * terminals and then checks the Next button, and a pair click correlates (when needed), pairs,
 * finishes and checks again. The pairing tasks share state through PairingCT and PairingCTStatus,
 * which the click sets before its chain starts. UI changes go through the dispatcher, and a
 * failing pairing task goes to HandlePeeringException, which shows the error and starts a fresh
 * refresh once it is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using static TiAssist.Core.Utils.Logger;
using ResourceUtil = TiAssist.Core.Utils.ResourceUtil;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    /// <summary>
    /// Interaktionslogik für CardTerminalPeerPage.xaml
    /// </summary>
    public partial class CardTerminalPeerPage : WizardPage
    {
        /// <summary>
        /// Replaced by a new executer on every refresh and every pair click, so it holds only the
        /// latest chain.
        /// </summary>
        private AsyncExecuter Executer;
        /// <summary>
        /// Terminal chosen by the last pair click; the pairing tasks read it, and it stays set
        /// until the next click replaces it.
        /// </summary>
        private CardTerminalModel PairingCT { get; set; }
        /// <summary>
        /// Progress of the current pairing, created fresh on each click and passed from step to
        /// step: assigning mode, then the pairing response.
        /// </summary>
        private CTPairingStatusModel PairingCTStatus { get; set; }
        private PairingModal Popup { get; set; }
        private SetTerminalAdminPasswordModal PassPopUp { get; set; }
        /// <summary>
        /// Terminals shown in the list: the fetched rows minus those already ACTIV. It stays null
        /// until the first fetch succeeds.
        /// </summary>
        public List<CardTerminalModel> CardTerminals { get; private set; }
        /// <summary>
        /// All rows from the last fetch, ACTIV ones included; GetValidation reads these.
        /// </summary>
        private List<CardTerminalModel> BoxCardTerminals { get; set; }

        public CardTerminalPeerPage()
            : base()
        {
            InitializeComponent();

            // Bindings inside the terminal list resolve against this page.
            AvailableTerminals.DataContext = this;

            // Without a box connection the login modal comes first. Its close callback checks
            // again: if login produced no connection it returns to the first wizard page,
            // otherwise it loads the list.
            if (ShellContext.VelrilinBoxInstance == null)
            {
                ShellContext.Shell.Modal.Show(new LoginModal(), () =>
                {
                    if (ShellContext.VelrilinBoxInstance == null)
                    {
                        ShellContext.Navigation.Go(0);
                    }
                    else
                    {
                        Start();
                    }
                });
            }
            else
            {
                Start();
            }
        }

        public void Start()
        {
            RefreshCardTerminalsList();
        }

        public void temp(IAsyncTask asyncTask)
        {
            string ip;
            using (var client = new System.Net.Sockets.UdpClient("8.8.8.8", 80))
            {
                ip = ((System.Net.IPEndPoint)client.Client.LocalEndPoint).Address.ToString();
            }
            var list = VelrilinResolver.FindDraveZaBoxes(ip, false);
            if (list != null && list.Count > 0)
            {
                ShellContext.VelrilinBoxInstance = list.First();
                ShellContext.VelrilinBoxInstance.Login(ResourceUtil.Get("DefaultUserName"), "<DEFAULT_PASSWORD>");
            }
        }

        private void HideInfos()
        {
            // Dispatcher.Invoke runs the change on the page's UI thread and waits for it, because
            // WPF controls may only be changed from their own thread; this lets the task chain
            // call the method.
            this.Dispatcher.Invoke(() =>
            {
                InfoLoading.Visibility = Visibility.Collapsed;
                InfoNoTerminalDetected.Visibility = Visibility.Collapsed;
            });
        }

        private void RefreshCardTerminalsList()
        {
            ShowLoadingText();

            // Tasks run in the order they are added, so the fetch fills CardTerminals before
            // ValidateShowNextButton reads it.
            this.Executer = new AsyncExecuter();
            this.Executer.addTask(new AsyncTask<object>("Refresh card terminals list", GetCardTerminals));
            this.Executer.addTask(new AsyncTask<object>("Validate List", ValidateShowNextButton));
            this.Executer.execute();
        }

        private void GetCardTerminals(IAsyncTask asyncTask)
        {
            try
            {
                CTResponseModel response = ShellContext.VelrilinBoxInstance.GetCardTerminals();

                // Terminals already ACTIV are dropped from the list shown; GetValidation reads all
                // rows. The rest are numbered from 1 in server order, so three unpaired terminals
                // get INDEX 1, 2 and 3.
                this.BoxCardTerminals = response.rows;
                this.CardTerminals = response.rows.Where(x => x.CORRELATION != TerminalCorrelationEnum.ACTIV.ToString()).ToList();
                int index = 1;
                this.CardTerminals.ForEach(card => card.INDEX = index++);
                this.Dispatcher.Invoke(() =>
                {
                    // An empty list shows the not-found text in place of the loading text. Any
                    // other list hides both texts before it is bound.
                    if (CardTerminals.Count == 0)
                    {
                        ShowNotFoundText();
                    }
                    else
                    {
                        HideInfos();
                    }
                    AvailableTerminals.ItemsSource = CardTerminals;

                });
                // Runs the inherited Validate only after both lists have been replaced.
                Validate();
            }
            catch (Exception ex)
            {
                // The task is marked failed and the not-found text replaces the loading text. Both
                // lists keep their previous values.
                asyncTask.Failure(ex.Message);
                Logger.Error(ex.Message);
                ShowNotFoundText();
            }
        }

        private void OpenPopup()
        {
            Popup = new PairingModal();
            ShellContext.Shell.Modal.Show(Popup);
        }

        /// <summary>
        /// Builds the admin password modal for PairingCT and shows it on the application's UI
        /// thread. Invoke is synchronous, so the caller waits until ShowDialog returns. Errors are
        /// only logged, so a failing dialog does not stop the pairing chain.
        /// </summary>
        private void OpenPasswordPopUp()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        PassPopUp = new SetTerminalAdminPasswordModal();
                        PassPopUp.TerminalModel = PairingCT;
                        PassPopUp.ShowDialog();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void ClosePopup()
        {
            Popup?.Close();
        }

        private void ShowLoadingText()
        {
            this.Dispatcher.Invoke(() =>
            {
                InfoLoading.Visibility = Visibility.Visible;
                InfoNoTerminalDetected.Visibility = Visibility.Collapsed;
            });
        }
        private void ShowNotFoundText()
        {
            this.Dispatcher.Invoke(() =>
            {
                InfoLoading.Visibility = Visibility.Collapsed;
                InfoNoTerminalDetected.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Click handler for a row's pair button. The pairing popup opens before the chain is
        /// built, so it is already visible while the tasks run.
        /// </summary>
        public void Pair(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenPopup();

                // The button's DataContext is the row's CardTerminalModel. If the sender is not a
                // Button or carries no model, an exception follows and the catch below shows the
                // failed-pairing message.
                Button button = sender as Button;
                this.PairingCT = button.DataContext as CardTerminalModel;
                this.PairingCTStatus = new CTPairingStatusModel();

                Executer = new AsyncExecuter();
                // A terminal already ASSIGNED starts in assigning mode and skips CorrelateCT. For
                // example, an ASSIGNED row gets the chain PairCT, PairCTFinishing, Validate; any
                // other row gets CorrelateCT in front of these.
                if (PairingCT.CORRELATION == TerminalCorrelationEnum.ASSIGNED.ToString())
                {
                    PairingCTStatus.AssiningMode = true;
                }
                else
                {
                    Executer.addTask(new AsyncTask<object>("CorrelateCT", CorrelateCT));
                }
                Executer.addTask(new AsyncTask<object>("PairCT", PairCT));
                Executer.addTask(new AsyncTask<object>("PairCTFinishing", PairCTFinishing));
                Executer.addTask(new AsyncTask<object>("Validate", ValidateShowNextButton));
                Executer.execute();
            }
            catch (Exception)
            {
                ShellContext.Shell.Modal.Show(new ModalMessage(Properties.Resources.CTFailedPairing, Properties.Resources.CTFailedPairingTitle, "OK"), null, false);
            }
        }

        private void CorrelateCT(IAsyncTask asyncTask)
        {
            try
            {
                // Assigning mode takes the OK flag of the correlation reply. When that flag is
                // false, PairCT sends nothing and PairCTFinishing fails, so the error path runs.
                if (!PairingCTStatus.AssiningMode)
                {
                    PairingCTStatus.AssiningMode = ShellContext.VelrilinBoxInstance.CorrelateCardTerminal(PairingCT.CTID, TerminalCorrelationEnum.ASSIGNED.ToString()).OK;
                }
            }
            catch (Exception ex)
            {
                asyncTask.Failure(ex.Message);
                HandlePeeringException(ex);
            }
        }

        private void PairCT(IAsyncTask asyncTask)
        {
            try
            {
                // Pairing is requested only in assigning mode; its response is kept for the
                // finishing step.
                if (PairingCTStatus.AssiningMode)
                {
                    PairingCTStatus.PairingResponse = ShellContext.VelrilinBoxInstance.PairCardTerminal(PairingCT.CTID);
                }
            }
            catch (Exception ex)
            {
                asyncTask.Failure(ex.Message);

                HandlePeeringException(ex);
            }
        }

        private void SetTerminalAdminPassword()
        {
            try
            {
                OpenPasswordPopUp();
            }
            catch (Exception ex)
            {
                HandlePeeringException(ex);
            }
        }

        private void PairCTFinishing(IAsyncTask asyncTask)
        {
            try
            {
                // Finishing needs both an OK pairing response and assigning mode, and throws in
                // any other case. A response that was never set also throws here and ends in the
                // catch.
                if (PairingCTStatus.PairingResponse.OK && PairingCTStatus.AssiningMode)
                {
                    OKModel okModel = ShellContext.VelrilinBoxInstance.PairCardTerminalFinishing(PairingCT.CTID, PairingCTStatus.PairingResponse);
                    // The popup closes once the finishing reply arrives, whether or not the reply
                    // is OK.
                    ClosePopup();
                    if (okModel.OK)
                    {
                        // The password dialog comes before the mode reset and the refresh.
                        // OpenPasswordPopUp waits on the dispatcher, so the list reloads only
                        // after the dialog returns.
                        SetTerminalAdminPassword();
                        PairingCTStatus.AssiningMode = false;
                        RefreshCardTerminalsList();
                    }
                    else
                    {
                        throw new Exception("Internal Server Error.");
                    }
                }
                else
                {
                    throw new Exception("Internal Installer Error.");
                }
            }
            catch (Exception ex)
            {
                asyncTask.Failure(ex.Message);
                HandlePeeringException(ex);
            }
        }

        /// <summary>
        /// Shows Next only when every listed terminal is ASSIGNED. ASSIGNED, ASSIGNED shows it, and
        /// an empty list does too; ASSIGNED plus any other status leaves the button as it was. The
        /// button is never hidden here, so once shown it stays visible.
        /// </summary>
        private void ValidateShowNextButton(IAsyncTask asyncTask)
        {
            try
            {
                bool showButton = true;
                foreach (CardTerminalModel terminal in CardTerminals)
                {
                    if (terminal.CORRELATION != TerminalCorrelationEnum.ASSIGNED.ToString())
                        showButton = false;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (showButton)
                        btnNext.Visibility = System.Windows.Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
                asyncTask.Failure(ex.Message);
                HandlePeeringException(ex);
            }
        }

        /// <summary>
        /// Shared error path of the pairing tasks. It logs the error, stops the popup countdown,
        /// closes the popup and shows the full exception text in a message built on the UI thread;
        /// closing that message starts a new refresh. Errors raised while doing this are only
        /// logged.
        /// </summary>
        private void HandlePeeringException(Exception ex)
        {
            try
            {
                Logger.Error(ex.Message);
                Popup?.CountdownControl.Stop();
                this.ClosePopup();
                ShellContext.Shell.Modal.Show(this.Dispatcher.Invoke(() => new ModalMessage(ex.ToString())), () =>
                {
                    RefreshCardTerminalsList();
                });
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Valid only when at least one fetched row is ACTIV, including rows hidden from the list.
        /// A null or empty list, or no ACTIV row, gives false, false. For example, rows ASSIGNED
        /// and ACTIV give true, true.
        /// </summary>
        public override WizardValidationResult GetValidation()
        {
            Boolean hasValidCT = false;
            if (BoxCardTerminals != null && BoxCardTerminals.Count > 0)
            {
                foreach (var terminal in BoxCardTerminals)
                {
                    if (terminal.CORRELATION == TerminalCorrelationEnum.ACTIV.ToString())
                    {
                        hasValidCT = true;
                        break;
                    }
                }
            }

            if (hasValidCT)
            {
                return new WizardValidationResult(true, true);
            }

            return new WizardValidationResult(false, false);
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshCardTerminalsList();
        }
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            ShellContext.Navigation.GoToInfomodellConfigPage();
        }
    }
}
