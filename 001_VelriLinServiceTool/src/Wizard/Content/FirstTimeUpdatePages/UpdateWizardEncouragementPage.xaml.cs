/*
 * Shows the first-time wizard's encouragement page, with links that open in an external process
 * and a button that moves to the configuration-completion page.
 */
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages {
    /// <summary>
    /// Interaktionslogik für UpdateWizardEncouragementPage.xaml
    /// </summary>
    public partial class UpdateWizardEncouragementPage : WizardPage {

        public UpdateWizardEncouragementPage() {

            InitializeComponent();
            // Sets the shell's navigation flag as soon as this page is built.
            ShellContext.AllowNavigation = true;
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            try {
                Uri uri = ((Hyperlink)sender).NavigateUri;
                // Starts the link's original URI string as a process; if that throws, the error is
                // ignored and the event stays unhandled.
                Process.Start(uri.OriginalString);
                e.Handled = true;
            }
            catch (Exception) {
            }
        }

        private void btnInstallEhealth_Click(object sender, RoutedEventArgs e) {
            ShellContext.Navigation.Go(Navigation.PageNames.FTWIZARD_CONFIGURATION_COMPLETION);
        }
    }
}
