/*
 * Lets the user continue to the e-health install page only if the box's info service reports major
 * version 2 or higher. Otherwise it shows an error modal that navigates on when closed. Hyperlinks
 * are opened outside the tool.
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

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for EHealthPrep.xaml
    /// </summary>
    public partial class EHealthPrep : WizardPage
    {
        public EHealthPrep()
        {
            InitializeComponent();
        }

        public bool CheckIisNewVersion()
        {
            var versionNumber = ShellContext.VelrilinBoxInstance.GetInfoServiceDetails();

            // Example: "1.9.3" gives major 1 and returns false; "2.0" returns true. A non-numeric
            // first part makes int.Parse throw.
            var arrayVersionNumber = versionNumber.Split('.');
            if (int.Parse(arrayVersionNumber[0]) < 2)
                return false;

            return true;
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {

            if (!CheckIisNewVersion())
            {
                // The ModalMessage is built through the dispatcher on the UI thread; the callback
                // navigates after the modal closes.
                ShellContext.Shell.Modal.Show(
                        this.Dispatcher.Invoke(() =>
                        new ModalMessage(
                        Properties.Resources.ErrEhealthFailedText,
                        Properties.Resources.ErrEhealthFailedTitle,
                        "OK")
                        ),
                        () =>
                        {
                            ShellContext.Navigation.Go(1);
                        });
            }
            else
            {
                ShellContext.Navigation.GoToEhealthInstallPage();
            }
        }

        private void Hyperlink_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
            {
                // Opens the link's target with the system's default handler for that address.
                Process.Start(link.NavigateUri.ToString());
            }
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The event's own address is ignored; the disclaimer address from the core resources
            // is opened instead.
            var url = ResourceUtil.GetExp(() => TiAssist.Core.TiAssistCore.HyperLinkDisclaimer);
            Process.Start(url);
        }
    }
}
