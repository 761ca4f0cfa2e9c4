/*
 * Code-behind for a wizard page that does nothing beyond loading the layout defined in its XAML
 * through InitializeComponent.
 */
namespace VelriLin.ServiceTool.Wizard.Content
{
    using System.Timers;
    using VelriLin.ServiceTool.Modal.Content;
    using VelriLin.ServiceTool.Shell;
    using VelriLin.ServiceTool.Wizard.Base;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UpdatingSoftware.xaml
    /// </summary>
    public partial class UpdatingSoftware : WizardPage
    {
        public UpdatingSoftware()
        {
            this.InitializeComponent();
        }
    }
}
