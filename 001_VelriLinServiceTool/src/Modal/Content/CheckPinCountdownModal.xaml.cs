/*
 * A modal that closes itself 30 seconds after it is constructed. The constructor queues one task
 * on a new AsyncExecuter and starts it at once, and that task sleeps for 30000 ms before calling
 * Close.
 */
using VelriLin.ServiceTool.Modal.Base;
using VelriLin.ServiceTool.Controls;
using System.Windows;
using System.Windows.Controls;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaktionslogik für CheckPinCountdownModal.xaml
    /// </summary>
    public partial class CheckPinCountdownModal : ModalPage
    {
        public AsyncExecuter Executer { get; set; }
        public CheckPinCountdownModal()
        {
            InitializeComponent();
            Executer = new AsyncExecuter();
            Executer.addTask(new AsyncTask<object>("Show Timer", WaitAndClose));
            Executer.execute();
        }

        private void WaitAndClose(IAsyncTask asyncTask)
        {
            System.Threading.Thread.Sleep(30000);
            this.Close();
        }
    }
}
