/*
 * Hosts one ModalPage at a time, with Visible, Title and CloseOnBackdropClick exposed as bindable
 * properties on the control itself. Show stores an optional callback, navigates ModalContent to
 * the page and makes the overlay visible. Close runs the stored callback, unloads the page, hides
 * the overlay and forgets the callback. Both Show and Close run their work through
 * Dispatcher.Invoke, so callers on any thread block until the UI thread has applied it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelriLin.ServiceTool.Modal.Base;

namespace VelriLin.ServiceTool.Shell
{
    /// <summary>
    /// Interaction logic for ShellModal.xaml
    /// </summary>
    public partial class ShellModal : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs at most once per Close and is then cleared; Show replaces it only when a non-null
        /// callback is passed, so a Show without one keeps any callback still pending.
        /// </summary>
        public Action Callback;

        /// <summary>
        /// Starts collapsed, so nothing is visible until Show runs.
        /// </summary>
        private Visibility _visible = Visibility.Collapsed;
        public Visibility Visible
        {
            get { return _visible; }
            set { _visible = value; OnPropertyChanged(); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }

        private bool _closeOnBackdropClick = false;
        public bool CloseOnBackdropClick
        {
            get { return _closeOnBackdropClick; }
            set { _closeOnBackdropClick = value; OnPropertyChanged(); }
        }

        public ShellModal()
        {
            InitializeComponent();
            // Makes this control its own binding source, so bindings in its markup see the
            // property-change notifications below.
            DataContext = this;
        }

        internal void Close()
        {
            Dispatcher.Invoke(delegate
            {
                // Runs before the content is cleared, so the callback can still read state from
                // the page being closed.
                Callback?.Invoke();
                ModalContent.Content = null;
                Hide();
                // Cleared last so that a second Close does not run the same callback again.
                Callback = null;
            });
        }

        public void Show(ModalPage page, Action callback = null, bool closeOnBackdropClick = false)
        {
            Dispatcher.Invoke(delegate
            {
                if (callback != null)
                {
                    Callback = callback;
                }

                ModalContent.Navigate(page);
                // The header always reflects the page's own Title.
                this.Title = page.Title;
                this.CloseOnBackdropClick = closeOnBackdropClick;
                this.Visible = Visibility.Visible;
            });
        }

        public void Hide()
        {
            // Unlike Close, this only collapses the overlay and leaves both the page and the
            // callback in place.
            this.Visible = Visibility.Collapsed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setters pass no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Overlay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the flag from the most recent Show; when it is set, a backdrop click goes
            // through Close and therefore also runs the callback.
            if (CloseOnBackdropClick)
            {
                Close();
            }
        }
    }
}
