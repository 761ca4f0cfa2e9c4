/*
 * Implements a wizard page where the user picks one of two hardware options by clicking one of two
 * bordered areas. A click highlights its border, records the choice and enables btnNext.
 * GetValidation allows moving on only after a click. btnNext then goes to the card terminal
 * preparation page or to the keyboard preparation page, depending on the choice.
 */
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for HardwareInstall.xaml
    /// </summary>
    public partial class HardwareInstall : WizardPage
    {
        private bool showCTBorder = false;
        private bool showCKBorder = false;

        private bool usingCardTerminal { get; set; }
        private bool clickedButton { get; set; }

        public HardwareInstall() : base()
        {
            InitializeComponent();

            clickedButton = false;
            this.Validate();
        }

        /// <summary>
        /// Setting true shows BrdCT and collapses BrdCK. Setting false changes no visibility and
        /// only notifies.
        /// </summary>
        public bool ShowCTBorder
        {
            get { return showCTBorder; }
            set
            {
                showCTBorder = value;
                if (showCTBorder)
                {
                    BrdCK.Visibility = System.Windows.Visibility.Collapsed;
                    BrdCT.Visibility = System.Windows.Visibility.Visible;
                }

                OnPropertyChanged(nameof(ShowCTBorder));
            }
        }

        /// <summary>
        /// Mirror of ShowCTBorder: true shows BrdCK and collapses BrdCT.
        /// </summary>
        public bool ShowCKBorder
        {
            get { return showCKBorder; }
            set
            {
                showCKBorder = value;
                if (showCKBorder)
                {
                    BrdCK.Visibility = System.Windows.Visibility.Visible;
                    BrdCT.Visibility = System.Windows.Visibility.Collapsed;
                }

                OnPropertyChanged(nameof(ShowCKBorder));
            }
        }

        public override WizardValidationResult GetValidation()
        {
            // clickedButton starts as false in the constructor and becomes true only in the two
            // MouseUp handlers.
            if (!clickedButton)
            {
                return new WizardValidationResult(false, true);
            }
            else
                return new WizardValidationResult(true, true);
        }

        private void CT_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ShowCTBorder = true;
            this.usingCardTerminal = true;
            this.clickedButton = true;
            this.Validate();
        }

        private void CK_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ShowCKBorder = true;
            this.usingCardTerminal = false;
            this.clickedButton = true;
            this.Validate();
        }

        /// <summary>
        /// Only ever enables btnNext; nothing in this page disables it again. It then defers to the
        /// base Validate.
        /// </summary>
        public override void Validate()
        {
            if(clickedButton)
                btnNext.IsEnabled = true;

            OnPropertyChanged(nameof(Validate));
            base.Validate();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // usingCardTerminal is set by the same click that sets clickedButton, so the route
            // follows the last area clicked.
            if (usingCardTerminal)
                ShellContext.Navigation.GoToPrepareCTPage();
            else
                ShellContext.Navigation.GoToCherryKeyboardPreparePage();
        }
    }
}
