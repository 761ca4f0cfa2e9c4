/*
 * Asks a yes/no question in a plain Window rather than a ModalPage, and reports the answer through
 * DialogResult: true for Yes, false for No. The overloads set the question and optionally the
 * title; the parameterless one keeps the XAML defaults.
 */
namespace VelriLin.ServiceTool.Modal.Content
{
    using System.Windows;

    /// <summary>
    /// Interaktionslogik für ModalYesNo.xaml
    /// </summary>
    public partial class ModalYesNo : Window
    {
        public ModalYesNo(string message)
        {
            this.InitializeComponent();
            this.txtMessage.Text = message;
        }

        public ModalYesNo(string message, string windowName)
        {
            this.InitializeComponent();
            this.txtMessage.Text = message;
            this.Title = windowName;
        }

        public ModalYesNo()
        {
            this.InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, this value is what ShowDialog returns to
            // the caller.
            this.DialogResult = true;
            Close();
        }


        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
