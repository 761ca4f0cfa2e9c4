/*
 * A disclaimer dialog whose confirm button is switched on and off by the checkbox's checked and
 * unchecked handlers. Confirming records acceptance in ShellContext.Settings.AcctepedDisclaimer
 * and closes the dialog. Hyperlinks open through Process.Start in an external process instead of
 * navigating inside WPF.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using VelriLin.ServiceTool.Modal.Base;
using VelriLin.ServiceTool.Shell;
using TiAssist.Core;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaction logic for DisclaimerController.xaml
    /// </summary>
    public partial class DisclaimerController : ModalPage
    {
        private bool _disclaimerAcceptedChecked;

        public DisclaimerController()
        {
            InitializeComponent();
        }


        public bool DisclaimerAcceptedChecked
        {
            get => _disclaimerAcceptedChecked;
            set
            {
                _disclaimerAcceptedChecked = value;
                OnPropertyChanged("DisclaimerAcceptedChecked");
            }
        }

        // Event handlers
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Ignores the link's own target and opens the address resolved from
            // TiAssistCore.HyperLinkDisclaimer.
            var uri = ResourceUtil.GetExp(() => TiAssistCore.HyperLinkDisclaimer);
            Process.Start(uri);
        }

        private void Hyperlink_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Hyperlink link)
            {
                // Opens the link's NavigateUri as soon as the mouse goes down. Marking the event
                // handled stops it from going any further.
                Process.Start(link.NavigateUri.ToString());
            }

            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Does not check the checkbox itself; this relies on btnConfirm being enabled only
            // while the box is checked.
            ShellContext.Settings.AcctepedDisclaimer = true;
            Close();
        }

        private void chkUncheck(object sender, RoutedEventArgs e)
        {
            btnConfirm.IsEnabled = false;
        }

        private void chkSet(object sender, RoutedEventArgs e)
        {
            btnConfirm.IsEnabled = true;
        }
    }
}
