/*
 * Wizard start page that logs its creation and loads its layout. When the stored settings show the
 * data protection disclaimer has not been accepted, it opens the disclaimer as a modal whose
 * callback saves the settings. GetValidation returns the same fixed result whatever the page
 * state.
 */
using System;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using TiAssist.Core.Utils;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.utils;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : WizardPage
    {
        public Welcome()
        {
            Logger.Info(Properties.Resources.LoggInfoWelcome);

            InitializeComponent();

            // Errors raised while showing the disclaimer are logged and not passed on, so the page
            // is still built.
            try
            {
                //show data protection policy if it was not yet accepted
                if (!ShellContext.Settings.AcctepedDisclaimer)
                    ShellContext.Shell.Modal.Show(new DisclaimerController(), () => {
                        // Writes the current ShellContext.Settings back to storage once the
                        // disclaimer modal calls back.
                        SettingsUtils.SerializeObject<VelriLin.ServiceTool.utils.SettingsData>(ShellContext.Settings);
                    },
                    false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public override WizardValidationResult GetValidation()
        {
            // Returns the same result on every call, independent of any user input on this page.
            return new WizardValidationResult(true, false);
        }
    }
}
