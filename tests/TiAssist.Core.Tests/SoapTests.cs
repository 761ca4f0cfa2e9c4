/*
 * Exercises the box's SOAP card and PIN services against the process that the shared collection
 * fixture starts. Every test first goes through Connect, which logs in, switches to the client
 * certificate and sets the default context in that order, so later calls run under that context.
 * Card narrows GetSIMCards by type and asserts exactly one match, so a second card of that type
 * fails the test. The PIN test walks a fixed sequence in which each call depends on the card state
 * the previous call left. The unknown-handle checks record which calls answer with null and which
 * throw a SoapException.
 */
using System;
using System.Text;
using System.Web.Services.Protocols;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Schema.CardService;
using TiAssist.Core.Schema.SystemInformationService;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    /// <summary>
    /// Joining this collection makes these tests share one box process with the other classes in it
    /// and run one after another, which matters because the calls here change card state on that
    /// shared process.
    /// </summary>
    [Collection(StandInCollection.Name)]
    public class SoapTests
    {
        /// <summary>
        /// Passed with each IP to the VelrilinBox constructor; UpdateTests uses the same value.
        /// </summary>
        private const string Mac = "00-25-F4-00-00-01";
        /// <summary>
        /// A handle that no card returned by the box carries; the unknown-card test expects it
        /// echoed in the fault message.
        /// </summary>
        private const string UnknownHandle = "unbekannt";

        /// <summary>Logs in, loads the box's client certificate and sets the default context.</summary>
        private static VelrilinBox Connect(string ip)
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), ResourceUtil.GetExp(() => TiAssistCore.InitialPassword)));
            box.UseAuthenticationCertificate();
            box.SetContext(InfoModel.DEFAULT_MANDANT.ID, InfoModel.DEFAULT_CLIENTSYSTEM.ID, InfoModel.DEFAULT_ARBEITSPLATZ.ID);
            return box;
        }

        private static CardInfoType Card(VelrilinBox box, CardTypeType type)
        {
            return Assert.Single(box.FilterSIMCardsByType(box.GetSIMCards().Cards, type));
        }

        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("127.0.0.2")]
        public void GetsCardsByTypeWithClientCertificate(string ip)
        {
            var box = Connect(ip);

            var cards = box.GetSIMCards().Cards;
            var smcb = Assert.Single(box.FilterSIMCardsByType(cards, CardTypeType.SMCB));
            var egk = Assert.Single(box.FilterSIMCardsByType(cards, CardTypeType.EGK));
            Assert.Equal("80276883110000118001", smcb.Iccsn);
            Assert.Equal("KT_02", egk.CtId);
            // Distinct handles show the filter returned two different cards rather than the same
            // card twice.
            Assert.NotEqual(smcb.CardHandle, egk.CardHandle);

            // The certificate belongs to the default client system; another one gets no cards.
            box.SetContext(InfoModel.DEFAULT_MANDANT.ID, "CS_Fremd", InfoModel.DEFAULT_ARBEITSPLATZ.ID);
            // A context the certificate does not cover makes GetSIMCards return null rather than
            // throw.
            Assert.Null(box.GetSIMCards());
        }

        [Fact]
        public void ChangesVerifiesAndUnblocksPins()
        {
            var box = Connect("127.0.0.1");
            var smcb = Card(box, CardTypeType.SMCB).CardHandle;
            var egk = Card(box, CardTypeType.EGK).CardHandle;

            // The SMC-B's transport PIN is changed before it can be verified.
            Assert.Equal(PinStatusEnum.TRANSPORT_PIN, box.GetCardPinStatus(smcb).PinStatus);
            // Verify alone does not leave the transport state; only after SendCardPinChange does
            // the second verify return OK and the status turn VERIFIED.
            Assert.Equal(PinResultEnum.TRANSPORT_PIN, box.SendCardPinVerify(smcb).PinResult);
            Assert.Equal(PinResultEnum.OK, box.SendCardPinChange(smcb).PinResult);
            Assert.Equal(PinResultEnum.OK, box.SendCardPinVerify(smcb).PinResult);
            Assert.Equal(PinStatusEnum.VERIFIED, box.GetCardPinStatus(smcb).PinStatus);

            // The eGK's blocked PIN is unblocked with all tries back.
            Assert.Equal(PinStatusEnum.BLOCKED, box.GetCardPinStatus(egk).PinStatus);
            // Verifying a blocked PIN does not throw; it returns WASBLOCKED.
            Assert.Equal(PinResultEnum.WASBLOCKED, box.SendCardPinVerify(egk).PinResult);
            Assert.Equal(3, box.SendCardPinUnblock(egk).LeftTries);
            Assert.Equal(PinStatusEnum.VERIFIABLE, box.GetCardPinStatus(egk).PinStatus);
        }

        [Fact]
        public void PinCallsOnUnknownCard()
        {
            var box = Connect("127.0.0.1");

            Assert.Null(box.GetCardPinStatus(UnknownHandle));
            // SendCardPinVerify is the only PIN call here that throws for the unknown handle; the
            // other three return null.
            var fault = Assert.Throws<SoapException>(() => box.SendCardPinVerify(UnknownHandle));
            Assert.Contains(UnknownHandle, fault.Message);
            Assert.Null(box.SendCardPinUnblock(UnknownHandle));
            Assert.Null(box.SendCardPinChange(UnknownHandle));
        }

        [Fact]
        public void ReadsInsuranceDataOfEgk()
        {
            var box = Connect("127.0.0.1");
            var smcb = Card(box, CardTypeType.SMCB);
            var egk = Card(box, CardTypeType.EGK);

            // ReadVsd takes the eGK handle to read together with the SMC-B handle, so both cards
            // from Card are needed.
            var vsd = box.ReadVsd(box.Context, egk.CardHandle, smcb.CardHandle);
            // The personal data arrives Base64-encoded and compressed; decoding, decompressing and
            // reading it as UTF-8 yields text that must contain the card's Kvnr.
            var personal = Encoding.UTF8.GetString(CompressionUtil.Decompress(Convert.FromBase64String(vsd.PersoenlicheVersichertendaten)));
            Assert.Contains(egk.Kvnr, personal);
            Assert.Equal("0", vsd.VSD_Status.Status);
            Assert.NotNull(vsd.Pruefungsnachweis);

            // An unknown eGK handle makes ReadVsd throw even with a valid SMC-B handle.
            Assert.Throws<SoapException>(() => box.ReadVsd(box.Context, UnknownHandle, smcb.CardHandle));
        }
    }
}
