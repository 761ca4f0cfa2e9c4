/*
 * A password-change dialog that checks the new password on every keystroke and exposes one bool
 * property per rule so the XAML can show each rule's state. Typing in pbNewPass runs DoFullCheck
 * and also compares the escaped old password with the Password stored on
 * ShellContext.VelrilinBoxInstance. The repeat box is enabled only when both pass, and btnCheck is
 * enabled only when the repeat box matches. btnCheck sends the escaped old and new passwords
 * through VelrilinBoxInstance.ChangePassword. On success it clears that shared instance, closes,
 * and navigates to page index 0.
 */
using VelriLin.ServiceTool.Modal.Base;
using VelriLin.ServiceTool.Shell;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaktionslogik für ChangePassword.xaml
    /// </summary>
    public partial class ChangePassword : ModalPage
    {
        /// <summary>
        /// Backing fields for the rule flags. Each public setter raises OnPropertyChanged so the
        /// bound indicators refresh.
        /// </summary>
        private bool hasLowerCase;
        private bool hasCapitalLetter;
        private bool hasDigit;
        private bool hasNotUsername;
        private bool hasSpecialChar;
        private bool isLongEnough;
        private bool showPasswordEnabled;

        public ChangePassword()
        {
            InitializeComponent();
            // The DataContext is the page itself, so XAML bindings resolve HasLowerCase,
            // IsLongEnough and the other rule properties directly.
            this.DataContext = this;
        }

        public bool HasLowerCase
        {
            get
            {
                return hasLowerCase;
            }
            set
            {
                hasLowerCase = value;
                OnPropertyChanged("HasLowerCase");
            }
        }
        public bool HasCapitalLetter
        {
            get
            {
                return hasCapitalLetter;
            }
            set
            {
                hasCapitalLetter = value;
                OnPropertyChanged("HasCapitalLetter");
            }
        }
        public bool HasDigit
        {
            get
            {
                return hasDigit;
            }
            set
            {
                hasDigit = value;
                OnPropertyChanged("HasDigit");
            }
        }
        public bool HasNotUsername
        {
            get
            {
                return hasNotUsername;
            }
            set
            {
                hasNotUsername = value;
                OnPropertyChanged("HasNotUsername");
            }
        }
        public bool HasSpecialChar
        {
            get
            {
                return hasSpecialChar;
            }
            set
            {
                hasSpecialChar = value;
                OnPropertyChanged("HasSpecialChar");
            }
        }
        public bool IsLongEnough
        {
            get
            {
                return isLongEnough;
            }
            set
            {
                isLongEnough = value;
                OnPropertyChanged("IsLongEnough");
            }
        }

        private void pbRepeatPass_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Runs on each keystroke in the repeat box. The repeat box can only be typed in after
            // pbNewPass_PasswordChanged has enabled it, so a match here implies the rules last
            // passed.
            if (pbRepeatPass.Password == pbNewPass.Password)
            {
                btnCheck.IsEnabled = true;
            }
            else
            {
                btnCheck.IsEnabled = false;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Clears the shared ShellContext.VelrilinBoxInstance before closing, the same as the
            // success path in btnCheck_Click.
            ShellContext.VelrilinBoxInstance = null;
            Close();
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            // Returns early unless the enable rules (all checks passing and a matching repeat)
            // last left the button enabled.
            if (!btnCheck.IsEnabled)
                return;

            // Any exception from ChangePassword counts as a failure, and the exception itself is
            // discarded.
            bool changingSuccess = true;
            try
            {
                // Both values are escaped with Uri.EscapeDataString, matching the escaped
                // comparison in pbNewPass_PasswordChanged; for example "a&b" is sent as "a%26b".
                ShellContext.VelrilinBoxInstance.ChangePassword(Uri.EscapeDataString(pbOldPass.Password), Uri.EscapeDataString(pbNewPass.Password));
            }
            catch (Exception)
            {
                changingSuccess = false; ;
            }

            if (changingSuccess)
            {
                ShellContext.VelrilinBoxInstance = null;
                Close();

                ShellContext.Shell.Modal.Show(new ModalMessage("Das Konnektor-Passwort wurde erfolgreich geändert.", "Passwort ändern", "OK"), () =>
                {
                    // This runs in the callback handed to Modal.Show for the success message and
                    // sends navigation to page index 0.
                    ShellContext.Navigation.Go(0);
                });
            }
            else
            {
                ShellContext.Shell.Modal.Show(new ModalMessage("Fehler bei der Passwortänderung. Bitte überprüfen Sie die Eingaben und versuchen Sie es erneut.", "Passwort ändern", "OK"));
                // On failure the dialog stays open and lblError is shown in addition to the
                // message.
                lblError.Visibility = Visibility.Visible;
            }
        }

        // Password checks
        private bool CheckForLowercaseLetter(string password)
        {
            return (password.Any(char.IsLower));
        }
        private bool CheckForCapitalLetter(string password)
        {
            return (password.Any(char.IsUpper));
        }
        private bool CheckForSpecialChar(string password)
        {
            // Only these 15 characters count as special. For example "Abc?defg1" fails this check,
            // while "Abc_defg1" passes.
            char[] specialChars = new[] { '-', '@', '^', '.', '&', '$', '=', ':', '+', '*', '/', '#', '!', '%', '_' };
            return password.IndexOfAny(specialChars) > -1;
        }
        private bool CheckForDigit(string password)
        {
            return (password.Any(char.IsDigit));
        }
        private bool CheckLength(string password)
        {
            // Accepts lengths from 8 to 24 inclusive: 7 fails, 8 and 24 pass, 25 fails.
            if (password.Length < 8)
                return false;

            if (password.Length > 24)
                return false;

            return true;
        }
        private bool CheckPasswordUsername(string password)
        {
            // Requires VelrilinBoxInstance to be set. pbNewPass_PasswordChanged returns before
            // calling DoFullCheck when it is null.
            string username = ShellContext.VelrilinBoxInstance.Username;
            char[] charArray = username.ToArray();
            Array.Reverse(charArray);
            string reversedUsername = new string(charArray);
            // Rejects a password containing the username or its reversal, using case-sensitive
            // Contains. For user "admin", both "admin9!" and "xnimda9!" fail.
            return (!password.Contains(username) && !password.Contains(reversedUsername));
        }

        private bool DoFullCheck(string password)
        {
            // All six checks run and set their flags without short-circuiting, so every rule
            // indicator updates on each keystroke.
            HasLowerCase = CheckForLowercaseLetter(password);
            HasCapitalLetter = CheckForCapitalLetter(password);
            HasDigit = CheckForDigit(password);
            HasSpecialChar = CheckForSpecialChar(password);
            IsLongEnough = CheckLength(password);
            HasNotUsername = CheckPasswordUsername(password);

            return (HasLowerCase && HasCapitalLetter && HasDigit && HasNotUsername && HasSpecialChar && IsLongEnough);
        }

        private void pbNewPass_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (ShellContext.VelrilinBoxInstance == null)
                return;

            var passwordToCheck = pbNewPass.Password;

            // Besides the rules, the escaped old password must equal the stored Password. A wrong
            // old password therefore keeps the repeat box and the button disabled.
            if (DoFullCheck(passwordToCheck) && (Uri.EscapeDataString(pbOldPass.Password) == ShellContext.VelrilinBoxInstance.Password))
            {
                pbRepeatPass.IsEnabled = true;
                // This is evaluated again here because editing the new password after the repeat
                // was typed can make the two start or stop matching.
                btnCheck.IsEnabled = pbRepeatPass.Password == pbNewPass.Password;
            }
            else
            {
                pbRepeatPass.IsEnabled = false;
                btnCheck.IsEnabled = false;
            }
        }
    }
}
