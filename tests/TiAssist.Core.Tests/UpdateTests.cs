/*
 * Drives the box's firmware update paths against the shared box process. One test schedules an
 * update, polls its status up to the restart step, waits for the connection events the library
 * raises around the restart, and then reads the version. The other downloads a package over HTTP,
 * unpacks it and uploads its files. Both tests log in through LogIn with the initial password, so
 * a test that changes the password restores it in a finally block to keep later logins working.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class UpdateTests
    {
        private const string Mac = "00-25-F4-00-00-01";
        private const string NewPassword = "Neu-Passw0rt";
        /// <summary>
        /// Read once through ResourceUtil.GetExp and reused both for logging in and for restoring
        /// the password after the change.
        /// </summary>
        private static readonly string InitialPassword = ResourceUtil.GetExp(() => TiAssistCore.InitialPassword);

        private static VelrilinBox LogIn(string ip)
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), InitialPassword));
            return box;
        }

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("127.0.0.2")]
        public void SetsBoxUpdateAndComesBackOnItsVersion(string ip)
        {
            var box = LogIn(ip);
            // A ManualResetEvent stays set once signalled, so an event raised before WaitOne is
            // called is not missed.
            var lost = new ManualResetEvent(false);
            var established = new ManualResetEvent(false);
            box.ConnectionLost += (s, e) => lost.Set();
            box.ConnectionEstablished += (s, e) => established.Set();
            box.RefreshDownloadData();
            var offers = box.GetUpdateInfo();
            Assert.True(offers.Count > 1);
            // Each offer's IS_NEWER must agree with comparing FW_VERSION to FW_VERSION_CURRENT as
            // Version objects; for example, 4.2.12 against 4.2.9 compares 12 > 9 as numbers, where
            // a string comparison would say older.
            Assert.All(offers, o => Assert.Equal(new Version(o.FW_VERSION) > new Version(o.FW_VERSION_CURRENT), o.IS_NEWER));
            // Picks the highest newer version; First throws if no offer is newer.
            var update = offers.Where(o => o.IS_NEWER).OrderByDescending(o => new Version(o.FW_VERSION)).First();
            Assert.False(box.IsUpdateInstalling());

            Assert.True(box.SetUpdateForSpecifiedTime(update, null));
            Assert.True(box.IsUpdateInstalling());
            // Polled as the program does, until the box restarts (step 6).
            var steps = new List<long>();
            VelrilinBox.VelrilinUpdateResponse status;
            do
            {
                status = box.UpdateInstallingStatus();
                Assert.Equal(update.FW_VERSION, status.FW_VERSION);
                steps.Add(status.UPDATE_STATUS_STEP);
            } while (status.UPDATE_STATUS_STEP < 6 && steps.Count < 10);
            Assert.Equal(6, steps.Last());
            // More than one entry means the first poll had not already reported step 6.
            Assert.True(steps.Count > 1);

            // The box restarts; the library's connection check sees it go and logs in again.
            Assert.True(lost.WaitOne(20000));
            // Both waits are bounded, 20 s for the loss and 30 s for the re-login, so a box that
            // never comes back fails rather than blocking the run.
            Assert.True(established.WaitOne(30000));
            var all = box.GetAllUpdateInstallingStatus();
            Assert.True(all.Count > 1);
            Assert.Equal(status.UPDATE_ID, all[0].UPDATE_ID);
            // After the restart, the first entry of the full list reports step 4 for the same
            // UPDATE_ID, not the 6 seen while polling.
            Assert.Equal(4, all[0].UPDATE_STATUS_STEP);
            Assert.False(box.IsUpdateInstalling());
            // As UpdateWizardUpdateBoxPage then reads it (the info service wants a changed password).
            box.ChangePassword(InitialPassword, NewPassword);
            try
            {
                Assert.Equal(update.FW_VERSION, box.GetInfoServiceDetails());
            }
            finally
            {
                // Restores the initial password even when the version check fails, since every
                // LogIn here sends InitialPassword.
                box.ChangePassword(NewPassword, InitialPassword);
            }
        }

        // The manual path of UpdateWizardUpdateBoxPage: the package from the rollout host, unpacked
        // and uploaded file by file.
        [Fact]
        public void UploadsFirmwarePackageFromRolloutHost()
        {
            var box = LogIn("127.0.0.1");
            // A fresh GUID-named temporary directory keeps runs from colliding; the finally block
            // removes it with all its contents.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var archive = Path.Combine(dir, "firmware.zip");
            var name = Path.Combine(dir, "Firmware", "konnektor_update-v4.2.12-2d82af41576e3eabff0e181c_OPB");
            try
            {
                new WebClient().DownloadFile("http://rollout.example/tiassist/connector/updates/4212/firmware.zip", archive);
                ZipFile.ExtractToDirectory(archive, Path.Combine(dir, "Firmware"));
                // The archive is refused before its signature.
                Assert.False(box.UploadUpdate(name + ".zip").OK);
                Assert.True(box.UploadUpdate(name + ".sig").OK);
                // Once the signature is uploaded, the same archive is accepted.
                Assert.True(box.UploadUpdate(name + ".zip").OK);
                // The uploaded version then appears among the update offers.
                Assert.Contains(box.GetUpdateInfo(), o => o.FW_VERSION == "4.2.12");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
