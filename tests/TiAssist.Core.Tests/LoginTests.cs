using System;
using System.Net;
using TiAssist.Core.Connector;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class LoginTests
    {
        private const string Mac = "00-25-F4-00-00-01";
        private const string NewPassword = "Neu-Passw0rt";
        private static readonly string User = ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName);
        private static readonly string InitialPassword = ResourceUtil.GetExp(() => TiAssistCore.InitialPassword);

        [Theory]
        [InlineData("127.0.0.1", 1)]
        [InlineData("127.0.0.2", 2)]
        public void LogsInToV1AndV2Box(string ip, int mainVersion)
        {
            var box = new VelrilinBox(Mac, ip);

            // MainVersion is known right after construction, before any login.
            Assert.Equal(mainVersion, box.MainVersion);
            Assert.True(box.Login(User, InitialPassword));
            Assert.True(box.IsLoggedin);
            // True here because the login used the resx initial password.
            Assert.True(box.IsLoggedinWithDefaultCredentials);

            // The box's own certificate counts for its address only; a server reached by name has
            // to show a valid one.
            var byName = Assert.Throws<WebException>(() => WebRequest.Create("https://localhost" + TiAssistCore.VelrilinPort + TiAssistCore.InitUriSuffix).GetResponse());
            Assert.Equal(WebExceptionStatus.TrustFailure, byName.Status);
        }

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("127.0.0.2")]
        public void WrongPasswordGivesFalse(string ip)
        {
            var box = new VelrilinBox(Mac, ip);

            // A wrong password returns false rather than throwing.
            Assert.False(box.Login(User, "Falsch-1"));
            Assert.False(box.IsLoggedin);
            // Nothing to stop for a box that never logged in.
            box.Dispose();
        }

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("127.0.0.2")]
        public void ChangesInitialPassword(string ip)
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(User, InitialPassword));
            // Stays true as long as the initial password is set.
            Assert.True(box.NeedsChangePassword());

            // Assert.Throws requires exactly Exception, not a subclass, for a wrong old password.
            Assert.Throws<Exception>(() => box.ChangePassword("Falsch-1", NewPassword));
            box.ChangePassword(InitialPassword, NewPassword);
            Assert.False(box.NeedsChangePassword());

            // A fresh object shows that the new password is stored on the box, not only in the
            // first object's session.
            var again = new VelrilinBox(Mac, ip);
            Assert.False(again.Login(User, InitialPassword));
            Assert.True(again.Login(User, NewPassword));

            // Back to the initial password, which the other tests log in with.
            again.ChangePassword(NewPassword, InitialPassword);
            Assert.True(again.NeedsChangePassword());
        }
    }
}
