/*
 * Shows the card-terminal update step of the first-time update wizard. The constructor queues one
 * task and starts it at once, so loading begins as soon as the page is built. The task takes the
 * connected terminals, refreshes each one's data and then the download data, and fills the update
 * list. Every path through the task, including failure, ends by hiding the loading image and
 * enabling Next through the application Dispatcher. Next then leads to the configuration page.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.Controls;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System;
using System.Linq;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages {
    public partial class UpdateWizardCTUpdatePage : WizardPage {

        public AsyncExecuter Executer { get; set; }

        public UpdateWizardCTUpdatePage() {
            this.InitializeComponent();

            // The executer is kept in a public property and holds a single task that runs
            // DoStuffAsync.
            Executer = new AsyncExecuter();
            Executer.addTask(new AsyncTask<Object>("Do Stuff", DoStuffAsync));
            Executer.execute();
        }
        public void DoStuffAsync(IAsyncTask asyncTask) {
            try {
                // Only rows whose CONNECTED value, upper-cased, equals "JA" are kept, so the
                // comparison ignores case.
                var cts = ShellContext.VelrilinBoxInstance.GetCardTerminals().rows.Where(x => x.CONNECTED.ToUpper() == "JA");
                var ctids = cts.Select(x => x.CTID).ToList();
                // With no connected terminal, the refresh and the list setup are skipped and the
                // page only unblocks Next.
                if (ctids == null || ctids.Count == 0) {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate {
                        imgLoadingCT.Visibility = System.Windows.Visibility.Hidden;
                        btnNext.IsEnabled = true;
                    });
                    return;
                }
                foreach (string ctid in ctids) {
                    ShellContext.VelrilinBoxInstance.RefreshCTData(ctid);

                }
                // Download data is refreshed once, after all terminals, before the update info is
                // read for the list.
                ShellContext.VelrilinBoxInstance.RefreshDownloadData();

                System.Windows.Application.Current.Dispatcher.Invoke(delegate {
                    // The list is filled inside the Dispatcher call because it is a control on
                    // this page.
                    CTUpdates.Init(ShellContext.VelrilinBoxInstance.GetCardTerminalUpdateInfo());
                    imgLoadingCT.Visibility = System.Windows.Visibility.Hidden;
                    btnNext.IsEnabled = true;
                });
            }
            catch (Exception) {
                Logger.Error("Async activity failed for UpdateWizardCTUpdatePage");
                // The wizard must not hang here: the spinner goes and Next is enabled.
                System.Windows.Application.Current.Dispatcher.Invoke(delegate {
                    imgLoadingCT.Visibility = System.Windows.Visibility.Hidden;
                    btnNext.IsEnabled = true;
                });
            }
        }

        private void btnNext_Click(object sender, System.Windows.RoutedEventArgs e) {
            ShellContext.Navigation.GoToUpdateWizardConfigPage();
        }

        private void btnNext_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // A press with ClickCount of 2 or more is marked handled, so a double click can't act
            // as a second click on Next.
            if (e.ClickCount >= 2)
                e.Handled = true;
        }
    }
}
