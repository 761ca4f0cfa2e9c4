/*
 * Changes LAN/WAN and client-system settings on the V1 box, logged in through
 * MaintenanceTests.LoggedInBox, and checks what the box reports afterwards. ChangesLanWanSettings
 * saves routes and the internet mode, then calls ChangeDNS and UpdateInfrastructureSettings before
 * reading the results.
 */
using System.Collections.Generic;
using System.Linq;
using TiAssist.Core.Model;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class NetworkSettingsTests
    {
        [Fact]
        public void ChangesLanWanSettings()
        {
            var box = MaintenanceTests.LoggedInBox();
            var settings = box.GetLanWanSettings();
            // Preconditions: no intranet routes and a valid SIS VPN; the test fails if an earlier
            // run left a route behind.
            Assert.False(box.CheckIfIntranetSettingsExist());
            Assert.True(box.IsSISVpnValid());

            // After saving one route and mode SIS, the box has to report intranet settings present
            // and the SIS VPN as not valid.
            settings.ANLW_LEKTR_INTRANET_ROUTES = new List<ANLWLEKTRINTRANETROUTE> { new ANLWLEKTRINTRANETROUTE { SEGMENT = "10.10.0.0/16", HOP = "192.168.1.254" } };
            settings.ANLW_INTERNET_MODUS = "SIS";
            Assert.True(box.SaveLanWanSettings(settings).OK);
            Assert.True(box.ChangeDNS().OK);
            Assert.True(box.UpdateInfrastructureSettings().OK);
            Assert.True(box.CheckIfIntranetSettingsExist());
            Assert.False(box.IsSISVpnValid());

            // Back to no routes and no SIS for the other tests.
            settings.ANLW_LEKTR_INTRANET_ROUTES = new List<ANLWLEKTRINTRANETROUTE>();
            settings.ANLW_INTERNET_MODUS = "IAG";
            Assert.True(box.SaveLanWanSettings(settings).OK);
            Assert.False(box.CheckIfIntranetSettingsExist());
        }

        [Fact]
        public void ConnectsClientSystemsByPasswordOrCertificate()
        {
            var box = MaintenanceTests.LoggedInBox();
            // ANCL_CAUT_MODE is sent as an enum and read back as its name string.
            var input = new SaveClientSystemConnectionInput { ANCL_CAUT_MANDATORY = EnableEnum.ENABLE, ANCL_CAUT_MODE = AuthMode.PASSWORD, ANCL_TLS_MANDATORY = EnableEnum.ENABLE, ANCL_DVD_OPEN = EnableEnum.DISABLE };
            Assert.True(box.SaveClientSystemConnection(input).OK);
            Assert.Equal("PASSWORD", box.GetClientSystems().ANCL_CAUT_MODE);

            input.ANCL_CAUT_MODE = AuthMode.CERTIFICATE;
            Assert.True(box.SaveClientSystemConnection(input).OK);
            Assert.Equal("CERTIFICATE", box.GetClientSystems().ANCL_CAUT_MODE);
            // The return value is not used; the certificate has to show up in
            // GetClientCertificates under the same CS_ID.
            box.GenerateAndDownloadClientCertificate("CS_Praxis");
            Assert.Contains(box.GetClientCertificates(), c => c.CS_ID == "CS_Praxis");
        }
    }
}
