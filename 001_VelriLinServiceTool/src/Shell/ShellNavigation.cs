/*
 * Drives the wizard shell. SetPages builds an ordered list of main entries and a set of side
 * entries, and PageIndex tracks the position in that list. Next, Previous and Go move the index.
 * Go may first route through a login modal and a password-change check, which runs on a background
 * thread that hands its work back to the dispatcher. DoNavigate then creates the page instance,
 * passes it to ShellContext.Shell.Wizard and refreshes button labels and styles. The GoTo methods
 * open side entries directly without touching PageIndex, and the property setters raise
 * PropertyChanged for bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Wizard.Base;
using VelriLin.ServiceTool.Wizard.Content;
using VelriLin.ServiceTool.Wizard.Content.FirstTimeUpdatePages;
using VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages;
using VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages.CherryKeyboard;
using TiAssist.Core.Utils;
using VelriLin.ServiceTool.Properties;

namespace VelriLin.ServiceTool.Shell
{
    public class ShellNavigation : INotifyPropertyChanged
    {
        /// <summary>
        /// Public field behind PageIndex. Writing it directly moves the position without raising
        /// the PageIndex or PageNumber notifications, so bindings would keep showing the old
        /// values.
        /// </summary>
        public int _pageIndex = 0;
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                _pageIndex = value;
                OnPropertyChanged("PageIndex");
                // PageNumber has no setter and is computed from _pageIndex, so its change is
                // announced here; for example, PageIndex 3 is shown as page 4.
                OnPropertyChanged("PageNumber");
            }
        }

        /// <summary>
        /// Ordered main entries, filled by SetPages from the constructor. Their positions are the
        /// indices that Go, DoNavigate and UpdateNavigationLabels test for.
        /// </summary>
        public List<ShellNavigationPage> Pages = new List<ShellNavigationPage>();

        /// <summary>
        /// Side entries kept outside Pages and opened only by the matching GoTo methods.
        /// ShellNavigationPage.Index returns -1 for them because they are not in the list.
        /// </summary>
        ShellNavigationPage HelpPage;
        ShellNavigationPage PrepareCTPage;
        ShellNavigationPage CardTerminalConnectPage;
        ShellNavigationPage CardTerminalInstallPage;
        ShellNavigationPage CherryKeyboardPrepareInstallPage;
        ShellNavigationPage CherryKeyboardConnectPage;
        ShellNavigationPage CherryKeyboardConfigurePage;
        ShellNavigationPage TerminalInstallFinishedPage;
        ShellNavigationPage InfoModelPage;
        ShellNavigationPage CTPairingPage;
        ShellNavigationPage UpdateWizardMain;
        ShellNavigationPage UpdateWizardHPAInfo;
        ShellNavigationPage UpdateWizardVelrilinBox;
        ShellNavigationPage UpdateWizardCT;
        ShellNavigationPage UpdateWizardConfig;
        ShellNavigationPage UpdateWizardDone;

        ShellNavigationPage EhealthInstallPage;

        /// <summary>
        /// Counts only the main entries in Pages, which is 6 after SetPages; side entries add
        /// nothing.
        /// </summary>
        public int TotalPages { get { return Pages.Count(); } }

        public int PageNumber { get { return _pageIndex + 1; } }

        /// <summary>
        /// Both buttons start visible, with Next enabled and Prev disabled, until
        /// ToggleButtonStates first runs from Next or Previous.
        /// </summary>
        public ShellNavigationButtonState NextButton { get; set; } = new ShellNavigationButtonState(ResourceUtil.GetExp(() => VelriLin.ServiceTool.Properties.Resources.ButtonNextDefaultText), enabled: true, show: Visibility.Visible);
        public ShellNavigationButtonState PrevButton { get; set; } = new ShellNavigationButtonState(ResourceUtil.GetExp(() => VelriLin.ServiceTool.Properties.Resources.ButtonPrevDefaultText), enabled: false, show: Visibility.Visible);

        /// <summary>
        /// The page instance shown in the wizard frame. Every navigation in this class assigns a
        /// fresh instance from Activator.CreateInstance.
        /// </summary>
        private WizardPage currentPage;
        public WizardPage CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// The entry the current page was built from. Next reads its CustomAction, Previous
        /// compares it with HelpPage, and UpdateNavigationLabels reads its labels and style names.
        /// </summary>
        private ShellNavigationPage currentNavPage;
        public ShellNavigationPage CurrentNavPage
        {
            get { return currentNavPage; }
            set
            {
                currentNavPage = value;
                OnPropertyChanged("CurrentNavPage");
            }
        }

        /// <summary>
        /// Holds the thread started after the most recent successful login; each such login starts
        /// a new one that runs DoChangePassword.
        /// </summary>
        Thread secondaryThread;

        //Functions

        /// <summary>
        /// The ShellNavigation constructor is the initial function that is fired during startup.
        /// </summary>

        public ShellNavigation()
        {
            // Pages must be filled before Go(0), because DoNavigate indexes into the list.
            SetPages();

            // Set before Go so the first page can open; Go does nothing while AllowNavigation is
            // false.
            ShellContext.AllowNavigation = true;
            // Index 0 needs no box connection, so the first page opens without the login modal.
            Go(0);
        }

        public void SetPages()
        {
            // Help exists twice: here as a side page for GoToHelpPage, and as the last Pages
            // entry. Both use the Help type, which ToggleButtonStates tests for; Previous tells
            // the side page apart by CurrentNavPage.
            HelpPage = new ShellNavigationPage("Hilfe und Service", typeof(Help), false, "Help page");
            // None of these side entries is added to Pages. Each GoTo method creates the entry's
            // page type and shows it while PageIndex keeps the main position.
            PrepareCTPage = new ShellNavigationPage("Kartenlesegerät vorbereiten", typeof(PrepareCardTerminalPage), true, "Hardware installieren");
            CardTerminalConnectPage = new ShellNavigationPage("Kartenlesegerät verbinden", typeof(ConnectCardTerminalPage), true, "Hardware installieren");
            CardTerminalInstallPage = new ShellNavigationPage("Kartenlesegerät konfigurieren", typeof(ConfigureCardTerminalPage), true, "Connector Install");
            CherryKeyboardPrepareInstallPage = new ShellNavigationPage("Kartenlesegerät verbinden", typeof(PrepareCherryKeyboardPage), true, "Connector Install");
            CherryKeyboardConnectPage = new ShellNavigationPage("Kartenlesegerät konfigurieren", typeof(ConnectCherryKeyboardPage), true, "Connector Install");
            CherryKeyboardConfigurePage = new ShellNavigationPage("Kartenlesegerät verbinden", typeof(ConfigureCherryKeyboardPage), true, "Connector Install");
            CTPairingPage = new ShellNavigationPage("Kartenlesegerät verbinden", typeof(CardTerminalPeerPage), true, "Card Terminal Peer Page");
            InfoModelPage = new ShellNavigationPage("Kartenterminal zuordnen", typeof(InfoModelPage), true, "Kartenterminal zuordnen");
            TerminalInstallFinishedPage = new ShellNavigationPage("Kartenlesegerät verbinden", typeof(EncouragementPage), false, "Encouragement Page");
            EhealthInstallPage = new ShellNavigationPage("VelriLinBox E-Health Editor", typeof(EHealthInstall), false, "VelriLinBox E-Health Editor");

            // Update wizard chain. GoToUpdateWizardKCPage turns AllowNavigation off and
            // GoToUpdateWizardDonePage turns it back on, so Go is blocked between those two steps.
            UpdateWizardMain = new ShellNavigationPage("UpdateWizardMainPage", typeof(UpdateWizardMainPage), false, "Update Wizard Main Page");
            UpdateWizardHPAInfo = new ShellNavigationPage("UpdateWizardHPAInfoPage", typeof(UpdateWizardHPAInfoPage), false, "Update Wizard HPA Page");
            UpdateWizardVelrilinBox = new ShellNavigationPage("UpdateWizardUpdateBoxPage", typeof(UpdateWizardUpdateBoxPage), false, "UpdateW izard Update Box Page");
            UpdateWizardCT = new ShellNavigationPage("UpdateWizardCTUpdatePage", typeof(UpdateWizardCTUpdatePage), false, "Update Wizard CTUpdate Page");
            UpdateWizardConfig = new ShellNavigationPage("UpdateWizardConfigPage", typeof(UpdateWizardConfigPage), false, "Update Wizard Config Page");
            UpdateWizardDone = new ShellNavigationPage("UpdateWizardEncouragementPage", typeof(UpdateWizardEncouragementPage), false, "Update Wizard Encouragement Page");


            // This order fixes the indices: 0 Welcome, 3 HardwareInstall and 5 Help open in Go
            // without a box connection, and index 4 has its title replaced in DoNavigate.
            // Reordering or inserting entries changes both.
            Pages.Add(new ShellNavigationPage("Gut zu wissen", typeof(Welcome), false, "1. Welcome"));
            Pages.Add(new ShellNavigationPage("Updates und Upgrades", typeof(Updating), false, "2. Updating"));
            Pages.Add(new ShellNavigationPage("Wartung", typeof(Maintenance), false, "3. Maintenance"));
            Pages.Add(new ShellNavigationPage("Hardware", typeof(HardwareInstall), true, "4. Hardware"));

            Pages.Add(new ShellNavigationPage("VelriLinBox E-Health Editor", typeof(EHealthPrep), false, "5. VelriLinBox E-Health Editor"));

            Pages.Add(new ShellNavigationPage("Hilfe und Service", typeof(Help), false, "6. Hilfe"));

        }

        //Navigation Handler

        /// <summary>
        /// The function Next will navigate foward to the next page. It is bound to the "Next" Button on the bottom right.
        /// </summary> 

        public void Next()
        {
            // BeforeNavigate lets the current page veto the move; when it returns false nothing
            // happens, not even the button refresh.
            if (ShellContext.Navigation.CurrentPage.BeforeNavigate())
            {

                //look at CustomAction nd use it first then use the standard PageIndex++
                if (CurrentNavPage.CustomAction != null)
                {
                    // A page with a CustomAction decides the next step itself, and PageIndex is
                    // left untouched.
                    CurrentNavPage.CustomAction();
                }

                else
                {
                    // On the last entry (index 5) the index stays put and no page is opened, but
                    // the buttons are still refreshed below.
                    if (PageIndex < Pages.Count - 1)
                    {
                        PageIndex = PageIndex + 1;
                        // Go with no argument targets the just-incremented PageIndex. For example,
                        // from Welcome the index becomes 1; without a box connection the login
                        // modal opens instead, and a failed login resets everything to index 0.
                        Go();
                    }
                }

                // Uses PageIndex and CurrentPage as they are when Go returns; if Go only opened
                // the login modal, CurrentPage is still the previous page.
                ToggleButtonStates();
            }
        }

        /// <summary>
        /// The function Previous will navigate backwards to the previous page. It is bound to the "Back" Button on the bottom left.
        /// </summary> 

        public void Previous()
        {
            // Same veto by the current page as in Next.
            if (ShellContext.Navigation.CurrentPage.BeforeNavigate())
            {

                //catch the current page type (WizardPage) and decide where to walk back

                Type type = this.CurrentPage.GetType();

                // For example, opening help from Maintenance (index 2) and pressing Back reopens
                // Maintenance, because GoToHelpPage left PageIndex at 2.
                if (type == typeof(Help) && CurrentNavPage == HelpPage)
                {
                    Go();
                }
                else
                {
                    // Side pages other than help also land here. Back from the card terminal
                    // prepare page, opened while on Hardware (index 3), therefore goes to index 2
                    // rather than to Hardware.
                    if (PageIndex > 0)
                    {
                        PageIndex = PageIndex - 1;
                        Go();
                    }
                }
                ToggleButtonStates();
            }
        }

        /// <summary>
        /// The function ToggleButtonStates checks changes on the "Next" and "Previous" Button states and enables/disables and shows/hides them.
        /// It is called by other functions.
        /// </summary> 

        public void ToggleButtonStates(WizardValidationResult validation = null)
        {
            // PageIndex is normally below Pages.Count, so Next is enabled and shown here before
            // the checks below can hide or disable it.
            if (PageIndex < Pages.Count)
            {
                NextButton.Enable();
                NextButton.Show();
            }

            // Any Help instance, whether the side entry or the last main entry, hides Next.
            if (this.CurrentPage is Help)
                NextButton.Hide();
            else
                NextButton.Show();

            // The Help check keeps Back available on the side help page even when PageIndex is 0.
            if (PageIndex > 0 || CurrentPage is Help)
            {
                PrevButton.Enable();
                PrevButton.Show();
            }
            else
            {
                // Only hidden; the enabled state is left as it was.
                PrevButton.Hide();
            }

            // Validation is applied last, so it overrides the enable steps above; CanNavigateBack
            // false both disables and hides Back.
            if (validation != null)
            {
                if (validation.CanNavigateForward == false)
                {
                    ShellContext.Navigation.NextButton.Disable();
                }

                if (validation.CanNavigateBack == false)
                {
                    ShellContext.Navigation.PrevButton.Disable(); ShellContext.Navigation.PrevButton.Hide();
                }
            }
        }

        /// <summary>
        /// The function Go executes the following:
        /// 1. If the page at the given index needs a VelriLinBox connection and none exists, show the login.
        /// 2. After a successful login, check whether the password has to be changed.
        /// 3. Otherwise do the navigation.
        /// </summary>        
        public void Go(int index = -1)
        {
            if (ShellContext.AllowNavigation)
            {

                // Only indices 0, 3 and the last entry open without a box connection. The default
                // -1 stands for the current PageIndex.
                int target = index == -1 ? PageIndex : index;
                if (target != 0 && target != 3 && target != Pages.Count - 1 && (ShellContext.VelrilinBoxInstance == null))
                {

                    // The callback runs when the login modal closes; a null VelrilinBoxInstance at
                    // that point counts as no login.
                    ShellContext.Shell.Modal.Show(new VelriLin.ServiceTool.Modal.Content.LoginModal(), () =>
                    {

                        if ((ShellContext.VelrilinBoxInstance == null))
                        {
                            // Falls back to the first entry, which needs no connection;
                            // DoNavigate(0) also resets PageIndex.
                            ShellContext.Navigation.Go(0);
                        }

                        else
                        {
                            // The original index, possibly -1, is passed on, so a Next that
                            // already raised PageIndex still reaches that target.
                            secondaryThread = new Thread(() =>
                            DoChangePassword(index));
                            secondaryThread.Start();

                        }
                    }, false);
                }

                else
                {
                    DoNavigate(index);
                }
            }
        }

        /// <summary>
        /// Asks the box whether a new password is required before navigating to index (-1 keeps
        /// PageIndex). Any exception inside the try, including one from DoNavigate when no change
        /// is needed, is logged and shown, and no navigation follows.
        /// </summary>
        public void DoChangePassword(int index = -1)
        {
            // The whole check runs through the dispatcher, so the box call and the modals run on
            // the UI thread while the secondary thread waits for Invoke to return.
            Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                try
                {
                    bool req = ShellContext.VelrilinBoxInstance.NeedsChangePassword();

                    if (req)
                    {
                        // Navigation continues only from this modal's close callback; if no box
                        // instance exists by then, it falls back to index 0.
                        ShellContext.Shell.Modal.Show(new VelriLin.ServiceTool.Modal.Content.ChangePassword(), () =>
                        {

                            if (ShellContext.VelrilinBoxInstance == null)
                            {
                                ShellContext.Navigation.Go(0);
                            }

                            else
                            {
                                // DoNavigate touches WPF objects, so it is dispatched to the UI
                                // thread.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DoNavigate(index);
                                }));
                            }
                        }, false);
                    }

                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DoNavigate(index);
                        }));
                    }
                }
                catch (Exception x)
                {
                    x.Handle("DoChangePassword");
                    ShellContext.Shell.Modal.Show(new ModalMessage(VelriLin.ServiceTool.Properties.Resources.UpdateConnectionFailed), null, false);
                }
            }));
        }

        private void DoNavigate(int index = -1)
        {

            // -1 keeps the PageIndex a caller such as Next already set; any other value replaces
            // it, and ElementAt below throws if it lies outside 0 to Pages.Count-1.
            if (index != -1)
                PageIndex = index;

            var page = Pages.ElementAt(PageIndex);

            // Each page type needs a public parameterless constructor for Activator.CreateInstance
            // and must derive from WizardPage for the cast.
            CurrentPage = (WizardPage)Activator.CreateInstance(page.Page);
            CurrentPage.Title = page.Title;

            // Index 4 is the EHealthPrep entry; its title is replaced after the copy from the
            // entry, so the entry's own Title is not shown.
            if (PageIndex == 4)
                CurrentPage.Title = "Kartenlesegerät vorbereiten";
                

            // Set before ShouldSkip so that a Next triggered from here uses this entry's
            // CustomAction.
            CurrentNavPage = page;

            // A skipping page is not shown. Next runs its BeforeNavigate and advances, so several
            // skipping entries in a row are passed over in turn.
            if (CurrentPage.ShouldSkip())
            {
                this.Next();
            }

            else
            {
                ShellContext.Shell.Wizard.Navigate(CurrentPage);
                // Labels and styles are refreshed only here; the GoTo methods do not call this, so
                // side pages keep the previous texts and styles.
                UpdateNavigationLabels();
            }
        }

        /// <summary>
        /// Opens the side help entry while PageIndex stays, so that Previous can return to the main
        /// entry help was opened from.
        /// </summary>
        public void GoToHelpPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(HelpPage.Page);
            CurrentPage.Title = HelpPage.Title;
            CurrentNavPage = HelpPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
            // Buttons are set directly because ToggleButtonStates is not called here; the next two
            // methods do the same.
            ShellContext.Navigation.NextButton.Hide();
            ShellContext.Navigation.PrevButton.Show();
        }

        public void GoToPrepareCTPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(PrepareCTPage.Page);
            CurrentPage.Title = PrepareCTPage.Title;
            CurrentNavPage = PrepareCTPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
            ShellContext.Navigation.NextButton.Hide();
            ShellContext.Navigation.PrevButton.Show();
        }

        public void GoToConnectorConnectPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(CardTerminalConnectPage.Page);
            CurrentPage.Title = CardTerminalConnectPage.Title;
            CurrentNavPage = CardTerminalConnectPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
            ShellContext.Navigation.NextButton.Hide();
            ShellContext.Navigation.PrevButton.Show();
        }

        /// <summary>
        /// Unlike the three methods above, this one leaves the button states as they were.
        /// </summary>
        public void GoToConnectorInstallPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(CardTerminalInstallPage.Page);
            CurrentPage.Title = CardTerminalInstallPage.Title;
            CurrentNavPage = CardTerminalInstallPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToUpdateWizardMainPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(UpdateWizardMain.Page);
            CurrentPage.Title = UpdateWizardMain.Title;
            CurrentNavPage = UpdateWizardMain;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToUpdateWizardHPAPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(UpdateWizardHPAInfo.Page);
            CurrentPage.Title = UpdateWizardHPAInfo.Title;
            CurrentNavPage = UpdateWizardHPAInfo;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        /// <summary>
        /// While this is off, Go does nothing, including the calls made by Next and Previous.
        /// </summary>
        public void GoToUpdateWizardKCPage()
        {
            ShellContext.AllowNavigation = false;
            CurrentPage = (WizardPage)Activator.CreateInstance(UpdateWizardVelrilinBox.Page);
            CurrentPage.Title = UpdateWizardVelrilinBox.Title;
            CurrentNavPage = UpdateWizardVelrilinBox;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToUpdateWizardCTPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(UpdateWizardCT.Page);
            CurrentPage.Title = UpdateWizardCT.Title;
            CurrentNavPage = UpdateWizardCT;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToUpdateWizardConfigPage()
        {

            CurrentPage = (WizardPage)Activator.CreateInstance(UpdateWizardConfig.Page);
            CurrentPage.Title = UpdateWizardConfig.Title;
            CurrentNavPage = UpdateWizardConfig;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToUpdateWizardDonePage()
        {
            // Re-enables Go, which GoToUpdateWizardKCPage turned off.
            ShellContext.AllowNavigation = true;
            CurrentPage = (WizardPage)Activator.CreateInstance(UpdateWizardDone.Page);
            CurrentPage.Title = UpdateWizardDone.Title;
            CurrentNavPage = UpdateWizardDone;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToCherryKeyboardPreparePage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(CherryKeyboardPrepareInstallPage.Page);
            CurrentPage.Title = CherryKeyboardPrepareInstallPage.Title;
            CurrentNavPage = CherryKeyboardPrepareInstallPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToCherryKeyboardConnectPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(CherryKeyboardConnectPage.Page);
            CurrentPage.Title = CherryKeyboardConnectPage.Title;
            CurrentNavPage = CherryKeyboardConnectPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToCherryKeyboardConfigurePage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(CherryKeyboardConfigurePage.Page);
            CurrentPage.Title = CherryKeyboardConfigurePage.Title;
            CurrentNavPage = CherryKeyboardConfigurePage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToInstallHArdwareFinishedPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(TerminalInstallFinishedPage.Page);
            CurrentPage.Title = TerminalInstallFinishedPage.Title;
            CurrentNavPage = TerminalInstallFinishedPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToEhealthInstallPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(EhealthInstallPage.Page);
            CurrentPage.Title = EhealthInstallPage.Title;
            CurrentNavPage = EhealthInstallPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        /// <summary>
        /// Opens the same InfoModelPage entry as GoToInfoModelPage.
        /// </summary>
        public void GoToInfomodellConfigPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(InfoModelPage.Page);
            CurrentPage.Title = InfoModelPage.Title;
            CurrentNavPage = InfoModelPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToCTPairPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(CTPairingPage.Page);
            CurrentPage.Title = CTPairingPage.Title;
            CurrentNavPage = CTPairingPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        public void GoToInfoModelPage()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(InfoModelPage.Page);
            CurrentPage.Title = InfoModelPage.Title;
            CurrentNavPage = InfoModelPage;
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
        }

        /// <summary>
        /// Shows UpdatingSoftware outside the entry system: PageIndex and CurrentNavPage are not
        /// changed, and both buttons are hidden so neither can be used to leave it.
        /// </summary>
        public void UpdateMode()
        {
            CurrentPage = (WizardPage)Activator.CreateInstance(typeof(UpdatingSoftware));
            CurrentPage.Title = "";
            ShellContext.Shell.Wizard.Navigate(CurrentPage);
            ShellContext.Navigation.NextButton.Hide();
            ShellContext.Navigation.PrevButton.Hide();
        }

        /// <summary>
        /// The function UpdateNavigationLabelswill set the text of the navigation if the function is being called
        /// </summary>        
        public void UpdateNavigationLabels()
        {

            string next = (PageIndex < Pages.Count - 1) ? Pages.ElementAt(PageIndex + 1).Title : ResourceUtil.GetExp(() => VelriLin.ServiceTool.Properties.Resources.ButtonNextFinishText);
            string prev = (PageIndex > 0) ? Pages.ElementAt(PageIndex - 1).Title : ResourceUtil.GetExp(() => VelriLin.ServiceTool.Properties.Resources.ButtonPrevDefaultText);

            // A label set on the entry wins over the resource default; a null or empty label falls
            // back to the default.
            NextButton.Text = !string.IsNullOrEmpty(CurrentNavPage.NextLabel) ? CurrentNavPage.NextLabel : ResourceUtil.GetExp(() => VelriLin.ServiceTool.Properties.Resources.NextButtonLabel);
            PrevButton.Text = !string.IsNullOrEmpty(CurrentNavPage.PreviousLabel) ? CurrentNavPage.PreviousLabel : ResourceUtil.GetExp(() => VelriLin.ServiceTool.Properties.Resources.PreviousButtonLabel);

            // FindResource throws when the key is not found, so a style name set on an entry must
            // exist in the shell's resources; a blank name uses TitlePosition.
            if (!string.IsNullOrWhiteSpace(CurrentNavPage.TitlePositionStyle))
                ShellContext.Shell.grdTitlePosition.Style = ShellContext.Shell.FindResource(CurrentNavPage.TitlePositionStyle) as Style;
            else
            {
                ShellContext.Shell.grdTitlePosition.Style = ShellContext.Shell.FindResource("TitlePosition") as Style;
            }

            // Same lookup for the buttons panel, with NavButtonsPanel as the default.
            if (!string.IsNullOrWhiteSpace(CurrentNavPage.NavButtonsPanelStyle))
                ShellContext.Shell.grdButtonsPanel.Style = ShellContext.Shell.FindResource(CurrentNavPage.NavButtonsPanelStyle) as Style;
            else
            {
                ShellContext.Shell.grdButtonsPanel.Style = ShellContext.Shell.FindResource("NavButtonsPanel") as Style;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the default name, but every caller in this class passes the
        /// name explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {

            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

    }
}
