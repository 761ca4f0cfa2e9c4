using System;
using System.Threading.Tasks;
using System.Windows;
using PdfSharp.Fonts;
using Squirrel;
using TiAssist.Core;
using TiAssist.Core.Utils;
using VelriLin.ServiceTool.Shell;
using VelriLin.ServiceTool.utils;

namespace VelriLin.ServiceTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // log4net reads its section from App.config.
            log4net.Config.XmlConfigurator.Configure();
            // The report PDF (ModalConnectorUpdateError) draws with Calibri.
            GlobalFontSettings.FontResolver = new WindowsFontResolver();
            base.OnStartup(e);
            new ShellWindow().Show();
        }

        /// <summary>
        /// Looks for a newer release at ProductUpdateUrl and applies it; the update page is shown
        /// while it is applied. A failed check is logged and the program goes on.
        /// </summary>
        public async Task CheckForUpdates()
        {
            try
            {
                string updateUrl = ResourceUtil.GetExp(() => TiAssistCore.ProductUpdateUrl);
                using (var manager = new UpdateManager(updateUrl))
                {
                    var info = await manager.CheckForUpdate();
                    if (info.ReleasesToApply.Count > 0)
                    {
                        ShellContext.Navigation.UpdateMode();
                        await manager.UpdateApp();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Update check failed", ex);
            }
        }
    }
}
