/*
 * Page listing the active card terminals. On construction it reads the box's information model and
 * adds one InfoModelCT control to stkPnl for each terminal whose CORRELATION is exactly "ACTIV".
 * Next goes to the hardware-finished page.
 */
using VelriLin.ServiceTool.Controls;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System; using System.Linq;
using System.Windows;
using TiAssist.Core.Model;


namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    /// <summary>
    /// Interaktionslogik für InfoModelPage.xaml
    /// </summary>
    public partial class InfoModelPage : WizardPage
    {
        InfoModel iM;
        const string konnectorFilter = "Konnektor";
        public InfoModelPage()
        {
            InitializeComponent();
            iM = ShellContext.VelrilinBoxInstance.GetInformationModel();
            // The match is exact and case-sensitive; terminals with any other value are not shown.
            var cts = ShellContext.VelrilinBoxInstance.GetCardTerminals().rows.Where(x => x.CORRELATION == "ACTIV");
            foreach (var ct in cts)
            {
                stkPnl.Children.Add(new InfoModelCT(ct));
            }
            
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            
            ShellContext.Navigation.GoToInstallHArdwareFinishedPage();
        }
    }
}
