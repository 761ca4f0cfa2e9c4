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

        [Fact]
        public void ReadsFirmwareVersion()
        {
            var box = new VelrilinBox(Mac, "127.0.0.1");
            Assert.True(box.Login(User, InitialPassword));

            // The info service redirects while the initial password is set (the program changes
            // it right after login), so the version reads as empty until then.
            Assert.Equal("", box.GetInfoServiceDetails());
            box.ChangePassword(InitialPassword, NewPassword);
            try
            {
                // The box's version changes with an update (UpdateTests), so both reads are compared.
                var firmware = box.GetInfoServiceDetails();
                Assert.Matches(@"^\d+\.\d+\.\d+$", firmware);
                Assert.Equal(firmware, box.GetConnectorInformationModelFW());
            }
            finally
            {
                box.ChangePassword(NewPassword, InitialPassword);
            }
        }
    }
}
