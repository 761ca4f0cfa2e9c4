/*
 * Entry page of the update wizard; its Next button goes straight to the KC page, the same target
 * as the HPA info page.
 */
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System.Windows;

namespace VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages {
    /// <summary>
    /// Interaktionslogik für UpdateWizardMainPage.xaml
    /// </summary>
    public partial class UpdateWizardMainPage : WizardPage {
        public UpdateWizardMainPage() {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e) {
            ShellContext.Navigation.GoToUpdateWizardKCPage();
        }
    }
}
