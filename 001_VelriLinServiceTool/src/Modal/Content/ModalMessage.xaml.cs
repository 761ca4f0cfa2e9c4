/*
 * Shows a message with a single accept button that closes the page; constructor overloads can also
 * set the button caption and the title.
 */
namespace VelriLin.ServiceTool.Modal.Content
{
    using VelriLin.ServiceTool.Modal.Base;
    using System;
    using System.Windows;

    /// <summary>
    /// Interaktionslogik für ModalMessage.xaml
    /// </summary>
    public partial class ModalMessage : ModalPage
    {
        private string displayMessage;

        /// <summary>
        /// Change notification is raised under the property's own spelling, which bindings must
        /// match; the constructors write txtErrorMessage directly and never go through this
        /// property.
        /// </summary>
        public string DisplayMeesage
        { get 
                {
                return displayMessage;
            } 
          set
                { 
                  displayMessage = value;
                  OnPropertyChanged("DisplayMeesage");
                }
        }

        public ModalMessage(string Message)
        {
            this.InitializeComponent();
            this.txtErrorMessage.Text = Message;
        }

        public ModalMessage(string Message, string Button)
        {
            this.InitializeComponent();
            this.txtErrorMessage.Text = Message;
            this.Accept.Content = Button;
        }

        public ModalMessage(string Message, string Title, string Button)
        {
            this.InitializeComponent();
            this.txtErrorMessage.Text = Message;
            this.Title = Title;

            // A null or empty caption keeps the button content defined in XAML, whereas the
            // two-argument overload assigns it unconditionally.
            if (!String.IsNullOrEmpty(Button)) 
                this.Accept.Content = Button;
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
