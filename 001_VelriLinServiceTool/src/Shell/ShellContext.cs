/*
 * Holds process-wide static state that the shell and the utility classes share. CheckDhcp writes
 * the local address, the adapter name and the DHCP flag here. The box search and the
 * online/offline helpers read those values, along with the selected box. Settings are loaded from
 * disk when the type is first initialised. The singleton instance carries no data, because every
 * member is static.
 */
using System.Reflection;
using log4net;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using VelriLin.ServiceTool.utils;

namespace VelriLin.ServiceTool.Shell
{
    public sealed class ShellContext
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Stays true until CheckDhcp overwrites it, so RemoveFallbackIp does nothing before that
        /// check has run.
        /// </summary>
        public static bool NetworkIsDhcpEnabled = true;

        public static string NetworkInterfaceIpAddress { get; set; }
        public static string DravezaBoxIp { get; set; }
        public static string DravezaBoxMac { get; set; }
        public static string DravezaBoxNewIpAddress { get; set; }
        public static VelrilinBox VelrilinBoxInstance { get; set; }
        public static string FWUpdateTarget { get; set; }
        public static UpdateResponse VelrilinBoxUWUpdate { get; set; }
        public static bool ShouldChangeIP { get; set; }
        public static string NetworkAdapterName { get; set; }
        public static bool UpdateSet { get; set; } = false;
        public static bool LoginSucceded { get; set; } = false;
        public static bool AllowNavigation { get; set; } = true;

        /// <summary>
        /// Initialised once during static initialisation; a missing or unreadable settings file
        /// yields a default SettingsData rather than an exception.
        /// </summary>
        public static SettingsData Settings { get; set; } = SettingsUtils.DeSerializeObject();
        public static ShellWindow Shell { get; set; }
        public static ShellNavigation Navigation { get; set; }

        public static bool IsTestmode{ get; set; }

        private ShellContext()
        {
        }

        /// <summary>
        /// Exists only to back Instance; all state lives in the static members.
        /// </summary>
        private static readonly ShellContext instance = new ShellContext();

        public static ShellContext Instance
        {
            get
            {
                return instance;
            }
        }

        public static bool ShowNavigation { get; internal set; }
    }
}
