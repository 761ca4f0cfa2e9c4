/*
 * Checks settings calls on the logged-in V1 box: EPA timeout and context info, card terminal
 * service, log level, password expiry, VSDM receipt key, registration, update settings and card
 * terminal names. Most tests write a value and read it back to confirm the box stored it.
 */
using System;
using System.Linq;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class SettingsTests
    {
        [Fact]
        public void AppliesPostUpgradeSettingsAndReportsVersion()
        {
            var box = MaintenanceTests.LoggedInBox();
            var epa = box.GetTLSVerd();
            if (epa.FM_EPA_REQUEST_TIMEOUT < 60)
                epa.FM_EPA_REQUEST_TIMEOUT = 60;
            Assert.NotEmpty(epa.FM_EPA_DEFAULT_KONTEXT_INFO);
            epa.FM_EPA_DEFAULT_KONTEXT_INFO = string.Empty;
            // SetTLSVerd takes a TLS_VerdUpdateModel built from the read model, not the read model
            // itself.
            Assert.True(box.SetTLSVerd(new TLS_VerdUpdateModel(epa)).OK);
            var stored = box.GetTLSVerd();
            Assert.Equal(epa.FM_EPA_REQUEST_TIMEOUT, stored.FM_EPA_REQUEST_TIMEOUT);
            Assert.Equal(string.Empty, stored.FM_EPA_DEFAULT_KONTEXT_INFO);

            var terminals = box.GetCTService();
            terminals.CTM_KEEP_ALIVE_TRY_COUNT = 5;
            Assert.True(box.ChangeCTService(terminals));
            Assert.Equal(5, box.GetCTService().CTM_KEEP_ALIVE_TRY_COUNT);

            // A plain dotted version is accepted; the same version with a "-beta" suffix returns
            // false.
            Assert.True(box.SendInfoBackHomeAfterUpdate("4.2.12"));
            Assert.False(box.SendInfoBackHomeAfterUpdate("4.2.12-beta"));
            Assert.True(box.SendInfoBackHomeAfterFileSystemError());
            Assert.True(box.SendInfoBackHomeForExitScenario());
        }

        [Fact]
        public void SetsLogLevelAndPasswordExpiry()
        {
            var box = MaintenanceTests.LoggedInBox();

            // A default-constructed LogLevelModel is accepted.
            Assert.True(box.SetLogLevel(new LogLevelModel()).OK);
            Assert.True(box.SetPasswordExpireDays(90).OK);
        }

        [Fact]
        public void StoresVsdmConfigurationWithNewReceiptKey()
        {
            var box = MaintenanceTests.LoggedInBox();
            var key = box.NewReceiptKey();
            var config = box.GetVsdmConfiguration();
            // Single throws unless there is exactly one KEY_RECEIPT entry; the new key is written
            // there and must read back unchanged.
            config.KEY_RECEIPT.Single().KEY = key;

            Assert.True(box.SaveVsdmConfiguration(config));
            Assert.Equal(key, box.GetVsdmConfiguration().KEY_RECEIPT.Single().KEY);
        }

        [Fact]
        public void RegistersWithContractNumber()
        {
            var box = MaintenanceTests.LoggedInBox();
            var smcb = box.GetCards().rows.Single(card => card.TYPE == "SMC-B").ICCSN;

            // Ten digits pass; "12-345" makes the box answer with error 20011, thrown as a
            // VelrilinBoxException.
            Assert.False(box.Register("1234567890", smcb).KONNEKTOR_ERROR);
            var error = Assert.Throws<VelrilinBoxException>(() => box.Register("12-345", smcb));
            Assert.Equal("[20011] Prüfung der Vertragsnummer nicht erfolgreich!", error.Message);
        }

        [Fact]
        public void SwitchesOnUpdateCheck()
        {
            var box = MaintenanceTests.LoggedInBox();

            // The result of the first call is not asserted; AreDownloadSettingsSet confirms that
            // the settings took.
            box.SetUpdateSettings();
            Assert.True(box.AreDownloadSettingsSet());
            // Nothing left to change: NOP, and the library refreshes the download data.
            Assert.True(box.SetUpdateSettings());
            Assert.NotEmpty(box.GetUpdateInfo());
        }

        [Fact]
        public void FindsInvalidCardTerminalName()
        {
            var box = MaintenanceTests.LoggedInBox();
            Assert.False(box.AreKTNamesInvalid());
            var terminal = box.GetCardTerminals().rows.First();
            // Copies every field of the terminal but sets HOSTNAME to "KT_", so only the name
            // changes and AreKTNamesInvalid has to report it.
            var update = new CTUpdateModel { CTID = terminal.CTID, HOSTNAME = "KT_", ADMIN_USERNAME = terminal.ADMIN_USERNAME, ADMIN_PASSWORD = terminal.ADMIN_PASSWORD, IP_ADRESS = terminal.IP_ADRESS, TCP_PORT = terminal.TCP_PORT };

            box.SetTerminalAdminPassword(terminal.ADMIN_PASSWORD, update);
            Assert.True(box.AreKTNamesInvalid());

            // Restoring the original hostname has to make the check false again.
            update.HOSTNAME = terminal.HOSTNAME;
            box.SetTerminalAdminPassword(terminal.ADMIN_PASSWORD, update);
            Assert.False(box.AreKTNamesInvalid());
        }
    }
}
