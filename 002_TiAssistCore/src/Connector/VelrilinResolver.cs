/*
 * Looks for boxes on the local network by the MAC prefix in DRAVEZA_MAC_PREFIX. IPMacMapper is
 * queried first, and if it finds nothing, FindDraveZaBoxes pings across the interface's subnet and
 * queries again. The ping replies are ignored; only the MAC lookup that follows decides the
 * result. The static VelrilinBoxes list and pingCounts counter are shared between the sweep loop
 * and the PingCallback workers, which stop pinging once a box is known. FindAvailableIp runs its
 * own sequential sweep to pick an address that does not answer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TiAssist.Core.Utils;
using System.Net.NetworkInformation;
using System.Threading;

namespace TiAssist.Core.Connector
{
    /// <summary>
    /// Helper class for KoCos. Used to discover KoCos in a network.
    /// </summary>
    public class VelrilinResolver
    {
        /// <summary>
        /// Latest lookup result. PingCallback reads it on pool threads while FindDraveZaBoxes
        /// replaces it.
        /// </summary>
        private static List<VelrilinBox> VelrilinBoxes;
        private const string DRAVEZA_MAC_PREFIX = "00-25-F4";
        /// <summary>
        /// Completed pings in the current sweep. Workers raise it with Interlocked,
        /// FindDraveZaBoxes polls it, and it is reset to 0 before each sweep.
        /// </summary>
        private static int pingCounts = 0;

        /// <summary>
        /// Tries to discover VelriLin 
        /// </summary>
        public static List<VelrilinBox> FindDraveZaBoxes(string networkInterfaceIpAddress, bool isFallback=false)
        {
            // If this first lookup finds anything, or no interface address is given, it is
            // returned without any scan.
            VelrilinBoxes = InternalFindVelrilinBox();

            if (VelrilinBoxes.Count == 0 && !string.IsNullOrWhiteSpace(networkInterfaceIpAddress))
            {
                // These pool limits are process-wide and stay in effect after the scan.
                ThreadPool.SetMaxThreads(100, 100);
                ThreadPool.SetMinThreads(50, 50);

                string[] addressParts = networkInterfaceIpAddress.Split('.');

                // Needs at least four dot-separated parts; otherwise the first lookup result is
                // returned.
                if (addressParts.Length > 3)
                {
                    pingCounts = 0;
                    if (!isFallback)
                    {
                        // Scan network. Doesn't have to be C class address space. Can be the server address space. Good for Docker
                        var netIpFormat = string.Format("{0}.{1}.{2}.{3}", addressParts[0], addressParts[1], addressParts[2], "XX");

                        // Parallel.For's upper bound is exclusive, so i runs from 1 to 253. Each i
                        // gets a dedicated thread that pings a.b.c.i with a 100 ms timeout.
                        Parallel.For(1, 254, i =>
                        {
                            var thread = new Thread(() =>
                                {
                                    using (var ping = new Ping())
                                    {
                                        var replacedIp = netIpFormat.Replace("XX", i.ToString());
                                        try
                                        {
                                            ping.Send(replacedIp, 100);
                                            Logger.Info(String.Format("Ping to {0}", replacedIp));
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionExtensions.Handle(ex, "FindDraveZaBoxes");
                                        }
                                        finally
                                        {
                                            Interlocked.Increment(ref pingCounts);
                                        }
                                    }
                                });
                            thread.Start();
                        });

                        // Blocks until all 253 threads have counted their ping, checking every 500
                        // ms, then waits 5 s more before the last lookup.
                        while (pingCounts < 253) { Thread.Sleep(500); }

                        Thread.Sleep(5000);
                    }
                    else
                    {
                        // Scan network. Doesn't have to be C class address space. Can be the server address space. Good for Docker
                        var netIpFormat = string.Format("{0}.{1}.{2}.{3}", addressParts[0], addressParts[1], "YY", "XX");
                        // 253 third-octet values times 253 hosts each: 253 × 253 = 64009 pings if
                        // every block is queued.
                        int range = 64009;
                        // Walks a.b.1.x through a.b.253.x, queuing 253 pool pings per block. Every
                        // fifth block it pauses 500 ms and looks up again, and it stops queuing
                        // once a box is found.
                        for (int rangeCounter = 1; rangeCounter < 254; rangeCounter++)
                        {
                            var rangeSpecificIp = netIpFormat.Replace("YY", rangeCounter.ToString());
                            Logger.Info(String.Format("Ping to {0} range started", rangeSpecificIp));
                            for (int i = 1; i < 254; i++)
                            {
                                ThreadPool.QueueUserWorkItem(new WaitCallback(PingCallback), rangeSpecificIp.Replace("XX", i.ToString()));
                            }
                            Logger.Info(String.Format("Ping to {0} range end", rangeSpecificIp));
                            if (rangeCounter % 5 == 0)
                            {
                                Thread.Sleep(500);
                                VelrilinBoxes = InternalFindVelrilinBox();
                            }
                            if (VelrilinBoxes.Count > 0)
                            {
                                break;
                            }
                        }

                        // Skipped if a box was already found. Otherwise it polls every 5 s until
                        // all 64009 pings have counted or a lookup finds a box.
                        while (pingCounts < range && VelrilinBoxes.Count == 0)
                        {
                            Thread.Sleep(5000);
                            Logger.Debug("pingCounts : "+ pingCounts);
                            VelrilinBoxes = InternalFindVelrilinBox();
                        }

                        Thread.Sleep(5000);
                    }
                    VelrilinBoxes = InternalFindVelrilinBox();
                }
            }

            return VelrilinBoxes;
        }

        /// <summary>
        /// Pings a.b.c.250 down to a.b.c.1 one at a time with a 100 ms timeout. It returns the
        /// first address whose reply is TimedOut or DestinationUnreachable, or whose Send throws
        /// TimeoutException. Other exceptions are logged and the scan goes on. It returns an empty
        /// string if every address answers or the input has fewer than four parts, and a null input
        /// throws, is logged and rethrown. The worst case waits about 250 × 100 ms = 25 s.
        /// </summary>
        public static string FindAvailableIp(string networkInterfaceIpAddress)
        {
            try
            {
                string result = string.Empty;
                string[] addressParts = networkInterfaceIpAddress.Split('.');

                if (addressParts.Length > 3)
                {
                    // Scan network. Doesn't have to be C class address space. Can be the server address space. Good for Docker
                    var netIpFormat = string.Format("{0}.{1}.{2}.{3}", addressParts[0], addressParts[1], addressParts[2], "XX");

                    for (int i = 250; i > 0; i--)
                    {
                        using (var ping = new Ping())
                        {
                            var replacedIp = netIpFormat.Replace("XX", i.ToString());
                            try
                            {
                                PingReply reply = ping.Send(replacedIp, 100);
                                Logger.Info(String.Format("Ping to {0} response: {1}", replacedIp, reply.Status.ToString()));
                                if (reply.Status == IPStatus.TimedOut || reply.Status == IPStatus.DestinationUnreachable)
                                {
                                    result = replacedIp;
                                    break;
                                }
                            }
                            catch (TimeoutException)
                            {
                                result = replacedIp;
                                break;
                            }
                            catch (Exception ex)
                            {
                                ExceptionExtensions.Handle(ex, "FindAvailableIp");
                            }
                        }
                    }
                }

                return result;
            }
            catch(Exception ex)
            {
                Logger.Error(ex.Message + " | list not initilized| FindAvailableIp");
                throw ex;
            }
        }

        /// <summary>
        /// Pool worker for the fallback sweep, with the address string as state. Once a box is
        /// known it returns without pinging or counting, so the queued work drains quickly. Every
        /// ping it does send is counted in finally, even when it fails.
        /// </summary>
        private static void PingCallback(object state)
        {
            if (VelrilinBoxes.Count > 0) return;
            var ip = state.ToString();
            using (var ping = new Ping())
            {
                try
                {
                    ping.Send(ip, 20);
                }
                catch (Exception ex)
                {
                    ExceptionExtensions.Handle(ex, "PingCallback");
                }
                finally
                {
                    Interlocked.Increment(ref pingCounts);
                }
            }
        }

        /// <summary>
        /// Turns each IP/MAC pair that IPMacMapper reports for the prefix into a VelrilinBox. An
        /// empty list means nothing matched, and exceptions from the mapper reach the caller.
        /// </summary>
        private static List<VelrilinBox> InternalFindVelrilinBox()
        {
            try
            {
                List<VelrilinBox> allDravezaBoxes = new List<VelrilinBox>();
                var ipmacs = IPMacMapper.FindFromMacAddress(DRAVEZA_MAC_PREFIX);
                foreach (IPMacMapper.IPAndMac item in ipmacs)
                {
                    allDravezaBoxes.Add(new VelrilinBox(item.MAC, item.IP));
                }
                return allDravezaBoxes;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    }
}
