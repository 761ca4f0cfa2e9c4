/*
 * Copies the bundled e-health editor out of its zip when it is not yet installed, creates a
 * desktop shortcut and starts it with command-line arguments built from the user's choices. The
 * constructor loads the information model on the UI thread and fills the client-system box. Each
 * selection then narrows the next box in the order client system, mandant, workstation.
 * CheckAllCmb gates the start button on every box holding a choice. The ResellerVersion setting
 * hides the branding panel, drops the rootsystem argument and removes the config box from that
 * gate.
 */
using FontAwesome.WPF;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.Wizard.Base;
using Microsoft.Win32;
using Squirrel;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using TiAssist.Core.Model;

namespace VelriLin.ServiceTool.Wizard.Content
{
    /// <summary>
    /// Interaction logic for EHealthInstall.xaml
    /// </summary>
    public partial class EHealthInstall : WizardPage
    {
        InfoModel iM;

        /// <summary>
        /// Relative, so it resolves against the current directory to a sibling of the tool's
        /// folder.
        /// </summary>
        const string eheDirectory = @"..\VelriLinBoxEhe\";
        const string eheExe = @"VelriLinBoxEhe.exe";
        /// <summary>
        /// Starts with a backslash because it is concatenated directly onto the desktop folder
        /// path.
        /// </summary>
        const string eheShortCut = @"\VelriLinBox E-Health Editor.lnk";
        const string eheZip = @"Ehe\VelriLinBoxEhe.zip";

        /// <summary>
        /// Leading space, and placeholders {0}..{4} are mandant, client system, workplace, IP and
        /// version, matching the five-item array in StartEhe.
        /// </summary>
        const string formatStringWithoutBranding = @" version=""{4}"" ip=""{3}"" mandant={0} clientSystem={1} workplace={2} userId=1";

        /// <summary>
        /// Same as above with rootsystem added as {0}, so every other index moves up by one,
        /// matching the six-item array.
        /// </summary>
        const string formatStringWithBranding = @" rootsystem=""{0}"" version=""{5}"" ip=""{4}"" mandant={1} clientSystem={2} workplace={3} userId=1";

        /// <summary>
        /// While true, CheckAllCmb does nothing; it runs once when the initial fill is done, so
        /// options preselected there count as well.
        /// </summary>
        bool calledFromLoading = true;
        public EHealthInstall()
        {
            InitializeComponent();

            if (Properties.Settings.Default.ResellerVersion) stkBranding.Visibility = Visibility.Collapsed;

            SetInitialValue();
        }

        void SetInitialValue()
        {
            // Invoke blocks until the delegate finishes on the UI thread, which the combo boxes
            // require.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                int counter = 0;
                // At most two tries: if the first call throws or returns null, counter is 1 and it
                // repeats once; after the second try counter is 2 and the loop ends, whatever the
                // result.
                do
                {
                    try
                    {
                        iM = ShellContext.VelrilinBoxInstance.GetInformationModel();
                    }
                    catch (Exception ex)
                    {
                        TiAssist.Core.Utils.Logger.Error(ex);
                    }
                    counter++;
                } while (iM == null && counter < 2);

                if (iM != null)
                {

                    var csAps = iM.CSAPS;
                    var csApsAll = csAps.ToList();

                    // One entry per distinct client system, even when it appears on many rows.
                    var csId = csApsAll.Select(x => x.ID_CS).Distinct().ToList();
                    foreach (var item in csId)
                    {
                        cmbClientsystem.Items.Add(item);
                    }

                    // With a single client system it is chosen automatically, so the user does not
                    // have to pick it.
                    if (cmbClientsystem.Items.Count == 1) cmbClientsystem.SelectedIndex = 0;
                }
                else
                {
                    // Without a model no box can be filled, so the start button stays disabled
                    // through CheckAllCmb.
                    cmbClientsystem.IsEnabled = false;
                }

                // Cleared only after the fill, so any automatic selections made above are counted
                // by the following check.
                calledFromLoading = false;
                CheckAllCmb();
            }));


        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnStart.Visibility = Visibility.Collapsed;
                imgSpinnerIP.Visibility = Visibility.Visible;

                // The editor counts as installed only if both the folder and its executable exist.
                if (!Directory.Exists(eheDirectory) ||
                    !File.Exists(eheDirectory + eheExe)) // ups, we did not install EHe
                {
                    if (!File.Exists(eheZip)) // its not here either
                    {
                        ShellContext.Shell.Modal.Show(new ModalMessage(Properties.Resources.UpdateConnectionFailed));
                        // Without the bundled zip the editor cannot be started, so the step ends
                        // here and the button comes back.
                        imgSpinnerIP.Visibility = Visibility.Collapsed;
                        btnStart.Visibility = Visibility.Visible;
                        return;
                    }

                    // Files left from an earlier install are overwritten; entries stay inside the folder.
                    using (var archive = ZipFile.OpenRead(eheZip))
                        foreach (var entry in archive.Entries)
                        {
                            var target = Path.GetFullPath(Path.Combine(eheDirectory, entry.FullName));
                            // Example: an entry named ..\x.dll resolves outside the editor folder,
                            // fails this prefix test and is skipped.
                            if (!target.StartsWith(Path.GetFullPath(eheDirectory))) continue;
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            // Entries with an empty Name are folder entries; their folder was
                            // already created above.
                            if (entry.Name != "") entry.ExtractToFile(target, true);
                        }
                }

                // An existing shortcut is left as is.
                if (!CheckIfShortcutExists()) CreateEheShortcut();

                imgSpinnerIP.Visibility = Visibility.Collapsed;
                stkFinished.Visibility = Visibility.Visible;
                StartEhe();
            }
            catch (Exception ex)
            {
                TiAssist.Core.Utils.Logger.Error(ex);
                throw ex;
            }
        }

        void StartEhe()
        {
            try
            {
                // This value fills the version placeholder.
                var info = ShellContext.VelrilinBoxInstance.GetInfoServiceDetails();

                // SelectedValue.ToString throws if a box has no selection; that exception is
                // logged and rethrown by the catch below. SelectionBoxItem is the item cmbConfig
                // currently shows.
                string arguments = string.Format((Properties.Settings.Default.ResellerVersion ? formatStringWithoutBranding : formatStringWithBranding),
                    Properties.Settings.Default.ResellerVersion ? new object[]
                                              {
                                                  cmbMandaten.SelectedValue.ToString(),
                                                  cmbClientsystem.SelectedValue.ToString(),
                                                  cmbWorkstation.SelectedValue.ToString(),
                                                  ShellContext.VelrilinBoxInstance.IpAddress,
                                                  info
                                              }
                    : new object[]
                                              {
                                                  cmbConfig.SelectionBoxItem.ToString(),
                                                  cmbMandaten.SelectedValue.ToString(),
                                                  cmbClientsystem.SelectedValue.ToString(),
                                                  cmbWorkstation.SelectedValue.ToString(),
                                                  ShellContext.VelrilinBoxInstance.IpAddress,
                                                  info
                                              }
                    );

                // start the editor in its own directory
                var processCd = new Process();
                // With UseShellExecute off, FileName must point at the executable itself. Example:
                // current dir C:\Tool resolves to C:\Tool\..\VelriLinBoxEhe\VelriLinBoxEhe.exe, a
                // sibling folder. The editor runs from that folder.
                var startInfoCd = new ProcessStartInfo
                {
                    FileName = Path.Combine(Directory.GetCurrentDirectory(), eheDirectory + eheExe),
                    Arguments = arguments,
                    WorkingDirectory = Path.Combine(Directory.GetCurrentDirectory(), eheDirectory),
                    UseShellExecute = false
                };

                processCd.StartInfo = startInfoCd;
                processCd.Start();
                // The editor keeps running; only the handle is released.
                processCd.Dispose();
            }
            catch (Exception ex)
            {
                TiAssist.Core.Utils.Logger.Error(ex);
                throw ex;
            }
        }

        private void cmbClientsystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            var csAps = iM.CSAPS;
            // Keeps only the rows of the chosen client system.
            var csApsByCS = csAps.Where(x => x.ID_CS == cmbClientsystem.SelectedValue.ToString());
            var mandanten = csApsByCS.Select(x => x.ID_M).Distinct().ToList();

            // Clearing the mandant list also clears its selection; the mandant handler returns
            // early on that null.
            cmbMandaten.Items.Clear();
            foreach (var item in mandanten) cmbMandaten.Items.Add(item);

            cmbMandaten.IsEnabled = true;

            // Workstations depend on the mandant, so they are emptied and locked until a mandant
            // is chosen.
            cmbWorkstation.IsEnabled = false;
            cmbWorkstation.Items.Clear();
            if (cmbMandaten.Items.Count == 1) cmbMandaten.SelectedIndex = 0;
        }

        private void cmbMandaten_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the list was just cleared by a client-system change.
            if (cmbMandaten.SelectedValue == null) return;

            cmbWorkstation.Items.Clear();

            var csAps = iM.CSAPS;
            var csApsByCsM = csAps.Where(x => x.ID_CS == cmbClientsystem.SelectedValue.ToString()
                                                        && x.ID_M == cmbMandaten.SelectedValue.ToString()
                                                        && x.ID_AP.ToLower() != "konnektor");
            var workstations = csApsByCsM.Select(x => x.ID_AP).Distinct().ToList();
            foreach (var item in workstations) cmbWorkstation.Items.Add(item);

            if (cmbWorkstation.Items.Count == 1) cmbWorkstation.SelectedIndex = 0;

            cmbWorkstation.IsEnabled = true;
        }

        private void cmbWorkstation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the workstation and config changes re-check the button directly.
            CheckAllCmb();
        }

        void CheckAllCmb()
        {
            if (calledFromLoading) return;

            // Index 0 of cmbConfig does not count as a choice. The button is enabled only while
            // every box holds a choice.
            btnStart.IsEnabled = (Properties.Settings.Default.ResellerVersion || cmbConfig.SelectedIndex > 0) &&
                cmbClientsystem.SelectedIndex > -1 &&
                cmbMandaten.SelectedIndex > -1 &&
                cmbWorkstation.SelectedIndex > -1;
        }

        private void cmbConfig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckAllCmb();
        }

        bool CheckIfShortcutExists()
        {
            // Retrieves the path of the desktop folder
            object shellLocation = "Desktop";
            IWshRuntimeLibrary.WshShell shell =
              new IWshRuntimeLibrary.WshShell();
            // WSH returns the current user's desktop path for "Desktop"; the shortcut name is
            // appended to it.
            string shortcutAddress =
              (string)shell.SpecialFolders.Item(ref shellLocation) + eheShortCut;

            return File.Exists(shortcutAddress);
        }

        void CreateEheShortcut()
        {
            // Failures are only logged, so a missing shortcut does not stop the editor from
            // launching.
            try
            {
                // Path of the editor executable and its folder
                string shortcutFile = Path.Combine(Directory.GetCurrentDirectory(), eheDirectory + eheExe);
                // Same targets that StartEhe uses, so the shortcut runs the editor from its own
                // folder.
                string workingDirectory = Path.Combine(Directory.GetCurrentDirectory(), eheDirectory);

                // Retrieves the path of the desktop folder
                object shellLocation = "Desktop";
                IWshRuntimeLibrary.WshShell shell =
                  new IWshRuntimeLibrary.WshShell();
                string shortcutAddress =
                  (string)shell.SpecialFolders.Item(ref shellLocation) + eheShortCut;

                IWshRuntimeLibrary.IWshShortcut link =
                  (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                link.Description = "New shortcut";
                link.TargetPath = shortcutFile;
                link.WorkingDirectory = workingDirectory;
                link.Save();
            }
            catch (Exception ex)
            {
                TiAssist.Core.Utils.Logger.Error(ex);
            }
        }

        private void btnStart_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The second press of a double click is marked handled, so one double click counts as
            // a single start.
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
            }
        }
    }
}
