/*
 * The main window installs itself and a new ShellNavigation into the static ShellContext, then
 * binds the title area, WizardJump and SidebarNavigation to that navigation. Header label clicks,
 * wizard selection and the next/previous buttons all route to ShellContext.Navigation, so the
 * constructor must finish before those handlers run. When the window loads it awaits the App's
 * update check, and other handlers drag, minimize or close the window or open the login modal.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using VelriLin.ServiceTool.Modal.Content;
using FontAwesome.WPF;
using VelriLin.ServiceTool.Controls;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Shell
{
    public partial class ShellWindow : Window
    {
        public ShellWindow()
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already resolve against the window.
            this.DataContext = this;

            InitializeComponent();

            // Setup global shell context
            ShellContext.Shell = this;
            // Other code reaches the shell and navigation through these static properties, so they
            // are assigned before any data binding or handler uses them.
            ShellContext.Navigation = new ShellNavigation();

            // Bind data to user controls
            grdTitle.DataContext = ShellContext.Navigation;
            WizardJump.ItemsSource = ShellContext.Navigation.Pages;
            SidebarNavigation.ItemsSource = ShellContext.Navigation.Pages;

            // Check if navigation is disabled
            if (!ShellContext.ShowNavigation)
                WizardJump.Visibility = Visibility.Hidden;

            this.Modal.Visibility = Visibility.Visible;
        }

        private void GoToPageOnClick(object sender, RoutedEventArgs e)
        {
            if (!ShellContext.AllowNavigation)
            {
                // Disable shell header visually and stop click from firing
                e.Handled = true;
                return;
            }

            Label label = (Label) sender;
            // The label's Tag must hold a boxed int page index; any other value makes this cast
            // throw.
            ShellContext.Navigation.Go((int) label.Tag);
        }

        #region DEPRECATED

        public void OnAppUpdate(Version version)
        {
        }

        internal void OnAppUninstall(Version version)
        {
        }

        internal void OnInitialInstall(Version version)
        {
        }

        #endregion

        private void WizardJump_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Jumps to the selected index and then refreshes the button states, in that order.
            ShellContext.Navigation.Go(WizardJump.SelectedIndex);
            ShellContext.Navigation.ToggleButtonStates();
        }

        private void ShellButtonNext_Click(object sender, RoutedEventArgs e) =>
            ShellContext.Navigation.Next();

        private void ShellButtonPrevious_Click(object sender, RoutedEventArgs e) =>
            ShellContext.Navigation.Previous();

        private void Wizard_Navigating(object sender, NavigatingCancelEventArgs e) { }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Force Check for updates on first window load
            await (Application.Current as App).CheckForUpdates();
        }

        /// <summary>
        /// Pressing the support button closes the main window.
        /// </summary>
        private void BtnSupport_OnPreviewMouseDown(object sender, MouseButtonEventArgs e) => Close();

        private void lblSelectedIP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the selected-IP label opens a LoginModal in the shell's modal host.
            ShellContext.Shell.Modal.Show(new LoginModal());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
