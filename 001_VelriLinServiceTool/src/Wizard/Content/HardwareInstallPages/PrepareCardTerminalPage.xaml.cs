/*
 * Page for preparing the card terminal. Next goes to the connector connect page, Back calls Go
 * with 3, and clicking an image shows it enlarged in a square modal.
 */
using VelriLin.ServiceTool.Modal;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    /// <summary>
    /// Interaktionslogik für PrepareCardTerminalPage.xaml
    /// </summary>
    public partial class PrepareCardTerminalPage : WizardPage
    {
        public PrepareCardTerminalPage()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            ShellContext.Navigation.GoToConnectorConnectPage();
        }


        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {

            ShellContext.Navigation.Go(3);
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the square size type, unlike the keyboard pages, which use rectangle.
            ShellContext.Shell.Modal.Show(new ImageViewModal((sender as Image).Source,
                ImageViewModal.SizeType.SQUARE, Title));
        }

        private void btnNext_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // The second press of a double click is marked handled so Next only navigates once.
            if (e.ClickCount >= 2)
            {

                e.Handled = true;
            }
        }
    }
}
