/*
 * Takes an admin password for one card terminal and sends it to the box together with that
 * terminal's connection details. The caller sets TerminalModel and shows the window as a dialog;
 * OK acts only when a terminal is set, and Cancel just closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelriLin.ServiceTool.Shell;
using TiAssist.Core.Model;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaction logic for SetTerminalAdminPasswordModal.xaml
    /// </summary>
    public partial class SetTerminalAdminPasswordModal : Window
    {
        public SetTerminalAdminPasswordModal()
        {
            InitializeComponent();

        }

        public string AdminPassword { get; set; }

        public CardTerminalModel TerminalModel { get; set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (TerminalModel != null)
            {
                // The typed text is percent-escaped with Uri.EscapeDataString, and that escaped
                // form is both kept in AdminPassword and sent.
                this.AdminPassword = Uri.EscapeDataString(TxtPassword.Text);
                // An empty or null ADMIN_USERNAME falls back to "admin"; the other fields are
                // copied from TerminalModel.
                var ctUpdateModel = new CTUpdateModel
                {
                    ADMIN_PASSWORD = AdminPassword,
                    ADMIN_USERNAME = string.IsNullOrEmpty(TerminalModel.ADMIN_USERNAME) ? "admin" : TerminalModel.ADMIN_USERNAME,
                    CTID = TerminalModel.CTID,
                    HOSTNAME = TerminalModel.HOSTNAME,
                    IP_ADRESS = TerminalModel.IP_ADRESS,
                    TCP_PORT = TerminalModel.TCP_PORT
                };
                ShellContext.VelrilinBoxInstance.SetTerminalAdminPassword(this.AdminPassword,ctUpdateModel);
                // Close runs only after the send call returns, so the caller's ShowDialog ends
                // once the password was sent.
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        private bool IsPasswordValid(string pass)
        {
            return true;
        }

        private void PwdPassword_PasswordChanged(object sender, TextChangedEventArgs e)
        {
            if (IsPasswordValid(TxtPassword.Text))
            {
                btnOk.IsEnabled = true;
            }
            else
                btnOk.IsEnabled = false;
        }
    }
}
