/*
 * Checks maintenance calls on a logged-in box: switching management online and offline, uploading
 * trust lists, setting the clock, turning a VPN network on, and exporting a configuration backup.
 * Tests that change box state set it back so the other classes in the collection find the starting
 * state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class MaintenanceTests
    {
        private const string Mac = "00-25-F4-00-00-01";

        /// <summary>A box object logged in with the default user and the initial password.</summary>
        internal static VelrilinBox LoggedInBox(string ip = "127.0.0.1")
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), ResourceUtil.GetExp(() => TiAssistCore.InitialPassword)));
            return box;
        }

        [Fact]
        public void RefreshesTrustListsAndClockWhileOffline()
        {
            var box = LoggedInBox();
            // The uploads and the clock sync below run with management offline.
            Assert.Equal("Gespeichert: MGM_LU_ONLINE", box.SetManagementOnline(VelrilinStates.DISABLE).MESSAGE);

            Assert.True(box.UploadTSL(ResourceUtil.GetExp(() => TiAssistCore.TslFileSourceProduction)).OK);
            Assert.True(box.UploadCRL(ResourceUtil.GetExp(() => TiAssistCore.CrlFileSourceProduction)).OK);
            // A CRL file sent as a TSL is refused with OK false rather than an exception.
            Assert.False(box.UploadTSL(ResourceUtil.GetExp(() => TiAssistCore.CrlFileSourceProduction)).OK);

            var clock = box.SyncClock();
            Assert.True(clock.OK, clock.MESSAGE);
            // The last 19 characters of MESSAGE, the length of dd.MM.yyyy HH:mm:ss, hold the time
            // that was set; it must lie within a minute of UTC now.
            var set = DateTime.ParseExact(clock.MESSAGE.Substring(clock.MESSAGE.Length - 19), "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(set, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

            Assert.Equal("Gespeichert: MGM_LU_ONLINE", box.SetManagementOnline(VelrilinStates.ENABLE).MESSAGE);
            // Enabling again when already enabled reports NOP.
            Assert.True(box.SetManagementOnline(VelrilinStates.ENABLE).NOP);
        }

        [Fact]
        public void SwitchingOnlineNeedsLogin()
        {
            // A box that never logged in returns a result with OK false and a message instead of
            // throwing.
            var result = new VelrilinBox(Mac, "127.0.0.1").SetManagementOnline(VelrilinStates.ENABLE);

            Assert.False(result.OK);
            Assert.Equal("Must login first", result.MESSAGE);
        }

        [Fact]
        public void ActivatesSnkVpn()
        {
            var box = LoggedInBox();
            // Requires snk to be off at the start; the test fails if an earlier run left it on.
            Assert.False(box.GetSNKActiveModels().Single(m => m.ID == "snk").ACTIVE);

            var model = box.GetVPNModel();
            // Only the snk entry of the fetched model is changed, and the whole model is sent
            // back.
            model.ANLW_AKTIVE_BESTANDSNETZE.Single(m => m.ID == "snk").ACTIVE = true;
            Assert.True(box.SetVPNState(model).OK);

            var networks = box.GetSNKActiveModels();
            Assert.True(networks.Single(m => m.ID == "snk").ACTIVE);
            // kzv staying off shows that only the chosen network changed.
            Assert.False(networks.Single(m => m.ID == "kzv").ACTIVE);

            // Off again for the other tests.
            model.ANLW_AKTIVE_BESTANDSNETZE.Single(m => m.ID == "snk").ACTIVE = false;
            Assert.True(box.SetVPNState(model).OK);
        }

        [Fact]
        public void DownloadsConfigurationBackupWithSmcb()
        {
            var box = LoggedInBox();
            var cards = box.GetCards().rows;
            var smcb = cards.Single(card => card.TYPE == "SMC-B");
            // Exactly two cards, one of them the SMC-B, whose ICCSN is also the only one GetSMB
            // returns.
            Assert.Equal(2, cards.Count);
            Assert.Equal(new[] { smcb.ICCSN }, box.GetSMB());

            // PrepareDownloadCFG returns a dictionary holding a "token" for the download and a
            // "password".
            var prepared = box.PrepareDownloadCFG(smcb.ICCSN);
            Assert.False(string.IsNullOrEmpty(prepared["password"]));
            var export = new MemoryStream();
            using (var stream = box.GenerateAndDownloadP7E(prepared["token"]))
                stream.CopyTo(export);
            Assert.True(export.Length > 32);

            // A token serves once.
            Assert.Throws<VelrilinBoxException>(() => box.GenerateAndDownloadP7E(prepared["token"]));
        }
    }
}
