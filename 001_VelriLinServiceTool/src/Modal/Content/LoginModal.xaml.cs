/*
 * Runs the login dialog for a box on the local network. The constructor starts a background search
 * that fills the address combo box, and the user either picks a found address or switches to a
 * typed one. On check, the address, user name and MAC are saved to Settings and a login is tried
 * with the typed password. A successful login creates an AsyncExecuter, and its finish handler
 * copies the address, MAC and selected box into ShellContext and closes the dialog.
 * KokoBoxNewIpAddress, selectedVelrilinBox and currentState are shared between UI handlers and
 * worker threads.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using static VelriLin.ServiceTool.Wizard.Content.FindKonnector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using log4net;
using System.Net.Sockets;
using TiAssist.Core.Utils;
using TiAssist.Core.Connector;
using System.Windows.Controls;

namespace VelriLin.ServiceTool.Modal.Content {
    public partial class LoginModal : VelriLin.ServiceTool.Modal.Base.ModalPage {
        /// <summary>
        /// MAC of the box being logged into. SetMacAddress and the validation worker set it, each
        /// login attempt saves it to Settings.Mac, and Executer_ExecutionFinished copies it into
        /// ShellContext.
        /// </summary>
        public string KokoBoxMac {
            get { return _kokoBoxMac; }
            set {
                _kokoBoxMac = value;
                OnPropertyChanged("KokoBoxMac");
            }
        }
        string _kokoBoxMac;

        /// <summary>
        /// Set to true after a successful login when ShellContext reports DHCP enabled. It also
        /// raises ShowChangeIP, because that value is derived from this one.
        /// </summary>
        public bool ChangeIP {
            get { return _changeIP; }
            set {
                _changeIP = value;
                OnPropertyChanged("ChangeIP");
                OnPropertyChanged("ShowChangeIP");
            }
        }

        /// <summary>
        /// Computed from ChangeIP or IsFallbackIP. The setter stores nothing and only re-notifies
        /// bindings, so any assigned value is discarded.
        /// </summary>
        public bool ShowChangeIP {
            get { return ChangeIP || IsFallbackIP; }
            set {
                OnPropertyChanged("ShowChangeIP");
            }
        }
        bool _changeIP;

        /// <summary>
        /// Recomputed on every read from KokoBoxNewIpAddress. Setting KokoBoxNewIpAddress raises
        /// neither this property nor ShowChangeIP, so bindings to them refresh only when ChangeIP
        /// changes or one of these setters is called.
        /// </summary>
        public bool IsFallbackIP {
            get { return TiAssist.Core.Utils.NetworkUtils.IsFallbackIP(KokoBoxNewIpAddress); }
            set {
                OnPropertyChanged("IsFallbackIP");
            }
        }

        
        /// <summary>
        /// Address the login uses. The search worker, SetIpAddress, the text box handler and the
        /// combo box selection all write it. btnCheck_Click and SelectVelrilinBoxAndLogin read it,
        /// and the latter saves it to Settings.IP.
        /// </summary>
        public string KokoBoxNewIpAddress {
            get { return _kokoBoxNewIpAddress; }
            set {
                _kokoBoxNewIpAddress = value;
                OnPropertyChanged("KokoBoxNewIpAddress");
            }
        }
        string _kokoBoxNewIpAddress;

        /// <summary>
        /// Writes the text box directly, which raises txtIpAddress_TextChanged. Setting a proposal
        /// therefore clears selectedVelrilinBox and marks the state MODIFIED. It touches a control,
        /// so set it only on the UI thread.
        /// </summary>
        public string KokoBoxNewIpAddressProposal {
            get { return _kokoBoxNewIpAddressProposal; }
            set {
                _kokoBoxNewIpAddressProposal = value;
                txtProposedNewIP.Text = value;
                OnPropertyChanged("KokoBoxNewIpAddressProposal");
            }
        }
        string _kokoBoxNewIpAddressProposal;

        /// <summary>
        /// Read from the text box in the constructor and again on each login attempt, which saves it
        /// to Settings.
        /// </summary>
        private string UserName { get; set; }

        /// <summary>
        /// Progress of the search, validation and typed-address checks. Both the worker threads and
        /// the UI thread assign it.
        /// </summary>
        FindVelrilinBoxesState currentState = FindVelrilinBoxesState.SEARCHING;

        /// <summary>
        /// bwFindKonnektor runs once from the constructor. bwValidateKonnektor, when started, pings
        /// selectedVelrilinBox and logs into it.
        /// </summary>
        BackgroundWorker bwFindKonnektor = new BackgroundWorker();
        BackgroundWorker bwValidateKonnektor = new BackgroundWorker();

        /// <summary>
        /// Box chosen for login. Each SelectVelrilinBoxAndLogin call replaces it, any edit of the
        /// address text box clears it, and Executer_ExecutionFinished hands it to
        /// ShellContext.VelrilinBoxInstance.
        /// </summary>
        VelrilinBox selectedVelrilinBox = null;
        /// <summary>
        /// btnSwitch_Click toggles this together with which input is visible. When true,
        /// btnCheck_Click takes the typed-address path.
        /// </summary>
        private bool useCustomIp = false;

        /// <summary>
        /// The user name falls back to the core default when Settings holds nothing or only
        /// whitespace. Both worker handlers are attached before RunWorkerAsync, so the completion
        /// handler is in place when the search ends.
        /// </summary>
        public LoginModal() : base() {
            InitializeComponent();
            if (string.IsNullOrWhiteSpace(Settings.Default.UserName)) {
                txtUserName.Text = TiAssist.Core.TiAssistCore.DefaultUserName;
            } else {
                txtUserName.Text = Settings.Default.UserName;
            }

            // The wait indicator starts hidden. btnCheck_PreviewMouseDown shows it, and the
            // failure and finish paths hide it again.
            LoginWait.Visibility = Visibility.Hidden;
            UserName = txtUserName.Text;

            this.Ata.DataContext = this;

            // BackgroundWorkers to present fast switch IP
            this.bwFindKonnektor.DoWork += BwFindKonnektor_DoWork;
            this.bwFindKonnektor.RunWorkerCompleted += BwFindKonnektor_RunWorkerCompleted;

            this.bwValidateKonnektor.DoWork += BwValidateKonnektor_DoWork;
            this.bwValidateKonnektor.RunWorkerCompleted += BwValidateKonnektor_RunWorkerCompleted;
            
            // Discovery starts at once. DoWork runs on a pool thread, while RunWorkerCompleted
            // comes back on the UI thread that started the worker.
            bwFindKonnektor.RunWorkerAsync();
        }

        


        /// <summary>
        /// MAC prefix that both lookup helpers below pass to IPMacMapper.FindFromMacAddress to
        /// filter entries.
        /// </summary>
        private const String KOKO_MAC_PREFIX = "00-25-F4";


        /// <summary>
        /// Builds one VelrilinBox per IP/MAC pair returned for the prefix. No matches give an empty
        /// list.
        /// </summary>
        private static List<VelrilinBox> InternalFindVelrilinBox() {
            List<VelrilinBox> velrilinBoxes = new List<VelrilinBox>();
            List<IPMacMapper.IPAndMac> ipsAndMac = IPMacMapper.FindFromMacAddress(KOKO_MAC_PREFIX);
            foreach (var ipAndMac in ipsAndMac) {
                velrilinBoxes.Add(new VelrilinBox(ipAndMac.MAC, ipAndMac.IP));
            }
            return velrilinBoxes;
        }

        /// <summary>
        /// Search result written by BwFindKonnektor_DoWork. IPList is projected from it.
        /// </summary>
        private List<VelrilinBox> velrilinBoxes;

        /// <summary>
        /// Composes Velrilin IP List from IPMacMapper
        /// </summary>
        /// <returns></returns>
        private static List<string> InternalFindVelrilinBoxIpList() {
            List<string> velrilinBoxesIP = new List<string>();
            // Same lookup as InternalFindVelrilinBox, but only the IP of each pair is kept, in the
            // order the mapper returns them.
            List<IPMacMapper.IPAndMac> ipsAndMac = IPMacMapper.FindFromMacAddress(KOKO_MAC_PREFIX);
            foreach (var ipAndMac in ipsAndMac) {
                velrilinBoxesIP.Add(ipAndMac.IP);
            }
            return velrilinBoxesIP;
        }

        private List<string> kokoIP;

        /// <summary>
        /// A list of IpAddresses of found Konnectors
        /// </summary>
        public List<string> IPList {
            get { return kokoIP; }
            // Assigned from the search worker thread, and the notification is raised there too.
            // The combo box itself is filled later by UpdateUI on the UI thread.
            set {
                kokoIP = value;
                OnPropertyChanged("IPList");
            }
        }

        /// <summary>
        /// Tries the connectivity-check search first and, if it finds nothing, falls back to
        /// scanning around the local interface address. If the fallback also finds nothing, it
        /// returns early: IPList stays null and currentState is unchanged, so UpdateUI does
        /// nothing. Exceptions are logged and swallowed. The completion handler still runs and
        /// enables the switch button.
        /// </summary>
        private void BwFindKonnektor_DoWork(object sender, DoWorkEventArgs e) {
            try {
                // Use connectivity check
                velrilinBoxes = utils.ConnectivityCheckUtils.FindAllVelrilinBoxesTask();
                if (velrilinBoxes == null || velrilinBoxes.Count == 0) {
                    // If not present that were not able to detect the koko box
                    // concerning the local and remote use case
                    // Try to find kokoboxes using the fallback method
                    GetNetworkInterfaceAddress();
                    KokoBoxNewIpAddress = VelrilinResolver.FindAvailableIp(ShellContext.NetworkInterfaceIpAddress);
                    velrilinBoxes = VelrilinResolver.FindDraveZaBoxes(ShellContext.NetworkInterfaceIpAddress, false);
                    // If FindDraveZaBoxes returns null, this Count access throws and the catch
                    // below only logs it.
                    if (velrilinBoxes.Count == 0) {
                        return;
                    }
                }

                // Example: two found boxes give a two-entry IPList, and the completion handler
                // later enables the combo box because the count is above one.
                IPList = velrilinBoxes.Select(b => b.IpAddress).ToList();
                if (velrilinBoxes != null && velrilinBoxes.Count > 0) {
                    OnPropertyChanged("BwFindKonnektor_DoWork");
                    // Set on the worker thread, before RunWorkerCompleted runs.
                    currentState = FindVelrilinBoxesState.FOUND_VELRILIN_BOX;
                } else { 
                    currentState = FindVelrilinBoxesState.NO_BOX_FOUND;
                }
            } catch (Exception ex) {
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Pings selectedVelrilinBox with a 100 ms timeout and discards the reply, then resolves
        /// the MAC for that address. It logs in with a new VelrilinBox built from that MAC and the
        /// same address. Any exception, including a null selectedVelrilinBox, ends in
        /// INVALID_VELRILIN_BOX.
        /// </summary>
        private void BwValidateKonnektor_DoWork(object sender, DoWorkEventArgs e) {
            try {
                using (Ping ping = new Ping()) {
                    PingReply testPing = ping.Send(selectedVelrilinBox.IpAddress, 100);
                }
                String macAddress = IPMacMapper.FindMacFromIPAddress(selectedVelrilinBox.IpAddress);
                // Assigned before login because SelectVelrilinBoxAndLogin saves KokoBoxMac to
                // Settings.Mac.
                KokoBoxMac = macAddress;
                // Setup singleton selected Kocobox
                bool loggedIn = SelectVelrilinBoxAndLogin(new VelrilinBox(macAddress, selectedVelrilinBox.IpAddress));
                if(loggedIn) {
                    currentState = FindVelrilinBoxesState.VALIDATION_SUCCESS;
                } else {
                    currentState = FindVelrilinBoxesState.INVALID_VELRILIN_BOX;
                }
            } catch(Exception x) {
                x.Handle("BwValidateKonnektor_DoWork");
                currentState = FindVelrilinBoxesState.INVALID_VELRILIN_BOX;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the search, including after an early return or a logged
        /// exception. The address fields are filled only if a box is already selected, and the
        /// combo box is enabled only for more than one address. Then the spinner is hidden and the
        /// switch button enabled.
        /// </summary>
        private void BwFindKonnektor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (selectedVelrilinBox != null) {
                SetIpAddress(selectedVelrilinBox.IpAddress);
                SetMacAddress(selectedVelrilinBox.MacAddress);
            }
            if (IPList != null && IPList.Count > 1) cbIpSelect.IsEnabled = true;
            imgSpinnerIP.Visibility = Visibility.Hidden;
            btnSwitch.IsEnabled = true;
            UpdateUI();
        }


        private void BwValidateKonnektor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        }


        private void SetIpAddress(String ip) {
            // The handler is detached while the text is set in code. Otherwise
            // txtIpAddress_TextChanged would clear selectedVelrilinBox and mark the state MODIFIED.
            txtProposedNewIP.TextChanged -= txtIpAddress_TextChanged;
            KokoBoxNewIpAddress = ip;
            txtProposedNewIP.Text = ip;
            KokoBoxNewIpAddress = ip;
            txtProposedNewIP.TextChanged += txtIpAddress_TextChanged;
            // For a fallback address, the stored address becomes the first three octets of the
            // local interface address plus the literal XX; for example, interface a.b.c.d gives
            // a.b.c.XX. The text box keeps the found address. This step needs
            // ShellContext.NetworkInterfaceIpAddress to be set, or Split throws.
            if (IsFallbackIP) {
                // indicates the case remote vpn connection: the address must be moved to the range of the network interface
                string proposedIP = string.Join(".", ShellContext.NetworkInterfaceIpAddress.Split('.').Take(3))+".XX";
                KokoBoxNewIpAddress = proposedIP;
            }
            UpdateUI();
        }

        /// <summary>
        /// Copies the typed text into KokoBoxNewIpAddress so btnCheck_Click uses it. With the
        /// selection cleared, the next login builds a fresh VelrilinBox.
        /// </summary>
        private void txtIpAddress_TextChanged(object sender, TextChangedEventArgs e) {
            currentState = FindVelrilinBoxesState.MODIFIED_VELRILIN_BOX;
            selectedVelrilinBox = null;
            // Workaround to see if textbox ip is selected
            KokoBoxNewIpAddress = txtProposedNewIP.Text;
            OnPropertyChanged("txtIpAddress_TextChanged");
            UpdateUI();
        }

        /// <summary>
        /// Rebinds the combo box to IPList and selects the first entry. When that changes the
        /// selection, cbIpSelect_SelectionChanged sets KokoBoxNewIpAddress to the first address.
        /// Until the search assigns IPList, nothing happens.
        /// </summary>
        private void UpdateUI() {

            if (IPList == null) return;

            cbIpSelect.ItemsSource = IPList;
            if(IPList.Count > 0) {
                cbIpSelect.SelectedIndex = 0;
            }
            OnPropertyChanged("UpdateUI");
        }

        private void SetMacAddress(String mac) {
            KokoBoxMac = mac;
        }

        // calls KocobBox.Login internally, which is not the best place, but is an often done step.
        private bool SelectVelrilinBoxAndLogin(VelrilinBox velrilinBox) {
            try {
                selectedVelrilinBox = velrilinBox;

                Settings.Default.IP = KokoBoxNewIpAddress;
                UserName = txtUserName.Text;
                Settings.Default.UserName = UserName;
                Settings.Default.Mac = KokoBoxMac;
                Settings.Default.Save();

                return selectedVelrilinBox.Login(txtUserName.Text, Uri.EscapeDataString(velrilinPassword));
            } catch (Exception e) {
                Logger.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// txtPassword_PasswordChanged keeps this in step with the password box. Because it is
        /// static, every LoginModal instance shares the value.
        /// </summary>
        private static String velrilinPassword;

        private void Button_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }


        /// <summary>
        /// To deprecate VisiblityControl and perform visiblity control via state checks
        /// </summary>
        public AsyncExecuter Executer { get; set; }

        /// <summary>
        /// Creates a fresh AsyncExecuter on each call and announces it to bindings. All three
        /// handlers are subscribed before execute() starts it, so no event fires before they are
        /// attached.
        /// </summary>
        private void execute() {
            Executer = new AsyncExecuter();
            OnPropertyChanged("Executer");
            Executer.TaskCompleted += Executer_TaskCompleted;
            Executer.TaskFailed += Executer_TaskFailed;
            Executer.ExecutionFinished += Executer_ExecutionFinished;
            Executer.execute();
        }

        /// <summary>
        /// Fails the task when the box address does not answer NetworkUtils.ping. Exceptions pass
        /// to the caller unchanged.
        /// </summary>
        private void CheckInternetConnection(TiAssist.Core.Utils.IAsyncTask task) {
            try {
                Logger.Debug(@"ConnectivityCheck BwInternetConnection_DoWork");
                if (!NetworkUtils.ping(KokoBoxNewIpAddress))
                    task.Failure("Please check network connectivity");
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Checks if we can reach the registration servers
        /// </summary>
        private void CheckRegServers(TiAssist.Core.Utils.IAsyncTask task) {
            Logger.Debug(@"ConnectivityCheck BwRegServers_DoWork");
            bool allRecordsExist = false;
            // Each entry pairs a DNS record name with a port. Errors from CheckDnsRecords are
            // logged through Handle and count as failure, because allRecordsExist stays false.
            Dictionary<string, int> records = new Dictionary<string, int> {
                {@"_regserver._tcp.vpnzugd.telemed-ti.net", 8443},
            };
            try {
                allRecordsExist = NetworkUtils.CheckDnsRecords(records, 0.499);
            }catch(Exception x) {
                x.Handle("CheckRegServers");
            }
            if (!allRecordsExist)
                task.Failure("Registration servers could not be reach!");
        }

        private void CheckTiVpn(TiAssist.Core.Utils.IAsyncTask task) {
            Logger.Debug(@"ConnectivityCheck BwTiVpnServers_DoWork");
            bool allRecordsExist = false;
            // Same pattern as CheckRegServers, with a single record.
            Dictionary<string, int> records = new Dictionary<string, int> {
                {@"_isakmp._udp.ti-extern.vpnzugd.telemed-ti.net", -1},
            };
            try {
                allRecordsExist = NetworkUtils.CheckDnsRecords(records, 0.499);
            }catch(Exception x) {
                x.Handle("CheckTiVpn");
            }
            if (!allRecordsExist)
                task.Failure("TI VPN servers could not be reach!");
        }

        private void CheckDnsSec(TiAssist.Core.Utils.IAsyncTask task) {
            Logger.Debug(@"ConnectivityCheck BwDnsSec_DoWork");
            // This method catches nothing, so an exception from CheckDnsSec reaches the caller.
            if (!TiAssist.Core.Utils.NetworkUtils.CheckDnsSec()) {
                task.Failure("DnsSec is not enabled!");
            }
        }

        private void CheckSisVpn(TiAssist.Core.Utils.IAsyncTask task) {
            Logger.Debug(@"ConnectivityCheck BwSisVpnServers_DoWork");
            bool allRecordsExist = false;
            Dictionary<string, int> records = new Dictionary<string, int> {
                {@"_isakmp._udp.sis-extern.vpnzugd.telemed-ti.net", -1},
            };
            try {
                allRecordsExist = NetworkUtils.CheckDnsRecords(records, 0.499);
            }catch(Exception x) {
                x.Handle("CheckSisVpn");
            }
            if (!allRecordsExist)
                task.Failure("IS VPN servers could not be reach!");
        }

        private void CheckPort(IAsyncTask task) {
            Thread.Sleep(1000);
        }

        private void CheckIP(IAsyncTask task) {
            // Passes when the interface address is null or empty. It fails only for a known
            // address that NetworkUtils.IsInternal rejects.
            if (!string.IsNullOrEmpty(ShellContext.NetworkInterfaceIpAddress) && !TiAssist.Core.Utils.NetworkUtils.IsInternal(ShellContext.NetworkInterfaceIpAddress)) {
                task.Failure("IP is in public range!");
            }
        }

        /// <summary>
        /// Connecting a UDP socket sends no packet but makes the OS choose the outgoing route, so
        /// LocalEndPoint gives the address of the interface on that route. On failure the error is
        /// logged and ShellContext keeps its previous value.
        /// </summary>
        private void GetNetworkInterfaceAddress() {
            string localIP = string.Empty;
            try {
                using (UdpClient u = new UdpClient("8.8.8.8", 80)) {
                    var endpoint = (IPEndPoint)u.Client.LocalEndPoint;
                    localIP = endpoint.Address.ToString();
                    u.Close();
                }
                // set network interface singleton
                ShellContext.NetworkInterfaceIpAddress = localIP;
            } catch (Exception ex) {
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Stores both the interface address and the DHCP result in ShellContext; without a matching
        /// interface only the address. btnCheck_Click reads NetworkIsDhcpEnabled to decide ChangeIP.
        /// </summary>
        private void CheckDhcp(TiAssist.Core.Utils.IAsyncTask task) {
            bool isDhcpEnabled = false;
            string localIP = string.Empty;
            try {
                using (UdpClient u = new UdpClient("8.8.8.8", 80)) {
                    var endpoint = (IPEndPoint)u.Client.LocalEndPoint;
                    localIP = endpoint.Address.ToString();
                    u.Close();
                }
                // set network interface singleton
                ShellContext.NetworkInterfaceIpAddress = localIP;

                NetworkInterface[] networks = NetworkInterface.GetAllNetworkInterfaces();
                NetworkInterface network = null;

                // Finds the interface that owns the local IPv4 address. If several match, the last
                // one wins.
                foreach (NetworkInterface item in networks) {
                    foreach (UnicastIPAddressInformation ipInfo in item.GetIPProperties().UnicastAddresses) {
                        if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork && localIP == ipInfo.Address.ToString()) {
                            network = item;
                        }
                    }
                }

                if (network == null) {
                    task.Failure("No Network Interface!");
                    return;
                }

                if (network.GetIPProperties().GetIPv4Properties().IsDhcpEnabled) {
                    isDhcpEnabled = true;
                }
            } catch (System.Net.Sockets.SocketException x) {
                // Only NetworkUnreachable fails the task; other socket errors are swallowed.
                // Either way execution continues below, so NetworkIsDhcpEnabled is still written.
                if (x.SocketErrorCode == System.Net.Sockets.SocketError.NetworkUnreachable) {
                    task.Failure("No Network Connectivity!");
                }
            } catch {
                throw;
            }

            // When the interface does not report DHCP and an address is known,
            // NetworkUtils.CheckDHCP gives it a second chance before the task fails.
            if (!isDhcpEnabled && !string.IsNullOrEmpty(localIP)) {
                isDhcpEnabled = NetworkUtils.CheckDHCP(localIP);
                if (!isDhcpEnabled) {
                    task.Failure("DHCP is disabled!");
                }
            }
            ShellContext.NetworkIsDhcpEnabled = isDhcpEnabled;
        }

        /// <summary>
        /// Publishes the login result through ShellContext for later use; the same
        /// KokoBoxNewIpAddress goes into both DravezaBoxIp and DravezaBoxNewIpAddress. Then it
        /// hides the wait indicator and closes the dialog.
        /// </summary>
        private void Executer_ExecutionFinished(object sender, EventArgs e) {
            // Store in singletons => will be easier to handle time intensity.
            ShellContext.DravezaBoxIp = this.KokoBoxNewIpAddress;
            ShellContext.DravezaBoxMac = this.KokoBoxMac;
            ShellContext.DravezaBoxNewIpAddress = this.KokoBoxNewIpAddress;
            ShellContext.VelrilinBoxInstance = this.selectedVelrilinBox;
            currentState = FindVelrilinBoxesState.FOUND_VELRILIN_BOX;
            
            // binding propertychange
            OnPropertyChanged("Executer");
            LoginWait.Visibility = Visibility.Hidden;
            this.Close();
        }

        /// <summary>
        /// Marks the executer finished and re-notifies bindings. Unlike ExecutionFinished, it
        /// leaves the dialog open for another attempt.
        /// </summary>
        private void Executer_TaskFailed(object sender, TiAssist.Core.Utils.IAsyncTask e) {
            // Set visibility of login wait to hidden
            LoginWait.Visibility = Visibility.Hidden;
            Executer.IsFinished = true;
            OnPropertyChanged("Executer");
        }

        private void Executer_TaskCompleted(object sender, TiAssist.Core.Utils.IAsyncTask e) {
            OnPropertyChanged("Executer");
        }

        /// <summary>
        /// Two paths. A typed address is validated, an in-use check runs on a pool task, and the
        /// login then runs back on the UI thread. Otherwise the MAC for KokoBoxNewIpAddress is
        /// looked up and the login runs on the UI thread. Both paths call execute() only after a
        /// successful login. Exceptions outside the inner try show the error label.
        /// </summary>
        private void btnCheck_Click(object sender, RoutedEventArgs e) {
            try {
                Logger.Info(Properties.Resources.LogginInfoLogin);
                bool loggedIn = false;
                if (useCustomIp) {
                    //simple check to see if ip not in use
                    currentState = FindVelrilinBoxesState.NEWIP_CHECKING;
                    var checkNet = String.Join(".", KokoBoxNewIpAddress.Split('.').Take(3));
                    // check ip is valid
                    if (NetworkUtils.ValidateIPv4(KokoBoxNewIpAddress)) {
                       
                        // The in-use check runs off the UI thread. The login must return through
                        // Dispatcher.BeginInvoke because it reads txtUserName and changes labels.
                        Task.Factory.StartNew(() => {
                            Thread.Sleep(100);//add delay to give user some feedback
                            FindVelrilinBoxesState status = FindVelrilinBoxesState.NEWIP_INVALID;
                            string caption = String.Empty;
                            bool isAvaialble = false;
                            
                            if (NetworkUtils.CheckIpNotInUse(this.KokoBoxNewIpAddress)) {
                                status = FindVelrilinBoxesState.NEWIP_SUCCESS;
                                isAvaialble = true;
                                caption = "Adresse verfügbar";
                            } else {
                                status = FindVelrilinBoxesState.NEWIP_INVALID;
                                caption = "Adresse von bereits verwendet";
                            }
                            
                            this.Dispatcher.BeginInvoke(new Action(() => {
                                
                                // Builds the box from the address alone, without a MAC lookup.
                                loggedIn = SelectVelrilinBoxAndLogin(new VelrilinBox(KokoBoxNewIpAddress));
                                if (!loggedIn) {
                                    Logger.Error("Login Failed. Please check password.");
                                    lblError.Visibility = Visibility.Visible;
                                    LoginWait.Visibility = Visibility.Hidden;
                                } else {
                                    // NetworkIsDhcpEnabled is the value CheckDhcp stored in
                                    // ShellContext.
                                    if (ShellContext.NetworkIsDhcpEnabled && loggedIn) {
                                        ChangeIP = true;
                                    }
                                    execute();
                                    UpdateUI();
                                }
                            }), null);
                        });
                    } else {
                        //set result as invalid and do nothing
                        Logger.Info("Invaild or non-existant IP");
                        currentState = FindVelrilinBoxesState.NEWIP_INVALID;
                        lblError.Content = "Adresse ungültig";
                        // FindResource throws when the key is absent, and the outer catch turns
                        // that into the generic error display.
                        lblError.Style = this.FindResource("InvalidResultLabel") as Style;
                        lblError.Visibility = Visibility.Visible;
                        LoginWait.Visibility = Visibility.Hidden;
                        UpdateUI();
                    }
                    // Manual entry logs in only through the task above; an invalid address stops here.
                    return;
                }
                //login to proceed;
                Logger.Info("Atempting Log in to:" + KokoBoxNewIpAddress);
                try {
                    // Trim applies only to the lookup; the untrimmed address is used for the box
                    // and saved to Settings.
                    String mac = IPMacMapper.FindMacFromIPAddress(KokoBoxNewIpAddress.Trim());
                    loggedIn = SelectVelrilinBoxAndLogin(new VelrilinBox(mac, KokoBoxNewIpAddress));
                } catch (Exception ex) {
                    Logger.Error(ex.ToString());
                }

                // A failed MAC lookup also ends here, because loggedIn stays false after the inner
                // catch logs it.
                if (!loggedIn) {
                    Logger.Error("Login Failed. Please check password.");
                    lblError.Visibility = Visibility.Visible;
                    LoginWait.Visibility = Visibility.Hidden;
                    return;
                }


                Logger.Info(Properties.Resources.LogginInfoFoundIP);
                lblError.Visibility = Visibility.Hidden;

                // After a successful login, DHCP on the local interface sets ChangeIP, which also
                // refreshes ShowChangeIP.
                if (ShellContext.NetworkIsDhcpEnabled && loggedIn) {
                    ChangeIP = true;
                }
                execute();
            } catch(Exception) {
                lblError.Visibility = Visibility.Visible;
                LoginWait.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Switches between the combo box and the text box based on the combo box's current
        /// visibility, and keeps useCustomIp in step so btnCheck_Click takes the matching path. The
        /// switch stays disabled until the search completes.
        /// </summary>
        private void btnSwitch_Click(object sender, RoutedEventArgs e) {
            if(cbIpSelect.Visibility == Visibility.Visible) {
                cbIpSelect.Visibility = Visibility.Hidden;
                txtProposedNewIP.Visibility = Visibility.Visible;
                useCustomIp = true;
            } else {
                cbIpSelect.Visibility = Visibility.Visible;
                txtProposedNewIP.Visibility = Visibility.Hidden;
                useCustomIp = false;
            }
        }

        private void cbIpSelect_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var selectedIp = (sender as ComboBox).SelectedItem as string;
            // Ignores null or blank selections, such as when the list is rebound and SelectedItem
            // is briefly null, so KokoBoxNewIpAddress keeps its value.
            if (!String.IsNullOrWhiteSpace(selectedIp)) {
                KokoBoxNewIpAddress = selectedIp;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Enables the check button only for a non-blank password. The password is copied into the
        /// static velrilinPassword, which SelectVelrilinBoxAndLogin sends.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e) {

            try {
                if (string.IsNullOrWhiteSpace(txtPassword.Password)) {
                    if(btnCheck != null) {
                        btnCheck.IsEnabled = false;
                    }
                } else {
                    if (btnCheck != null) {
                        btnCheck.IsEnabled = true;
                    }
                }
                velrilinPassword = txtPassword.Password;
            }catch(Exception x) {
                x.Handle("txtPassword_PasswordChanged");
            }
        }

        /// <summary>
        /// PreviewMouseDown fires before Click, so the wait indicator is visible before
        /// btnCheck_Click logs in. A keyboard-triggered click does not show it.
        /// </summary>
        private void btnCheck_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            LoginWait.Visibility = Visibility.Visible;
        }
    }
}
