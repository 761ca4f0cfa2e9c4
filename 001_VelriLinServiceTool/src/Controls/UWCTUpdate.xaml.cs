using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TiAssist.Core;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using System.Windows.Media.Animation;
using Squirrel;
using System.Windows.Threading;
using VelriLin.ServiceTool.Shell;

namespace VelriLin.ServiceTool.Controls
{
    /// <summary>
    /// Interaktionslogik für UWCTUpdate.xaml
    /// </summary>
    public partial class UWCTUpdate : UserControl, INotifyPropertyChanged
    {
        List<CardTerminalUpdateDetailUI> InnerCTList;

        public UWCTUpdate()
        {
            InitializeComponent();
            this.DataContext = this;
            InnerCTList = new List<CardTerminalUpdateDetailUI>();
        }

        /// <summary>
        /// Initialisiert die Controls
        /// </summary>
        /// <param name="CTList">Liste der anzuzeigenden Kartenleser</param>
        public void Init(CTCardUpdateModel CTList)
        {
            try
            {
                Logger.Info("Initializing CTUpdate component for update wizzard");
                
                //IDs aller verbundenen Kartenleser holen
                List<String> terminalIds = ShellContext.VelrilinBoxInstance.GetCardTerminals()?.rows?.Where(x => x.CONNECTED.ToLower() == "ja" && !x.PRODUCTINFORMATION__NAME.StartsWith("ST1506")).Select(x => x.CTID).ToList();
                // Same filter as the ID list, but full rows are kept so the hostname can be looked
                // up by CTID.
                List<CardTerminalModel> connectedTerminals = ShellContext.VelrilinBoxInstance.GetCardTerminals()?.rows?.Where(x => x.CONNECTED.ToLower() == "ja" && !x.PRODUCTINFORMATION__NAME.StartsWith("ST1506")).ToList();
                // Either list is null when the box returns no rows; empty lists keep Contains and
                // the hostname lookup from throwing.
                if (terminalIds == null) terminalIds = new List<string>();
                if (connectedTerminals == null) connectedTerminals = new List<CardTerminalModel>();
                
                //Alle neuen Kartenleser on der Liste durchgehen
                foreach (CardTerminalUpdateResponse row in CTList?.rows?.Where(x => terminalIds.Contains(x.CTID)))
                {
                    //Nur Kartenleser mit neuerem Versions-Index, bzw. neuerem Firmware-Stand anzeigen
                    if (row.IS_NEWER)
                    {
                        // Null when no connected terminal has this CTID.
                        var name = connectedTerminals.Where(x => x.CTID == row.CTID).Select(x => x.HOSTNAME).FirstOrDefault();
                        var ctDetails = new CardTerminalUpdateDetailUI(row, name, false);
                        // Start and finish share one handler, because it recomputes the state from
                        // all terminals instead of trusting the event.
                        ctDetails.UpdateStarted += SetStateTriggeredByCardTerminal;
                        ctDetails.UpdateFinished += SetStateTriggeredByCardTerminal;
                        pnlMain.Children.Add(ctDetails);
                        InnerCTList.Add(ctDetails);
                    }
                }
                // The message shows only when no connected terminal has newer firmware.
                if (InnerCTList.Count == 0)
                {
                    pnlMessage.Visibility = Visibility.Visible;
                }
                // Raised on success and on failure, so listeners learn that loading ended either
                // way.
                OnPropertyChanged(nameof(Init));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Any failure shows the message. Terminals already added stay in the list beneath
                // it.
                pnlMessage.Visibility = Visibility.Visible;
                OnPropertyChanged(nameof(Init));
            }
        }

        /// <summary>
        /// Updated den Zustand der Buttons des Wizzards, wenn ich ein Kartenleser seinen Updatestatus ändert.
        /// </summary>
        private void SetStateTriggeredByCardTerminal()
        {
            // The events may be raised off the UI thread. Invoke blocks the caller until the
            // navigation state is set.
            App.Current.Dispatcher.Invoke(delegate
            {
                //Navigation sperren, wenn Kartenleser updaten
                bool allowNavigation = !AreTerminalsUpdating();
                // Navigation comes back only once no terminal is still updating.
                ShellContext.AllowNavigation = allowNavigation;
                OnPropertyChanged("setState");
            });
        }

        /// <summary>
        /// Prüft, ob gerade ein Kartenleser am updaten ist
        /// </summary>
        /// <returns>true, wenn gerade Kartenleser am updaten sind.</returns>
        private bool AreTerminalsUpdating()
        {
            // The result is true if any terminal is updating, and false for an empty list.
            bool terminalsUpdating = false;
            foreach (var terminal in InnerCTList) terminalsUpdating |= terminal.isUpdating;
            return terminalsUpdating;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Löst PropertyChanged für die angegebene Property aus.
        /// </summary>
        /// <param name="name">der Name der geänderten Property</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
