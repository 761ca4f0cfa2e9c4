/*
 * Shows the keyboard preparation step. Next goes to the keyboard connect page, Back goes to the
 * wizard page at index 3, and a picture opens enlarged in a rectangular image modal when clicked.
 */
using System.Windows;
using System.Windows.Input;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    /// <summary>
    /// Interaktionslogik für PrepareCherryKeyboardPage.xaml
    /// </summary>
    public partial class PrepareCherryKeyboardPage : WizardPage
    {
        public PrepareCherryKeyboardPage()
            : base()
        {
            InitializeComponent();
        }
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            ShellContext.Navigation.GoToCherryKeyboardConnectPage();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShellContext.Shell.Modal.Show(new ImageViewModal(((System.Windows.Controls.Image)sender).Source, ImageViewModal.SizeType.RECTANGLE, Title), null, true);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Back goes to the page at wizard index 3 rather than to a named page.
            ShellContext.Navigation.Go(3);
        }
        private void btnNext_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the second press of a double click as handled in the preview phase stops it
            // from reaching the button, so Next fires only once.
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
            }
        }
    }
}
