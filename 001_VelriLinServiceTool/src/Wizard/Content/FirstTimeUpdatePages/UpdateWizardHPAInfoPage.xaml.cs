/*
 * Shows an information page in the update wizard whose links open in an external process and whose
 * Next button goes to the KC page.
 */
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages {
    /// <summary>
    /// Interaktionslogik für UpdateWizardHPAInfoPage.xaml
    /// </summary>
    public partial class UpdateWizardHPAInfoPage : WizardPage {
        public UpdateWizardHPAInfoPage() {
            InitializeComponent();
        }

        private void Hyperlink_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            Hyperlink hyperlink = sender as Hyperlink;
            // Any sender that isn't a Hyperlink starts nothing, but the press is still marked
            // handled.
            if (hyperlink != null)
                Process.Start(hyperlink.NavigateUri.ToString());
            e.Handled = true;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e) {
            ShellContext.Navigation.GoToUpdateWizardKCPage();
        }

        private void btnNext_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // Double presses are swallowed so Next is not triggered twice.
            if (e.ClickCount >= 2)
                e.Handled = true;
        }
    }
}
