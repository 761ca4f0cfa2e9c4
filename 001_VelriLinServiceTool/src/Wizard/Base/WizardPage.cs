using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using VelriLin.ServiceTool.Shell;

namespace VelriLin.ServiceTool.Wizard.Base
{
    /// <summary>
    /// Base class for a wizard page that can notify of property changed.
    /// </summary>
    public class WizardPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Hook for pages to veto leaving; the base page always allows it.
        /// </summary>
        public virtual bool BeforeNavigate()
        {
            return true;
        }

        /// <summary>
        /// Recomputes the page's validation and pushes it to the navigation buttons. This runs on
        /// Loaded and again whenever a page calls it after its state changes.
        /// </summary>
        public virtual void Validate()
        {
            var validationResult = GetValidation();

            ShellContext.Navigation.ToggleButtonStates(validationResult);
        }

        public virtual WizardValidationResult GetValidation()
        {
            return new WizardValidationResult();
        }

        public virtual bool ShouldSkip()
        {
            return false;
        }

        public WizardPage()
        {
            // Bindings in the page's XAML resolve against the page's own properties.
            this.DataContext = this;
            this.Loaded += WizardPage_Loaded;

            // Set the Windows-App style
            if (System.Windows.Application.Current.MainWindow != null)
            {
                // Skipped while no main window exists yet, so the window style is only set once
                // there is a window to apply it to.
                System.Windows.Application.Current.MainWindow.Style = (Style)System.Windows.Application.Current.Resources["AppWindow"];
            }
        }

        private void WizardPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The navigation buttons reflect the page's state as soon as it is shown.
            this.Validate();
        }

        /// <summary>
        /// The event generated when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the Observers that the given property has been changed.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class WizardValidationResult
    {
        /// <summary>
        /// By default both directions are allowed.
        /// </summary>
        public WizardValidationResult() : this(true, true)
        {
        }

        public WizardValidationResult(bool canNavForward, bool canNavBack)
        {
            this.CanNavigateBack = canNavBack;
            this.CanNavigateForward = canNavForward;
        }

        public bool CanNavigateForward { get; set; }

        public bool CanNavigateBack { get; set; }
    }
}
