/*
 * Ends a hardware round: the user can go back to the wizard page at index 3 to repeat the
 * installation, or go on to card terminal pairing, which needs a box connection first.
 */
using System.Windows;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;

namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    /// <summary>
    /// Interaktionslogik für EncouragementPage.xaml
    /// </summary>
    public partial class EncouragementPage : WizardPage
    {
        public EncouragementPage()
            : base()
        {
            InitializeComponent();
        }
        private void RepeatInstall_Click(object sender, RoutedEventArgs e)
        {
            // Goes to the page at wizard index 3, the same page the keyboard preparation page uses
            // for Back.
            ShellContext.Navigation.Go(3);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Without a connection the login modal runs first. Its callback returns to the first
            // wizard page if login produced no connection and opens the pairing page otherwise;
            // the pairing page's constructor makes the same check.
            if (ShellContext.VelrilinBoxInstance == null)
            {
                ShellContext.Shell.Modal.Show(new LoginModal(), () =>
                {
                    if (ShellContext.VelrilinBoxInstance == null)
                    {
                        ShellContext.Navigation.Go(0);
                    }
                    else
                    {
                        ShellContext.Navigation.GoToCTPairPage();
                    }
                });
            }
            else
            {
                ShellContext.Navigation.GoToCTPairPage();
            }
        }
    }
}
