/*
 * Searches the network for Velrilin boxes in the background as soon as the page is built and adds
 * each new box to an observable list. Meanwhile it switches between a searching indicator, the
 * result list and a not-found message. Clicking a row makes that box the shell's current box, and
 * the page is valid once any box is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using FontAwesome.WPF;


using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.utils;
using VelriLin.ServiceTool.Wizard.Base;











using Parent = System.Windows.DependencyObject;



namespace VelriLin.ServiceTool.Wizard.Content
{
    public partial class Testing : WizardPage
    {

        public ObservableCollection<TiAssist.Core.Connector.VelrilinBox> VelrilinBoxes { get; set; } = new ObservableCollection<VelrilinBox>();
        public Testing()
        {
            InitializeComponent(); 
            // Not awaited, so the page appears while the search runs.
            DiscoverVelrilinBoxes();
        }

        private async Task DiscoverVelrilinBoxes()
        {
            this.FindAllDravezaCheck.Visibility = Visibility.Visible;
            MainListViewDravezaBoxes.Visibility = Visibility.Hidden;
            FindAllDravezaOK.Visibility = Visibility.Hidden;
            FindAllDravezaInvalid.Visibility = Visibility.Hidden;
            TextNotFoundVelrilinBox.Visibility = Visibility.Hidden;

            // The await resumes on the UI thread, so the visibility changes below are allowed.
            await DoFindKocobox();

            if (VelrilinBoxes.Count > 0)
            {
                this.FindAllDravezaCheck.Visibility = Visibility.Hidden;
                MainListViewDravezaBoxes.Visibility = Visibility.Visible;
                FindAllDravezaOK.Visibility = Visibility.Visible;
            }
            else
            {

                this.FindAllDravezaCheck.Visibility = Visibility.Hidden;                
                FindAllDravezaInvalid.Visibility = Visibility.Visible;
                TextNotFoundVelrilinBox.Visibility = Visibility.Visible;


            }
        }

        private async Task DoFindKocobox()
        {
            // asynchron ausführen
            Task<List<VelrilinBox>> task = Task.Run(() => VelriLin.ServiceTool.utils.ConnectivityCheckUtils.FindAllVelrilinBoxesTask());

            // The search runs on a thread-pool thread through Task.Run. Contains uses the box's
            // equality, so a box already listed is not added twice.
            List<VelrilinBox> listVelrilinBoxes = await task;
            foreach (VelrilinBox box in listVelrilinBoxes)
            {
                if (!VelrilinBoxes.Contains(box))
                    VelrilinBoxes.Add(box);
            }
        }

     

        private void MainListViewDravezaBoxes_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null after a click on empty space; the previously chosen box then
            // stays current.
            object obj = (sender as ListView).SelectedItem;
            if (obj != null)
            {
                VelrilinBox box = obj as VelrilinBox;
                if (box != null)
                {

                    ShellContext.VelrilinBoxInstance = box;

                }
            }

            Validate();
        }

        public override WizardValidationResult GetValidation()
        {               
            // Valid when any box is set in ShellContext, not only one picked from this list.
            if (ShellContext.VelrilinBoxInstance == null)
            {
                return new WizardValidationResult(false, false);
            }
            else
            {

                return new WizardValidationResult(true, true );
            }
        }

    }

}
