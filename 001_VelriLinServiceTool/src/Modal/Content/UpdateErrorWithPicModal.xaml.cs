/*
 * A modal page whose accept button closes it through ModalPage.Close, which first runs onClose and
 * then closes the shell's modal.
 */
using VelriLin.ServiceTool.Modal.Base;
using System.Windows;
using System.Windows.Controls;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaction logic for UpdateErrorWithPicModal.xaml
    /// </summary>
    public partial class UpdateErrorWithPicModal : ModalPage
    {
        public UpdateErrorWithPicModal()
        {
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
