/*
 * Logs in to the box with a fixed default user name and a password typed on this wizard page. In
 * the mode where the box reports a default-credentials login, it first changes the initial
 * password to the typed one and then logs in. Each password edit recomputes six rule flags that
 * bindings display, and the setup button enables only when all flags hold. Login work runs on
 * BackgroundWorkers: the change worker's completion starts the login worker, and the login result
 * is kept on the page and in ShellContext. A toggle swaps the masked boxes for plain text boxes
 * and copies the values between them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using VelriLin.ServiceTool.Properties;
using log4net.Repository.Hierarchy;
using log4net;
using System.ComponentModel;
using Squirrel;
using TiAssist.Core;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    ///     Interaction logic for KonnectorLogin.xaml
    /// </summary>
    public partial class KonnectorLogin : WizardPage
    {
        /// <summary>
        /// Backs LoginSucceded, which GetValidation reports to the wizard.
        /// </summary>
        private bool _loginSucceded;
        private readonly VelrilinBox velrilinBox;
        /// <summary>
        /// Captured once in the constructor and false when there is no box instance; it selects
        /// set-password mode (true) or plain login mode (false) for the whole page.
        /// </summary>
        private readonly bool defaultCredetialsSucceded;

        public bool LoginSucceded
        {
            get { return _loginSucceded; }
            set
            {
                _loginSucceded = value;
                // Notifies bindings; note that LoginDoWork assigns this property from the worker
                // thread.
                OnPropertyChanged("LoginSucceded");
            }
        }

        /// <summary>
        /// Each rule flag below is recomputed on every password edit and raises a notification; all
        /// six must be true before CheckBtnSetupPasswordEnabled enables the button.
        /// </summary>
        private bool hasLowerCase;
        public bool HasLowerCase
        {
            get { return hasLowerCase; }
            set
            {
                hasLowerCase = value;
                OnPropertyChanged("HasLowerCase");
            }
        }

        private bool hasCapitalLetter;
        public bool HasCapitalLetter
        {
            get { return hasCapitalLetter; }
            set
            {
                hasCapitalLetter = value;
                OnPropertyChanged("HasCapitalLetter");
            }
        }

        private bool hasDigit;
        public bool HasDigit
        {
            get { return hasDigit; }
            set
            {
                hasDigit = value;
                OnPropertyChanged("HasDigit");
            }
        }

        private bool hasNotUsername;
        public bool HasNotUsername
        {
            get { return hasNotUsername; }
            set
            {
                hasNotUsername = value;
                OnPropertyChanged("HasNotUsername");
            }
        }

        private bool hasSpecialChar;
        public bool HasSpecialChar
        {
            get { return hasSpecialChar; }
            set
            {
                hasSpecialChar = value;
                OnPropertyChanged("HasSpecialChar");
            }
        }

        private bool isLongEnough;
        public bool IsLongEnough
        {
            get { return isLongEnough; }
            set
            {
                isLongEnough = value;
                OnPropertyChanged("IsLongEnough");
            }
        }

        /// <summary>
        /// Set only by the change handlers, so it stays null until the user first types.
        /// </summary>
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }

        /// <summary>
        /// In set-password mode bwChangePassword runs first and its completion starts bwLogin; in
        /// login mode only bwLogin is used.
        /// </summary>
        private BackgroundWorker bwChangePassword = new BackgroundWorker();
        private BackgroundWorker bwLogin = new BackgroundWorker();

        public KonnectorLogin()
        {
            InitializeComponent();
            mainGrid.DataContext = this;
            DataContext = this;
            // Starting from the shared flag keeps an earlier successful login when the page is
            // created again.
            LoginSucceded = ShellContext.LoginSucceded;
            velrilinBox = ShellContext.VelrilinBoxInstance;
            if (velrilinBox != null)
                defaultCredetialsSucceded = velrilinBox.IsLoggedinWithDefaultCredentials;
            UpdateUi();
            bwChangePassword.DoWork += new DoWorkEventHandler(ChangePasswordDoWork);
            bwChangePassword.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ChangePasswordRunWorkerCompleted);
            bwLogin.DoWork += new DoWorkEventHandler(LoginDoWork);
            bwLogin.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoginCompleted);
        }

        public override WizardValidationResult GetValidation()
        {
            // The wizard may move on only after a successful login; the second argument is always
            // true.
            return new WizardValidationResult(LoginSucceded, true);
        }

        /// <summary>
        /// Always starts with the masked password box; the mode decides the title, whether the
        /// confirm field is shown and the button text.
        /// </summary>
        private void UpdateUi()
        {
            PwdPassword.Visibility = Visibility.Visible;
            TxtPassword.Visibility = Visibility.Hidden;
            TxtConfirmPassword.Visibility = Visibility.Hidden;
            if (defaultCredetialsSucceded)
            {
                DefaultUserTitle.Visibility = Visibility.Hidden;
                ChangePasswordTitle.Visibility = Visibility.Visible;
                PwdConfirmPassword.Visibility = Visibility.Visible;
                BtnSetupPassword.Content = "Passwort setzen";
            }
            else
            {
                DefaultUserTitle.Visibility = Visibility.Visible;
                ChangePasswordTitle.Visibility = Visibility.Hidden;
                PwdConfirmPassword.Visibility = Visibility.Hidden;
                LblConfirmPassword.Visibility = Visibility.Hidden;
                BtnSetupPassword.Content = "Anmelden";
            }
            LblUsernameValue.Text = ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName);
            LblValidationResult.Visibility = Visibility.Hidden;
            // With an existing login, the page shows success and validates at once without asking
            // for a password.
            if (LoginSucceded)
            {
                InfoTextBlock.Text = "Anmeldung erfolgreich.";
                Validate();
            }
        }

        private bool CheckForLowercaseLetter()
        {
            return Password.Any(char.IsLower);
        }

        private bool CheckForCapitalLetter()
        {
            return Password.Any(char.IsUpper);
        }

        private bool CheckForSpecialChar()
        {
            // Only these symbols count, so "Abcdef1?" fails this rule while "Abcdef1!" passes.
            char[] list = { '-', '@', '^', '.', '&', '$', '=', ':', '+', '*', '/', '#', '!', '%', '_' };
            return Password.IndexOfAny(list) > -1;
        }

        private bool CheckForDigit()
        {
            return Password.Any(char.IsDigit);
        }

        private bool CheckLength()
        {
            // Inclusive range: 7 characters fail, 8 and 24 pass, 25 fail.
            return Password.Length >= 8 && Password.Length <= 24;
        }

        private bool CheckPasswordUsername()
        {

            // Compares against the label text, which UpdateUi fills with the default user name.
            string s = LblUsernameValue.Text;

            // convert string to an array of characters
            char[] array = s.ToCharArray();
            Array.Reverse(array);
            string reverse = new string(array);
            // Contains is ordinal and case-sensitive: for a name "user", both "myuser1" and
            // "resu1" are rejected, but "User1" is not.
            return !Password.Contains(s) && !Password.Contains(reverse);
        }

        private void ChangePasswordDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and replaces the initial password with the typed one; its
            // outcome is not checked here, so the following login shows whether it worked.
            velrilinBox.ChangePassword(ResourceUtil.GetExp(() => TiAssistCore.InitialPassword), Password);
        }

        private void ChangePasswordRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs even if the change threw; the login that follows uses the new password, so a
            // failed change shows up as a failed login.
            bwLogin.RunWorkerAsync();
        }

        private void LoginDoWork(object sender, DoWorkEventArgs e)
        {
            // Mirrors the result into ShellContext so that a page constructed later starts in the
            // logged-in state.
            LoginSucceded = velrilinBox.Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), Password);
            ShellContext.LoginSucceded = LoginSucceded;
        }

        private void LoginCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On success the button stays disabled to stop a repeated login; on failure it is
            // re-enabled, with a message that depends on the mode.
            Spinner.Visibility = Visibility.Hidden;
            if (LoginSucceded)
            {
                BtnSetupPassword.IsEnabled = false;
                InfoTextBlock.Text = "Anmeldung erfolgreich.";
                Validate();
            }
            else
            {
                LblValidationResult.Content = defaultCredetialsSucceded ? "Passwort einrichten Fehler!" : "Login Fehler";
                LblValidationResult.Visibility = Visibility.Visible;
                BtnSetupPassword.IsEnabled = true;
            }
        }

        private void BtnSetupPassword_Click(object sender, RoutedEventArgs e)
        {
            LblValidationResult.Visibility = Visibility.Hidden;
            // In set-password mode a mismatched confirmation only shows a message and starts no
            // work.
            if (defaultCredetialsSucceded && !Password.Equals(ConfirmPassword))
            {
                LblValidationResult.Content = "Passwort sollte übereinstimmen!";
                LblValidationResult.Visibility = Visibility.Visible;
            }
            else
            {
                // The spinner and the disabled button stay until LoginCompleted runs.
                Spinner.Visibility = Visibility.Visible;
                BtnSetupPassword.IsEnabled = false;
                if (defaultCredetialsSucceded)
                {
                    bwChangePassword.RunWorkerAsync();
                }
                else
                {
                    bwLogin.RunWorkerAsync();
                }
            }
        }

        private void PwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // One handler serves both the masked PasswordBox and the plain TextBox, so the value
            // is read from whichever type the sender is.
            PasswordBox pwdBox = sender as PasswordBox;
            if (pwdBox != null)
            {
                Password = pwdBox.Password;
            }
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                Password = txtBox.Text;
            }
            // The flags depend only on Password, so they are recomputed before the button state is
            // checked.
            HasLowerCase = CheckForLowercaseLetter();
            HasCapitalLetter = CheckForCapitalLetter();
            HasDigit = CheckForDigit();
            HasSpecialChar = CheckForSpecialChar();
            IsLongEnough = CheckLength();
            HasNotUsername = CheckPasswordUsername();
            CheckBtnSetupPasswordEnabled();
        }

        private void PwdConfirmPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pwdBox = sender as PasswordBox;
            if (pwdBox != null)
            {
                ConfirmPassword = pwdBox.Password;
            }
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                ConfirmPassword = txtBox.Text;
            }
            // Confirm edits only re-check the button, because none of the rule flags depends on
            // ConfirmPassword.
            CheckBtnSetupPasswordEnabled();
        }

        private void CheckBtnSetupPasswordEnabled()
        {
            // Enabled when either both fields are non-empty and equal, or the page is in login
            // mode and the password is non-empty, and in both cases all six flags hold. Example:
            // in login mode "Abcdef1!" with an empty confirm field enables the button, but in
            // set-password mode it stays disabled until the confirmation matches.
            bool passwordMatch =
            ((((!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ConfirmPassword) && Password == ConfirmPassword) ||
            (!defaultCredetialsSucceded && !string.IsNullOrEmpty(Password))) &&
            HasLowerCase &&
            HasCapitalLetter &&
            HasDigit &&
            HasNotUsername &&
            HasSpecialChar) &&
            IsLongEnough);

            BtnSetupPassword.IsEnabled = passwordMatch;
        }

        /// <summary>
        /// Starts false, so passwords are masked at first; each click flips it.
        /// </summary>
        bool showPasswordEnabled;
        private void BtnShowPassword_Click(object sender, RoutedEventArgs e)
        {
            showPasswordEnabled = !showPasswordEnabled;
            string hexBorderColor = "#B20A30";
            Button btnSender = (Button)sender;
            // Turning it on copies the current values into the plain boxes; the plain confirm box
            // is shown only in set-password mode.
            if (showPasswordEnabled)
            {
                btnSender.Foreground = Brushes.White;
                ShowPasswordBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(hexBorderColor);
                TxtPassword.Text = Password;
                TxtPassword.Visibility = Visibility.Visible;
                PwdPassword.Visibility = Visibility.Hidden;
                PwdConfirmPassword.Visibility = Visibility.Hidden;
                if (defaultCredetialsSucceded)
                {
                    TxtConfirmPassword.Text = ConfirmPassword;
                    TxtConfirmPassword.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Turning it off writes the values back into the masked boxes so they hold
                // whatever was typed in plain view.
                btnSender.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(hexBorderColor);
                ShowPasswordBorder.Background = Brushes.Transparent;
                PwdPassword.Visibility = Visibility.Visible;
                TxtPassword.Visibility = Visibility.Hidden;
                TxtConfirmPassword.Visibility = Visibility.Hidden;
                PwdPassword.Password = Password;
                if (defaultCredetialsSucceded)
                {
                    PwdConfirmPassword.Password = ConfirmPassword;
                    PwdConfirmPassword.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
