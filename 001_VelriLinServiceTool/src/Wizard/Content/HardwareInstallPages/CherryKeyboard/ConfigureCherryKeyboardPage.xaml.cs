/*
 * Page for the Cherry keyboard configuration step of the hardware wizard. Back returns to the
 * keyboard connect page and Next goes to card terminal pairing. Clicking an image opens its source
 * enlarged in a modal, and hyperlinks open through Process.Start.
 */
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages.CherryKeyboard
{
    /// <summary>
    /// Interaktionslogik für ConfigureCherryKeyboardPage.xaml
    /// </summary>
    public partial class ConfigureCherryKeyboardPage : WizardPage
    {
        public ConfigureCherryKeyboardPage()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            ShellContext.Navigation.GoToCTPairPage();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Passes the link's original string to Process.Start so the system's default
                // handler opens it. If that throws, the exception is swallowed and the event stays
                // unhandled.
                Uri uri = ((Hyperlink)sender).NavigateUri;
                Process.Start(uri.OriginalString);
                e.Handled = true;
            }
            catch (Exception)
            {

            }
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Shows the clicked image's source in a rectangular modal titled with the page title.
            ShellContext.Shell.Modal.Show(new ImageViewModal((sender as Image).Source, ImageViewModal.SizeType.RECTANGLE, Title));
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            ShellContext.Navigation.GoToCherryKeyboardConnectPage();
        }

        private void btnNext_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // The second click of a double click is marked handled so Next cannot fire twice.
            if (e.ClickCount >= 2)
            {

                e.Handled = true;
            }
        }
    }
}
