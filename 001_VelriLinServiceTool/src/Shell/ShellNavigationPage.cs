/*
 * Describes one wizard entry: the WizardPage type to create, its shown title, a second title in
 * EnTitle, a header flag, optional button labels and layout style names, and an optional
 * CustomAction that ShellNavigation.Next runs instead of stepping forward. Each settable property
 * with a backing field raises PropertyChanged when set.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelriLin.ServiceTool.Shell
{
    public class ShellNavigationPage : INotifyPropertyChanged
    {

        /// <summary>
        /// Looked up on every read from ShellContext.Navigation.Pages, so it is -1 for entries
        /// outside that list, such as the side help entry, while the last Help entry in the list
        /// gives 5.
        /// </summary>
        public int Index { get { return ShellContext.Navigation.Pages.IndexOf(this); } }
        public Type Page { get; set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _enTitle;
        public string EnTitle
        {
            get { return _enTitle; }
            set
            {
                _enTitle = value;
                OnPropertyChanged("EnTitle");
            }
        }


        /// <summary>
        /// Defaults to true; only the three- and four-argument constructors change it.
        /// </summary>
        private bool _showHeader = true;
        public bool ShowHeader
        {
            get { return _showHeader; }
            set
            {
                _showHeader = value;
                OnPropertyChanged("ShowHeader");
            }
        }

        private string _nextLabel;
        public string NextLabel
        {
            get { return _nextLabel; }
            set
            {
                _nextLabel = value;
                OnPropertyChanged("NextLabel");
            }
        }

        private string _previousLabel;
        public string PreviousLabel
        {
            get { return _previousLabel; }
            set
            {
                _previousLabel = value;
                OnPropertyChanged("PreviousLabel");
            }
        }

        private Action _customAction;
        public Action CustomAction
        {
            get { return _customAction; }
            set
            {
                _customAction = value;
                OnPropertyChanged("CustomAction");
            }
        }

        /// <summary>
        /// Style keys read by UpdateNavigationLabels; a null or blank key keeps the shell's default
        /// style.
        /// </summary>
        public string NavButtonsPanelStyle { get; internal set; }
        public string TitlePositionStyle { get; internal set; }

        /// <summary>
        /// Chains through the three-argument constructor and then the base constructor, which first
        /// sets EnTitle to the empty string before this body overwrites it.
        /// </summary>
        public ShellNavigationPage(string title, Type page, bool showHeader, string entitle) : this(title, page, showHeader)
        {
            this.EnTitle = entitle;
        }


        public ShellNavigationPage(string title, Type page, bool showHeader) : this(title, page)
        {
            this.ShowHeader = showHeader;
        }

        /// <summary>
        /// Without an entitle argument, EnTitle is the empty string rather than null.
        /// </summary>
        public ShellNavigationPage(string title, Type page, string entitle = "")
        {
            this.Title = title;
            this.Page = page;
            
            this.EnTitle = entitle;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

    }
}
