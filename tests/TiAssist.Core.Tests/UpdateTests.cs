using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class UpdateTests
    {
        private const string Mac = "00-25-F4-00-00-01";

        private static VelrilinBox LogIn(string ip)
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), ResourceUtil.GetExp(() => TiAssistCore.InitialPassword)));
            return box;
        }

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("127.0.0.2")]
        public void SetsBoxUpdateAndFollowsItsSteps(string ip)
        {
            var box = LogIn(ip);
            box.RefreshDownloadData();
            var offers = box.GetUpdateInfo();
            Assert.True(offers.Count > 1);
            Assert.All(offers, o => Assert.Equal(new Version(o.FW_VERSION) > new Version(o.FW_VERSION_CURRENT), o.IS_NEWER));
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
            Assert.True(steps.Count > 1);

            var all = box.GetAllUpdateInstallingStatus();
            Assert.True(all.Count > 1);
            Assert.Equal(status.UPDATE_ID, all[0].UPDATE_ID);
            Assert.False(box.IsUpdateInstalling());
        }

        [Fact]
        public void UploadsSignatureAndArchive()
        {
            var box = LogIn("127.0.0.1");
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var name = Path.Combine(dir, "konnektor_update-v4.3.1-" + Guid.NewGuid().ToString("N") + "_OPB");
            File.WriteAllBytes(name + ".sig", new byte[] { 1, 2, 3 });
            File.WriteAllBytes(name + ".zip", new byte[] { 0x50, 0x4B, 3, 4 });
            try
            {
                // The archive is refused before its signature.
                Assert.False(box.UploadUpdate(name + ".zip").OK);
                Assert.True(box.UploadUpdate(name + ".sig").OK);
                Assert.True(box.UploadUpdate(name + ".zip").OK);
                Assert.Contains(box.GetUpdateInfo(), o => o.FW_VERSION == "4.3.1" && o.IS_NEWER);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
