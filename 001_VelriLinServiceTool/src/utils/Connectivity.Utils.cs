/*
 * Runs the network and box checks for the service tool. Each check takes an IAsyncTask and reports
 * problems through task.Failure instead of throwing. CheckDhcp determines the local IPv4 address
 * and its adapter, then records them and the DHCP flag in ShellContext. FindAllVelrilinBoxesTask
 * searches from that recorded address, so it depends on CheckDhcp having run first. The
 * online/offline helpers act on ShellContext.VelrilinBoxInstance and need it set. RemoveFallbackIp
 * depends on the adapter name and DHCP flag from CheckDhcp.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using VelriLin.ServiceTool.Shell;
using TiAssist.Core;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.utils
{
    public static class ConnectivityCheckUtils
    {
        private static AsyncExecuter _executer;
        public static ObservableCollection<VelrilinBox> velrilinBoxesObservable;

        public static IAsyncTask CurrentTask { get; set; }

        public static AsyncExecuter Executer { get => _executer; set => _executer = value; }

        public static void CheckPort(IAsyncTask task)
        {
            // Bit of a hack! We should wait at least one second so we can have a smooth UX.
            Thread.Sleep(1000);
        }
        
        /// <summary>
        /// Returns true when the local address and its adapter were found, and false otherwise. The
        /// DHCP result itself is published through ShellContext.NetworkIsDhcpEnabled, which a false
        /// return leaves unchanged.
        /// </summary>
        public static bool CheckDhcp()
        {
            // Method 1: Default IP check
            bool isUsingDhcp = false;
            string localAddress = string.Empty;

            try
            {
                // Constructing a UdpClient with a host connects the socket; for UDP this sends
                // nothing but makes the OS choose the outgoing local address, which is read next.
                using (var u = new UdpClient("8.8.8.8", 80))
                {
                    localAddress = ((IPEndPoint)u.Client.LocalEndPoint).Address.ToString();
                    u.Close();
                }

                // Set before the adapter search, so it is recorded even when no adapter matches
                // and the method returns false.
                ShellContext.NetworkInterfaceIpAddress = localAddress;

                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                NetworkInterface myNic = null;

                // The loops never break; if several adapters carry the same IPv4 address, the last
                // one found wins for both myNic and the stored name.
                foreach (var nic in nics)
                {
                    foreach (var ip in nic.GetIPProperties().UnicastAddresses)
                    {
                        // Only IPv4 entries are compared, because the local endpoint came from an
                        // IPv4 destination.
                        if (ip.Address.AddressFamily != AddressFamily.InterNetwork) continue;

                        if (localAddress != ip.Address.ToString()) continue;
                        myNic = nic;
                        ShellContext.NetworkAdapterName = nic.Name;
                    }
                }

                if (myNic == null)
                {
                    return false;
                }

                if (myNic.GetIPProperties().GetIPv4Properties().IsDhcpEnabled)
                {
                    isUsingDhcp = true;
                }
            }
            catch (SocketException e)
            {
                //Handle Exception if the network is unreachable
                if (e.SocketErrorCode == SocketError.NetworkUnreachable)
                {
                    // Only an unreachable network is shown to the user; any other socket error
                    // returns false silently.
                    MessageBox.Show("No Network Connectivity!");
                }
                return false;
            }
            catch
            {
                return false;
            }

            // Method 2: More specific DHCP check
            if (!isUsingDhcp && !string.IsNullOrEmpty(localAddress))
            {
                // Used only when the adapter reports static addressing, so a positive adapter flag
                // is never overridden here.
                isUsingDhcp = NetworkUtils.CheckDHCP(localAddress);
            }

            ShellContext.NetworkIsDhcpEnabled = isUsingDhcp;

            return true;
        }

        public static void CheckSisVpn(IAsyncTask task)
        {
            Logger.Debug("ConnectivityCheck BwSisVpnServers_DoWork");
            var reachable = false;
            var dnsresolver = new System.Collections.Generic.Dictionary<string, int>
            {
                { "_isakmp._udp.sis-extern.vpnzugd.telemed-ti.net", -1 }
            };
            try
            {
                // An exception is logged through Handle and leaves reachable false, so it ends in
                // the same task failure as an unreachable server.
                reachable = NetworkUtils.CheckDnsRecords(dnsresolver, 0.499);
            }
            catch (Exception exception)
            {
                exception.Handle("CheckSisVpn");
            }

            if (!reachable)
                task.Failure("IS VPN servers could not be reach!");
        }
        
        public static void CheckTiVpn(IAsyncTask task)
        {
            Logger.Debug("ConnectivityCheck BwTiVpnServers_DoWork");
            var reachable = false;
            var dnsresolver = new System.Collections.Generic.Dictionary<string, int>
            {
                { "_isakmp._udp.ti-extern.vpnzugd.telemed-ti.net", -1 }
            };
            try
            {
                reachable = NetworkUtils.CheckDnsRecords(dnsresolver, 0.499);
            }
            catch (Exception exception)
            {
                exception.Handle("CheckTiVpn");
            }

            if (!reachable)
                task.Failure("TI VPN servers could not be reach!");
        }
        
        public static void CheckDnsSec(IAsyncTask task)
        {
            Logger.Debug("ConnectivityCheck BwDnsSec_DoWork");
            if (!NetworkUtils.CheckDnsSec())
            {
                task.Failure("DnsSec is not enabled!");
                return;
            }
        }

        public static void CheckRegServers(IAsyncTask task)
        {
            Logger.Debug("ConnectivityCheck BwRegServers_DoWork");
            var reachable = false;
            var dnsresolver = new System.Collections.Generic.Dictionary<string, int>
            {
                { "_regserver._tcp.vpnzugd.telemed-ti.net", 8443 }
            };
            try
            {
                reachable = NetworkUtils.CheckDnsRecords(dnsresolver, 0.499);
            }
            catch (Exception exception)
            {
                exception.Handle("CheckRegServers");
            }

            if (!reachable)
                task.Failure("Registration servers could not be reach!");
        }

        public static void CheckInternetConnection(IAsyncTask task)
        {
            Logger.Debug("ConnectivityCheck BwInternetConnection_DoWork");
            // A failed ping marks the task failed but still returns normally.
            if (!NetworkUtils.ping("8.8.8.8"))
                task.Failure("Please check network connectivity");
        }

        public static System.Collections.Generic.List<VelrilinBox> FindAllVelrilinBoxesTask()
        {
            System.Collections.Generic.List<VelrilinBox> velrilinBoxes = new System.Collections.Generic.List<VelrilinBox>();
            // With a box already selected, the search and the minimum delay are skipped, and that
            // single box is returned.
            if (ShellContext.VelrilinBoxInstance != null)
            {
                velrilinBoxes.Add(ShellContext.VelrilinBoxInstance);
            }
            else
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                velrilinBoxes = VelrilinResolver.FindDraveZaBoxes(ShellContext.NetworkInterfaceIpAddress, false);
                sw.Stop();
                // Pads the search to at least 3000 ms; for example, a search taking 1200 ms is
                // followed by a 1800 ms sleep, while one taking 3500 ms is followed by none.
                if (sw.ElapsedMilliseconds < 3000)
                {
                    Thread.Sleep((int)(3000 - sw.ElapsedMilliseconds));
                }
            }
            return velrilinBoxes;
        }
        
        private static void SwitchOffline(IAsyncTask task)
        {
            var response = ShellContext.VelrilinBoxInstance.SetManagementOnline(VelrilinStates.DISABLE);
            // A NOP response counts as success, the same as OK.
            if (!response.OK && !response.NOP)
                task.Failure("Die Velrilin-Box konnte nicht in den Offline Modues versetzt werden");
        }
        private static void DownloadAccessCertificate(IAsyncTask task)
        {
            try
            {
                ShellContext.VelrilinBoxInstance.UseAuthenticationCertificate();
            }
            catch (Exception e)
            {
                // The failure is recorded on the task and the message is also shown in a dialog;
                // the exception does not propagate.
                task.Failure(e);
                MessageBox.Show(e.Message, "Alert");
            }
        }

        private static void RemoveFallbackIp(IAsyncTask task)
        {
            // Acts only on statically addressed adapters, using the adapter name recorded by
            // CheckDhcp.
            if (!ShellContext.NetworkIsDhcpEnabled)
            {
                string alternativeLocalIp = ResourceUtil.GetExp(() => TiAssistCore.FallbackIpAddress);
                NetworkUtils.RemoveFallbackNetworkAddress(ShellContext.NetworkAdapterName, alternativeLocalIp);
            }
        }

        /// <summary>
        /// Up to three attempts 1500 ms apart; shouldReset means the last attempt failed, and the
        /// loop ends on the first OK or NOP response.
        /// </summary>
        private static void SwitchOnline(IAsyncTask task)
        {
            var shouldReset = false;
            for (int i = 0; i < 3; i++)
            {
                var response = ShellContext.VelrilinBoxInstance.SetManagementOnline(VelrilinStates.ENABLE);
                if (!response.OK && !response.NOP)
                {
                    shouldReset = true;
                    // The sleep also follows the third failed attempt, so complete failure costs
                    // three calls plus 4500 ms.
                    Thread.Sleep(1500);
                }
                else
                {
                    shouldReset = false;
                    break;
                }
            }
            // The failure is reported, but execution continues, so the fallback address is still
            // removed.
            if (shouldReset)
                task.Failure("Die Velrilin-Box konnte nicht in den Online Modues versetzt werden");

            try
            {
                RemoveFallbackIp(task);
            }
            catch (Exception e)
            {
                // A removal error is reported only when the online switch succeeded, which keeps
                // the task from getting a second failure.
                if (!shouldReset)
                    task.Failure(e.Message);
            }
        }
    }
}
