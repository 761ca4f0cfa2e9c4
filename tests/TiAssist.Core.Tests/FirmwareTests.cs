using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class FirmwareTests
    {
        private const string Mac = "00-25-F4-00-00-01";
        private const string NewPassword = "Neu-Passw0rt";
        private static readonly string User = ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName);
        private static readonly string InitialPassword = ResourceUtil.GetExp(() => TiAssistCore.InitialPassword);

        [Theory]
        [InlineData("127.0.0.1", "3.5.2")]
        public void ReadsFirmwareVersion(string ip, string firmware)
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(User, InitialPassword));

            // The info service redirects while the initial password is set (the program changes
            // it right after login), so the version reads as empty until then.
            Assert.Equal("", box.GetInfoServiceDetails());
            box.ChangePassword(InitialPassword, NewPassword);
            try
            {
                Assert.Equal(firmware, box.GetInfoServiceDetails());
                Assert.Equal(firmware, box.GetConnectorInformationModelFW());
            }
            finally
            {
                box.ChangePassword(NewPassword, InitialPassword);
            }
        }
    }
}
