/*
 * Implements a wizard page that finds a connector box's IP and MAC address and can give the box a
 * new IP. The box data either comes from ShellContext, or a background search worker is started.
 * The user may also type another address and validate it on a second worker, which pings it, looks
 * up its MAC and tries a login. The single currentState field drives everything: handlers and
 * worker callbacks set it, and then UpdateUI shows the matching controls and calls Validate.
 * BeforeNavigate copies the page's values back into ShellContext for the following pages.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using VelriLin.ServiceTool.Properties;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for FindKonnector.xaml
    /// </summary>
    public partial class FindKonnector : WizardPage
    {
        /// <summary>
        /// Page states. UpdateUI shows the controls for the current state. GetValidation lets the
        /// wizard go on only in FOUND_VELRILIN_BOX, VALIDATION_SUCCESS or NEWIP_SUCCESS.
        /// </summary>
        public enum FindVelrilinBoxesState
        {
            /// <summary>
            /// Starting state unless the constructor takes a box over from ShellContext.
            /// </summary>
            SEARCHING,
            FOUND_VELRILIN_BOX,
            VALIDATING_VELRILIN_BOX,
            MODIFIED_VELRILIN_BOX,
            INVALID_VELRILIN_BOX,
            NO_BOX_FOUND,
            VALIDATION_SUCCESS,
            NEWIP_CHECKING,
            NEWIP_SUCCESS,
            NEWIP_INVALID
        }

        /// <summary>
        /// Its handlers are attached only when ShellContext holds no box IP. The validate worker
        /// below is wired in every case, because btnValidate can be used on either path.
        /// </summary>
        BackgroundWorker bwFindKonnektor = new BackgroundWorker();
        BackgroundWorker bwValidateKonnektor = new BackgroundWorker();

        string _kokoBoxIp;
        /// <summary>
        /// Also raises IsFallbackIP, because that property is computed from this IP and stores
        /// nothing itself.
        /// </summary>
        public string KokoBoxIp { get { return _kokoBoxIp; } set { _kokoBoxIp = value; OnPropertyChanged(nameof(KokoBoxIp)); OnPropertyChanged(nameof(IsFallbackIP)); } }

        string _kokoBoxMac;
        public string KokoBoxMac { get { return _kokoBoxMac; } set { _kokoBoxMac = value; OnPropertyChanged(nameof(KokoBoxMac)); } }

        bool _changeIP;
        /// <summary>
        /// Raises ShowChangeIP as well, because that value is derived from ChangeIP.
        /// </summary>
        public bool ChangeIP { get { return _changeIP; } set { _changeIP = value; OnPropertyChanged(nameof(ChangeIP)); OnPropertyChanged(nameof(ShowChangeIP)); } }

        /// <summary>
        /// True when the user chose to change the IP or the current IP is a fallback IP. The setter
        /// ignores the value given and only raises the notification.
        /// </summary>
        public bool ShowChangeIP 
        { 
            get { return ChangeIP || IsFallbackIP; } 
            set 
            {  
                OnPropertyChanged(nameof(ShowChangeIP));
            } 
        }

        /// <summary>
        /// Computed on each read from KokoBoxIp through NetworkUtils. The setter discards its value
        /// and only notifies.
        /// </summary>
        public bool IsFallbackIP 
        { 
            get 
            {
                return NetworkUtils.IsFallbackIP(KokoBoxIp);
            } 
            set
            {
                OnPropertyChanged(nameof(IsFallbackIP));
            }
        }

        string _kokoBoxNewIpAddress;
        public string KokoBoxNewIpAddress { get { return _kokoBoxNewIpAddress; } set { _kokoBoxNewIpAddress = value; OnPropertyChanged(nameof(KokoBoxNewIpAddress)); } }

        string _kokoBoxNewIpAddressProposal;
        /// <summary>
        /// Also writes the text box directly, besides raising the notification.
        /// </summary>
        public string KokoBoxNewIpAddressProposal { get { return _kokoBoxNewIpAddressProposal; } set { _kokoBoxNewIpAddressProposal = value; txtProposedNewIP.Text = value; OnPropertyChanged(nameof(KokoBoxNewIpAddressProposal)); } }

        /// <summary>
        /// The box that was handed over or last used for a login. It is set back to null whenever
        /// the address is edited.
        /// </summary>
        VelrilinBox selectedVelrilinBox = null;
        FindVelrilinBoxesState currentState = FindVelrilinBoxesState.SEARCHING;


        public FindKonnector() : base()
        {
            InitializeComponent();

            if (!string.IsNullOrEmpty(ShellContext.NetworkInterfaceIpAddress))
            {
                var proposedIP = String.Join(".", ShellContext.NetworkInterfaceIpAddress.Split('.').Take(3)) + ".XX";
                KokoBoxNewIpAddressProposal = proposedIP;
            }

            // Attached once here, so a repeated validation reuses the same handlers.
            bwValidateKonnektor.DoWork += BwValidateKonnektor_DoWork;
            bwValidateKonnektor.RunWorkerCompleted += BwValidateKonnektor_RunWorkerCompleted;

            //Prüfen, ob wir aus dem Rollout-Wizard kommen. Wenn ja, müssen wird hier nicht mehr nach der Box suchen, sondern verwenden die schon mitgegebene Kocobox
            if(!string.IsNullOrEmpty(ShellContext.DravezaBoxIp))
            {
                // Box data taken over from ShellContext. The state starts as FOUND_VELRILIN_BOX, so
                // the page is valid without a search.
                KokoBoxIp = ShellContext.DravezaBoxIp;
                KokoBoxMac = ShellContext.DravezaBoxMac;
                KokoBoxNewIpAddress = ShellContext.DravezaBoxNewIpAddress;
                selectedVelrilinBox = ShellContext.VelrilinBoxInstance;
                // The handed-over MAC, new IP and box instance are restored along with the IP, so
                // GetValidation passes at once.
                currentState = FindVelrilinBoxesState.FOUND_VELRILIN_BOX;
            }
            else
            {
                // The completed handler reads selectedVelrilinBox. It never reads a value returned
                // from DoWork.
                bwFindKonnektor.DoWork += BwFindKonnektor_DoWork;
                bwFindKonnektor.RunWorkerCompleted += BwFindKonnektor_RunWorkerCompleted;
                //Wenn wir nicht aus dem RolloutWizard kommen, wird hier die VelrilinBox gesucht
                bwFindKonnektor.RunWorkerAsync();
            }

            // Runs in both branches so the controls match the first state, either SEARCHING or
            // FOUND_VELRILIN_BOX.
            UpdateUI();
        }

        /// <summary>
        /// Writes the page's current values back into ShellContext. A later construction of this
        /// page then finds a non-empty DravezaBoxIp, skips the search and restores these same
        /// values.
        /// </summary>
        public override bool BeforeNavigate()
        {
            ShellContext.VelrilinBoxInstance = selectedVelrilinBox;
            ShellContext.DravezaBoxIp = KokoBoxIp;
            ShellContext.DravezaBoxMac = KokoBoxMac;
            ShellContext.DravezaBoxNewIpAddress = KokoBoxNewIpAddress;
            ShellContext.ShouldChangeIP = ChangeIP;
            return base.BeforeNavigate();
        }

        public override WizardValidationResult GetValidation()
        {
            // Only these three states allow moving on. Every other state, including MODIFIED after
            // an edit, blocks the wizard.
            bool valid = currentState == FindVelrilinBoxesState.FOUND_VELRILIN_BOX 
                        || currentState == FindVelrilinBoxesState.VALIDATION_SUCCESS
                        || currentState == FindVelrilinBoxesState.NEWIP_SUCCESS;
            return new WizardValidationResult(valid, true);
        }

        private void BwFindKonnektor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // selectedVelrilinBox stays null when no box was picked; then only the UI is refreshed.
            if (selectedVelrilinBox != null)
            {
                // Goes through SetIpAddress so that filling the box from code does not fire the
                // text-changed handler.
                SetIpAddress(selectedVelrilinBox.IpAddress);
                SetMacAddress(selectedVelrilinBox.MacAddress);
            }
            UpdateUI();
        }

        void SetIpAddress(string ip)
        {
            // Handler detached while the IP is set from code. Otherwise the change would set
            // MODIFIED_VELRILIN_BOX and clear selectedVelrilinBox.
            txtIpAddress.TextChanged -= txtIpAddress_TextChanged;
            KokoBoxIp = ip;

            // Reattached right after the assignment, so later user edits are caught again.
            txtIpAddress.TextChanged += txtIpAddress_TextChanged;

            //Pruefen, ob die IP eine Fallback-IP ist, wenn ja, wird schon ein Vorschlag für eine nutzbare IP gemacht (Auf Basis der aktuellen IP des NIC)
            if (IsFallbackIP)
            {
                // Same first-three-octets rule as in the constructor. Here it fills
                // KokoBoxNewIpAddress itself, not just the proposal.
                var proposedIP = String.Join(".", ShellContext.NetworkInterfaceIpAddress.Split('.').Take(3)) + ".XX";
                KokoBoxNewIpAddress = proposedIP;
            }
        }

        void SetMacAddress(string mac)
        {
            KokoBoxMac = mac;
        }

        /// <summary>
        /// Hides every indicator and clears lblValidationResult first, so each state only turns on
        /// what it needs. lblResultMessage, FindInfo and btnValidate.IsEnabled are not reset, so
        /// they keep whatever an earlier state set.
        /// </summary>
        void UpdateUI()
        {
            lblValidationResult.Content = "";
            spinnerValidating.Visibility = Visibility.Hidden; 
            btnValidate.Visibility = Visibility.Hidden;
            gridAfterSearch.Visibility = Visibility.Hidden;
            gridSearching.Visibility = Visibility.Hidden;
            spinnerCheckNewIP.Visibility = Visibility.Hidden;

            switch (currentState)
            {
                case FindVelrilinBoxesState.SEARCHING:
                    //Suche wird ausgeführt
                    gridSearching.Visibility = Visibility.Visible;
                    break;
                case FindVelrilinBoxesState.FOUND_VELRILIN_BOX:
                    //Velrilin Box wurde gefunden, oder wurde per IPscan ausgewählt.
                    lblResultMessage.Text = "Wir haben Ihren Konnektor unter der folgenden Adresse gefunden:";
                    gridAfterSearch.Visibility = Visibility.Visible;
                    // FindInfo is never made visible again in this file, so it stays collapsed for
                    // later states.
                    FindInfo.Visibility = Visibility.Collapsed;
                    break;
                case FindVelrilinBoxesState.INVALID_VELRILIN_BOX:
                    //Die manuelle IP Validation hat fehlgeschlagen
                    btnValidate.IsEnabled = true;
                    btnValidate.Visibility = Visibility.Visible;
                    // Shown only while in this state, because every call to UpdateUI clears the
                    // label first.
                    lblValidationResult.Content = "Unter der von Ihnen angegebenen IP Address konnte keine Velrilin-Box gefunden werden.";
                    gridAfterSearch.Visibility = Visibility.Visible;
                    break;
                case FindVelrilinBoxesState.NO_BOX_FOUND:
                    //Keine Velrilin Box wurde gefunden
                    gridAfterSearch.Visibility = Visibility.Visible;
                    lblResultMessage.Text = "Wir konnten leider keinen Konnektor für Sie finden.";
                    break;
                case FindVelrilinBoxesState.MODIFIED_VELRILIN_BOX:
                    //Die IP Validierung ist aktiv, aber die IP wurde von innen geändert
                    // Stays disabled while a validation still runs; RunWorkerCompleted enables it.
                    btnValidate.IsEnabled = !bwValidateKonnektor.IsBusy;
                    btnValidate.Visibility = Visibility.Visible;
                    gridAfterSearch.Visibility = Visibility.Visible;
                    break;
                case FindVelrilinBoxesState.VALIDATING_VELRILIN_BOX:
                    //Validierung läuft
                    btnValidate.IsEnabled = false;
                    btnValidate.Visibility = Visibility.Visible;
                    spinnerValidating.Visibility = Visibility.Visible;
                    gridAfterSearch.Visibility = Visibility.Visible;
                    break;
                case FindVelrilinBoxesState.VALIDATION_SUCCESS:
                    //Validierung funktioniert
                    btnValidate.IsEnabled = false;
                    btnValidate.Visibility = Visibility.Visible;
                    spinnerValidating.Visibility = Visibility.Hidden;
                    gridAfterSearch.Visibility = Visibility.Visible;
                    break;
                case FindVelrilinBoxesState.NEWIP_CHECKING:
                    //Prüfung der neuen IP läuft
                    spinnerCheckNewIP.Visibility = Visibility.Visible;
                    lblValidationNewIP.Content = String.Empty;
                    lblResultMessage.Text = "Wir haben Ihren Konnektor gefunden.";
                    gridAfterSearch.Visibility = Visibility.Visible;
                    FindInfo.Visibility = Visibility.Collapsed;
                    break;
                case FindVelrilinBoxesState.NEWIP_SUCCESS:
                case FindVelrilinBoxesState.NEWIP_INVALID:
                    //prüfung der neuen IP ist fertig
                    lblResultMessage.Text = "Wir haben Ihren Konnektor gefunden.";
                    gridAfterSearch.Visibility = Visibility.Visible;
                    FindInfo.Visibility = Visibility.Collapsed;
                    break;
            }

            // Runs after every state change shown on screen, so the wizard's validation follows
            // currentState.
            Validate();
        }

        private void BwFindKonnektor_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void txtIpAddress_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Any edit, by the user or by code while the handler is attached, drops the box and
            // blocks the wizard until a validation succeeds.
            currentState = FindVelrilinBoxesState.MODIFIED_VELRILIN_BOX;
            selectedVelrilinBox = null;
            UpdateUI();
        }

        /// <summary>
        /// Guards TxtNewIpAddress_TextChanged while a check is running. This includes the text
        /// change caused when the result writes KokoBoxNewIpAddress back. Every exit path of a
        /// started check sets it back to false.
        /// </summary>
        bool isCheckingIP = false;
        private void TxtNewIpAddress_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (isCheckingIP)
                return;

            // Captured before any async work, so the background check and the write-back both use
            // this exact value.
            var newIpAddress = KokoBoxNewIpAddress;

            // When neither a fallback IP nor ChangeIP applies, the edit is ignored and the state
            // stays as it was.
            if (IsFallbackIP || ChangeIP)
            {
                isCheckingIP = true;

                currentState = FindVelrilinBoxesState.NEWIP_CHECKING;
                UpdateUI();

                var serviceNet = String.Join(".",
                    ShellContext.NetworkInterfaceIpAddress
                    .Split('.')
                    .Take(3));

                var checkNet = String.Join(".",
                    newIpAddress
                    .Split('.')
                    .Take(3));

                if (serviceNet != checkNet)
                {
                    currentState = FindVelrilinBoxesState.NEWIP_INVALID;
                    lblValidationNewIP.Content = "Adresse muss sich im gleichen Subnetz befinden (" + serviceNet + ".XX)";
                    lblValidationNewIP.Style = FindResource("InvalidResultLabel") as Style;
                    UpdateUI();
                    isCheckingIP = false;
                    return;
                }

                if (NetworkUtils.ValidateIPv4(newIpAddress))
                {
                    // The in-use check runs off the UI thread after a 100 ms sleep. The
                    // text-change handler returns at once, with the state left at NEWIP_CHECKING.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(100);
                        FindVelrilinBoxesState res = FindVelrilinBoxesState.NEWIP_INVALID;
                        string msg = string.Empty;
                        bool isSuccess = false;

                        if (NetworkUtils.CheckIpNotInUse(newIpAddress))
                        {
                            res = FindVelrilinBoxesState.NEWIP_SUCCESS;
                            isSuccess = true;
                            msg = "Adresse verfügbar";
                        }
                        else
                        {
                            res = FindVelrilinBoxesState.NEWIP_INVALID;
                            msg = "Adresse von bereits verwendet";
                        }

                        // Results are applied through the Dispatcher at Background priority, so
                        // controls and currentState are only touched on the UI thread.
                        // isCheckingIP stays true until this runs.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //Record new IP
                            KokoBoxNewIpAddress = newIpAddress;
                            // Moves the caret to the end of the text after the value is written
                            // back.
                            txtNewIpAddress.SelectionStart = KokoBoxNewIpAddress.Length;

                            currentState = res;
                            lblValidationNewIP.Content = msg;
                            lblValidationNewIP.Style = FindResource(isSuccess ? "SuccessResultLabel" : "InvalidResultLabel") as Style;
                            UpdateUI();

                            isCheckingIP = false;
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    });
                }
                else
                {
                    currentState = FindVelrilinBoxesState.NEWIP_INVALID;
                    lblValidationNewIP.Content = "Adresse ungültig";
                    lblValidationNewIP.Style = FindResource("InvalidResultLabel") as Style;
                    UpdateUI();
                    isCheckingIP = false;
                    return;
                }
            }
        }

        /// <summary>
        /// The state is set and the UI is updated before the worker starts, which disables
        /// btnValidate. IpToValidate must be set before RunWorkerAsync, because DoWork reads that
        /// field and gets no argument.
        /// </summary>
        private void btnValidate_Click(object sender, RoutedEventArgs e)
        {
            currentState = FindVelrilinBoxesState.VALIDATING_VELRILIN_BOX;
            UpdateUI();
            IpToValidate = txtIpAddress.Text;
            bwValidateKonnektor.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork has set currentState, so the result is shown here. If
        /// the address was edited meanwhile, the result belongs to the old one and is dropped.
        /// </summary>
        private void BwValidateKonnektor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (txtIpAddress.Text != (string)e.Result)
            {
                currentState = FindVelrilinBoxesState.MODIFIED_VELRILIN_BOX;
                selectedVelrilinBox = null;
            }
            UpdateUI();
        }

        /// <summary>
        /// Hands the address from btnValidate_Click to the worker. It is set to null after each
        /// run.
        /// </summary>
        private string IpToValidate = null;

        private void BwValidateKonnektor_DoWork(object sender, DoWorkEventArgs e)
        {
            // A failed login, or any exception from ping, MAC lookup, box creation or login, ends
            // in INVALID_VELRILIN_BOX.
            try
            {
                using (var p = new Ping())
                {
                    // Send waits at most 100 ms. Only an exception from the ping reaches the
                    // catch; the reply itself decides nothing.
                    PingReply reply = p.Send(IpToValidate, 100);
                }
                var mac = IPMacMapper.FindMacFromIPAddress(IpToValidate);
                currentState = SelectVelrilinBoxAndLogin(new VelrilinBox(mac, IpToValidate))
                    ? FindVelrilinBoxesState.VALIDATION_SUCCESS : FindVelrilinBoxesState.INVALID_VELRILIN_BOX;
            }
            catch (Exception ex)
            {
                ex.Handle($"{nameof(BwValidateKonnektor_DoWork)}");
                currentState = FindVelrilinBoxesState.INVALID_VELRILIN_BOX;
            }
            // Set on both the success and the failure path, so RunWorkerCompleted can always
            // compare it with the current text.
            e.Result = IpToValidate;
            IpToValidate = null;
        }

        /// <summary>
        /// The box is stored before Login is called, so it stays set even when Login returns false.
        /// </summary>
        private bool SelectVelrilinBoxAndLogin(VelrilinBox velrilinBox)
        {
            selectedVelrilinBox = velrilinBox;
            return selectedVelrilinBox.Login();
        }

    }

}
