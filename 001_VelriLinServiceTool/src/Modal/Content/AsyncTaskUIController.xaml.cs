/*
 * Hosts an AsyncExecuter for display. The executer lives in a WPF dependency property so XAML can
 * bind it, and the tStack panel uses the control itself as its DataContext so its bindings can
 * read Executer and TextWidth.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaction logic for AsyncTaskUIController.xaml
    /// </summary>
    public partial class AsyncTaskUIController : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public double TextWidth { get; set; } = 150;

        public AsyncExecuter Executer
        {
            get
            {
                return (AsyncExecuter)GetValue(ExecuterDependency);
            }
            set
            {
                SetValue(ExecuterDependency, value);
                // The setter raises PropertyChanged because tStack binds to this control. WPF
                // bindings that write the dependency property call SetValue directly, so they skip
                // this notification.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Executer)));
            }
        } 

        public static readonly DependencyProperty ExecuterDependency = DependencyProperty.Register("Executer", typeof(AsyncExecuter), typeof(AsyncTaskUIController), new PropertyMetadata());

        public AsyncTaskUIController()
        {
            InitializeComponent();

            tStack.DataContext = this;
        }
    }
}
