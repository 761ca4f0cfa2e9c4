using VelriLin.ServiceTool.Shell;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace VelriLin.ServiceTool.Modal.Base
{
    /// <summary>
    /// Base for pages shown in the shell's modal host. Pages close themselves through Close.
    /// </summary>
    public class ModalPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Close the current modal.
        /// </summary>
        public void Close()
        {
            // onClose runs before the host closes, so overrides act while this page is still the
            // open modal.
            this.onClose();
            ShellContext.Shell.Modal.Close();
        }

        /// <summary>
        /// Called when the modal is closed.
        /// Can be overwritten to trigger actions before the modal is finally closed.
        /// </summary>
        public virtual void onClose()
        {

        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
