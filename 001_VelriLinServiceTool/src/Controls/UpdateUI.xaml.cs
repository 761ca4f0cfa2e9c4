/*
 * Lists the available updates for the box and for connected card terminals, and keeps navigation
 * and the other update buttons locked while any of them installs. GetUpdateInfo fetches the data,
 * picks the highest newer box firmware and hands it to Init through the dispatcher, so it can be
 * called off the UI thread. Init rebuilds the detail controls and subscribes to their start and
 * finish events. The handlers recompute the shared ShellContext.AllowNavigation flag, which the
 * constructor clears until the update data has been handled.
 */
using VelriLin.ServiceTool.Modal.Content;
using System.Collections.Generic;
using FontAwesome.WPF;
using VelriLin.ServiceTool.Properties;
using VelriLin.ServiceTool.Shell;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Controls
{
	public partial class UpdateUI : UserControl, INotifyPropertyChanged
	{
		List<CardTerminalUpdateDetailUI> InnerCTList;
		AlrerelBoxUpdateDetailUI BoxUpdate;
		/// <summary>
		/// Set by Init when the page collapses with no box update shown.
		/// </summary>
		public bool IsEmpty = false;

		public UpdateUI()
		{
			InitializeComponent();
			ShellContext.AllowNavigation = false;
			this.DataContext = this;
			InnerCTList = new List<CardTerminalUpdateDetailUI>();
		}

		public void GetUpdateInfo()
		{
			Logger.Info(Properties.Resources.LoggInfoRefreshingDownloadInfo);

			ShellContext.VelrilinBoxInstance.RefreshDownloadData();

			List<UpdateResponse> boxUpdateList = null;

			try
			{
				boxUpdateList = ShellContext.VelrilinBoxInstance.GetUpdateInfo();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);

				boxUpdateList = null;
			}

				// If the box list is missing and navigation is already allowed, the page is left
				// as it is. On the first load navigation is still blocked, so the page is built
				// even without box data.
				if (boxUpdateList == null
					&& ShellContext.AllowNavigation)
				{
					//do nothing
				}
				else
				{
					if (!ShellContext.AllowNavigation)
					{
						ShellContext.AllowNavigation = true;
					}

			var ctUpdateList = ShellContext.VelrilinBoxInstance.GetCardUpdateInfo();

					UpdateResponse boxUpdate = null;

					// Only updates marked IS_NEWER take part; with none, boxUpdate stays null and
					// no box entry is added.
					if (boxUpdateList != null && boxUpdateList.Count >= 1)
			{
				// this code picks the highest firmware version among the newer updates
				foreach (var item in boxUpdateList.Where(x => x.IS_NEWER).ToList())
				{
					if (boxUpdate == null) boxUpdate = item;
					else
					{
						// Compares versions part by part as numbers, so 1.10 beats 1.9; if the
						// shared parts are equal, the longer version wins, e.g. 2.1.3 beats 2.1.
						var box_FW = boxUpdate.FW_VERSION.Split('.');
						var item_FW = item.FW_VERSION.Split('.');
						var minLength = 1;
						if (box_FW.Length < item_FW.Length)
						{
							minLength = box_FW.Length;
						}
						else
						{
							minLength = item_FW.Length;
						}
						for (int i = 0; i < minLength; i++)
						{
							if (int.Parse(box_FW[i]) < int.Parse(item_FW[i]))
							{
								boxUpdate = item;
								break;
							}
							else if (int.Parse(box_FW[i]) > int.Parse(item_FW[i]))
							{
								break;
							}
							else if (i == minLength - 1 && item_FW.Length > box_FW.Length)
							{
								boxUpdate = item;
							}
						}
					}

				}

				// While an install is running, the page is built without a box update so the
				// detail control follows the live install; like the call below, it runs through the
				// dispatcher.
				if (ShellContext.VelrilinBoxInstance.IsUpdateInstalling())
				{
					Application.Current.Dispatcher.Invoke(() => Init(ShellContext.VelrilinBoxInstance, ShellContext.VelrilinBoxInstance.GetCardTerminalUpdateInfo(), null));
					return;
				}
			}


			Application.Current.Dispatcher.Invoke(() =>
					{
						Init(ShellContext.VelrilinBoxInstance, ShellContext.VelrilinBoxInstance.GetCardTerminalUpdateInfo(), boxUpdate);

					});
				}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void Init(VelrilinBox box, CTCardUpdateModel CTList, UpdateResponse boxUpdate)
		{
			// A repeated load replaces the entries of the one before.
			foreach (var ctDetails in InnerCTList) pnlMain.Children.Remove(ctDetails);
			InnerCTList.Clear();

			// A new box entry replaces the old one only when no install is running and the update
			// is newer; otherwise any earlier box entry stays on the panel.
			if (!ShellContext.VelrilinBoxInstance.IsUpdateInstalling() && boxUpdate != null && boxUpdate.IS_NEWER)
			{
				if (BoxUpdate != null) pnlMain.Children.Remove(BoxUpdate);
				AlrerelBoxUpdateDetailUI boxDetails = new AlrerelBoxUpdateDetailUI(boxUpdate);
				pnlMain.Children.Add(boxDetails);

				BoxUpdate = boxDetails;
				BoxUpdate.UpdateStarted += SetStateTriggeredByVelrilinBox;
				BoxUpdate.UpdateFinished += ReEstablishConnectionForBox;

				ShellContext.VelrilinBoxUWUpdate = boxUpdate;
			}

			// A terminal counts as connected when CONNECTED reads "ja" in any letter case; a
			// missing list is treated as empty.
			var terminalIds = (ShellContext.VelrilinBoxInstance.GetCardTerminals()?.rows ?? new List<CardTerminalModel>()).Where(x => x.CONNECTED.ToLower() == "ja").Select(x => x.CTID).ToList();

			var connectedTerminals = (ShellContext.VelrilinBoxInstance.GetCardTerminals()?.rows ?? new List<CardTerminalModel>()).Where(x => x.CONNECTED.ToLower() == "ja").ToList();

			Logger.Info(CTList);

			// Only newer updates for connected terminals get an entry, labelled with the
			// terminal's host name. Start and finish both go to one handler, which recomputes the
			// state from all entries.
			foreach (var row in CTList.rows.Where(x => terminalIds.Contains(x.CTID)))
			{
				Logger.Info(row);
				if (row.IS_NEWER)
				{
					var ctName = connectedTerminals.Where(x => x.CTID == row.CTID).Select(x => x.HOSTNAME).FirstOrDefault();
					CardTerminalUpdateDetailUI ctDetails = new CardTerminalUpdateDetailUI(row, ctName, true);
					ctDetails.UpdateStarted += SetStateTriggeredByCardTerminal;
					ctDetails.UpdateFinished += SetStateTriggeredByCardTerminal;
					pnlMain.Children.Add(ctDetails);
					InnerCTList.Add(ctDetails);
				}
			}

			// With no terminal entries, the message panel is moved to the end of the panel and
			// shown.
			if (InnerCTList.Count == 0)
			{
				pnlMain.Children.Remove(pnlMessage);
				pnlMessage.Visibility = Visibility.Visible;
				pnlMain.Children.Add(pnlMessage);
			}

			// A panel holding only one child hides the whole page; IsEmpty is set only when no box
			// entry exists.
			if (pnlMain.Children.Count == 1)
			{
				this.Visibility = Visibility.Collapsed;

				if (BoxUpdate == null)
					IsEmpty = true;
			}

			OnPropertyChanged("Init");
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// True if any terminal entry is updating; false when there are no entries.
		/// </summary>
		private bool AreTerminalsUpdating()
		{
			var updating = false;
			foreach (var terminal in InnerCTList)
				updating |= terminal.isUpdating;
			return updating;
		}

		/// <summary>
		/// Runs through the dispatcher so control properties are changed on the UI thread. While
		/// any terminal updates, the box's start button and navigation are disabled.
		/// </summary>
		private void SetStateTriggeredByCardTerminal()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				try
				{
					var state = !AreTerminalsUpdating();

					if (BoxUpdate != null)
						BoxUpdate.btnUpdate.IsEnabled = state;

                    ShellContext.AllowNavigation = state;
					OnPropertyChanged("setState");
				}
				catch (Exception e)
				{
					Logger.Error(e);
				}
			}));
		}

		/// <summary>
		/// BoxUpdate.isUpdating is set before its start and finish events fire, so this reads the
		/// new state and enables or disables every terminal button and navigation to match.
		/// </summary>
		private void SetStateTriggeredByVelrilinBox()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				foreach (var terminal in InnerCTList)
				{
					terminal.btnUpdate.IsEnabled = !BoxUpdate.isUpdating;
				}
				ShellContext.AllowNavigation = !BoxUpdate.isUpdating;
				OnPropertyChanged("setState");
			}));
		}

		/// <summary>
		/// After the box update ends, the download data is refreshed before the buttons and
		/// navigation are unlocked again.
		/// </summary>
		private void ReEstablishConnectionForBox()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{

				ShellContext.VelrilinBoxInstance.RefreshDownloadData();

				SetStateTriggeredByVelrilinBox();

			}));
		}
	}
}
