using System.Linq;
using System.Threading;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class RebootTests
    {
        private const string Mac = "00-25-F4-00-00-01";

        // The library checks the connection 10 s after login and every 10 s after that; the
        // stand-in stays down 12 s, so the first check fails and the second one logs in again.
        [Fact]
        public void RebootedBoxesComeBackAndLogInAgain()
        {
            var boxes = new[] { "127.0.0.1", "127.0.0.2" }.Select(ip => new VelrilinBox(Mac, ip)).ToList();
            var lost = boxes.Select(b => new ManualResetEvent(false)).ToList();
            var established = boxes.Select(b => new ManualResetEvent(false)).ToList();
            for (int i = 0; i < boxes.Count; i++)
            {
                var index = i;
                boxes[i].ConnectionLost += (s, e) => lost[index].Set();
                boxes[i].ConnectionEstablished += (s, e) => established[index].Set();
                Assert.True(boxes[i].Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), ResourceUtil.GetExp(() => TiAssistCore.InitialPassword)));
                Assert.True(boxes[i].Reboot());
            }

            Assert.All(lost, e => Assert.True(e.WaitOne(20000)));
            Assert.All(established, e => Assert.True(e.WaitOne(30000)));
            // The new session works: V1 with the JSESSIONID of a new Init, V2 with a new X-TOKEN.
            Assert.All(boxes, b => Assert.NotNull(b.GetInformationModel()));
        }
    }
}
