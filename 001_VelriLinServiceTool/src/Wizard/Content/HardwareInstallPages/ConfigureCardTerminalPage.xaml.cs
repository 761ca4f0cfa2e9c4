/*
 * Shows one step of the card terminal setup. A picture opens enlarged when clicked, Next goes to
 * the terminal pairing page and Back goes to the connector connect page.
 */
using System.Windows;
using System.Windows.Input;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    /// <summary>
    /// Interaktionslogik für ConfigureCardTerminalPage.xaml
    /// </summary>
    public partial class ConfigureCardTerminalPage : WizardPage
    {
        public ConfigureCardTerminalPage()
            : base()
        {
            InitializeComponent();
            
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked image's source opens in a square image modal, titled with this page's
            // Title.
            ShellContext.Shell.Modal.Show(new ImageViewModal(((System.Windows.Controls.Image)sender).Source, ImageViewModal.SizeType.SQUARE, Title), null, true);
        }


        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            ShellContext.Navigation.GoToCTPairPage();
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            ShellContext.Navigation.GoToConnectorConnectPage();
        }
        private void btnNext_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The second press of a double click is marked handled in the preview phase. It then
            // never reaches the button, so the click cannot navigate a second time.
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
            }
        }
    }
}
