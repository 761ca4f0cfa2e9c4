/*
 * Shows the pairing modal page: its constructor runs the ModalPage base constructor, then
 * InitializeComponent loads the XAML-defined controls, with no added logic.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using System.Net.NetworkInformation;
using System.Windows;
using log4net;
using System.Xml.Serialization;
using TiAssist.Core.Utils;
using TiAssist.Core.Connector;

namespace VelriLin.ServiceTool.Modal.Content {
    public partial class PairingModal : VelriLin.ServiceTool.Modal.Base.ModalPage {
        public PairingModal() : base() {
            
            InitializeComponent();
        }
    }
}
