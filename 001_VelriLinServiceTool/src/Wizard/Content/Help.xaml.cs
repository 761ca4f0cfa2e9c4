/*
 * Implements a help page that shows the running assembly's version and offers several links. Three
 * hyperlinks start Properties.Resources targets with Process.Start. One opens a disclaimer modal,
 * and one opens a local PDF if the file exists. GetValidation always reports the page as not
 * valid. The constructor switches the main window style, but only when a main window exists.
 */
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : WizardPage
    {
        /// <summary>
        /// A relative path, so File.Exists and Process.Start resolve it against the process's
        /// current directory.
        /// </summary>
        private const String pdfName = @"Extra\Datenschutzerklaerung VelriLinBox Service-Tool.pdf";

        public Help()
        {
            InitializeComponent();

            if(Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Style = (Style)Application.Current.Resources["AppWindowWithBackground"];
            }

            //Displays the current version
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            VersionNumber.Text = "v" + version;
        }

        public override WizardValidationResult GetValidation()
        {
            return new WizardValidationResult(false, true);
        }

        private void WizardPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Validate();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Handled, so the wizard frame does not also navigate to the link.
            e.Handled = true;
            try
            {
                // Only this handler catches failures from Process.Start; the other resource links
                // let exceptions propagate.
                System.Diagnostics.Process.Start(Properties.Resources.HelpLink1);
            }
            catch (Exception)
            {
            }
        }

        private void Hyperlink_RequestNavigate_1(object sender, RequestNavigateEventArgs e)
        {
            e.Handled = true;
            System.Diagnostics.Process.Start(Properties.Resources.HelpLink2);
        }

        private void hlDisclaimer_RequestNavigate(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var ctx = new DisclaimerController();
            // Shows the disclaimer modal with an empty callback.
            ShellContext.Shell.Modal.Show(ctx, () => {}, false);
        }

        private void hlPdf_RequestNavigate(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // If the file is missing, the click does nothing.
            if (File.Exists(pdfName))
                System.Diagnostics.Process.Start(pdfName);

        }

        private void Hyperlink_RequestNavigate_2(object sender, RequestNavigateEventArgs e)
        {
            e.Handled = true;
            System.Diagnostics.Process.Start(Properties.Resources.HelpLink3);
        }

    }
}
