/*
 * Page for the Cherry keyboard connect step, sitting between the prepare and configure pages. Next
 * goes to configuration, Back to preparation, and clicking an image enlarges it in a rectangular
 * modal.
 */
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages.CherryKeyboard
{
    /// <summary>
    /// Interaktionslogik für ConnectCherryKeyboardPage.xaml
    /// </summary>
    public partial class ConnectCherryKeyboardPage : WizardPage
    {
        public ConnectCherryKeyboardPage()
        {
            InitializeComponent();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShellContext.Shell.Modal.Show(new ImageViewModal((sender as Image).Source, ImageViewModal.SizeType.RECTANGLE, Title));

        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            ShellContext.Navigation.GoToCherryKeyboardConfigurePage();
        }
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {

            ShellContext.Navigation.GoToCherryKeyboardPreparePage();
        }

        private void btnNext_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // A double click is cut to one Next click by handling the second press before Click
            // fires.
            if (e.ClickCount >= 2)
            {

                e.Handled = true;
            }
        }

    }
}
