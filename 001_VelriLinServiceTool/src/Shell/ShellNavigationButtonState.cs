/*
 * Holds the text, enabled flag and visibility of one navigation button so the shell can bind to
 * it. ShellNavigation changes it through Show, Hide, Enable and Disable, and each change raises
 * PropertyChanged for the bound control.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Shell
{
    public class ShellNavigationButtonState : INotifyPropertyChanged
    {
        private string _text;
        public string Text
        {
            get { return _text; }
            set {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        private bool _enabled;
        public bool EnabledState
        {
            get
            {
                return _enabled;
            }
            set {
                _enabled = value;
                OnPropertyChanged("EnabledState");
            }
        }

        private Visibility _visible;
        public Visibility VisibleState
        {
            get { return _visible; }
            set {
                _visible = value;
                OnPropertyChanged("VisibleState");
            }
        }

        /// <summary>
        /// The setters run during construction, before any handler can be attached, so no change
        /// events reach anyone here.
        /// </summary>
        public ShellNavigationButtonState(string text, bool enabled = true, Visibility show = Visibility.Visible)
        {
            this.Text = text;
            this.EnabledState = enabled;
            this.VisibleState = show;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        public void Show()
        {
            VisibleState = Visibility.Visible;
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the button also gives up its layout space.
        /// </summary>
        public void Hide()
        {
            VisibleState = Visibility.Collapsed;
        }

        /// <summary>
        /// Enabled state and visibility are independent; a hidden button keeps whatever enabled
        /// state it had.
        /// </summary>
        public void Enable()
        {
            EnabledState = true;
        }

        public void Disable()
        {
            EnabledState = false;
        }

    }
}
