/*
 * Exercises the card-terminal calls of VelrilinBox in the StandInCollection, whose classes xUnit
 * does not run in parallel. Each test logs in with the resx default user and initial password,
 * reads the terminal list, changes a terminal and reads it back to see the change stored. The box
 * keeps its state between tests, so terminals are chosen by state (not yet paired, ACTIV,
 * connected with a newer update) rather than by fixed IDs.
 */
using System.Collections.Generic;
using System.Linq;
using TiAssist.Core.Connector;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    [Collection(StandInCollection.Name)]
    public class CardTerminalTests
    {
        private const string Mac = "00-25-F4-00-00-01";

        /// <summary>
        /// Creates the box object for the fixed MAC and the given address and asserts the login, so
        /// every test starts logged in.
        /// </summary>
        private static VelrilinBox LogIn(string ip)
        {
            var box = new VelrilinBox(Mac, ip);
            Assert.True(box.Login(ResourceUtil.GetExp(() => TiAssistCore.DefaultUserName), ResourceUtil.GetExp(() => TiAssistCore.InitialPassword)));
            return box;
        }

        private static CardTerminalModel Terminal(VelrilinBox box, string ctid)
        {
            // Single throws if the CTID is missing or listed twice, so each re-read also checks
            // that the terminal appears exactly once.
            return box.GetCardTerminals().rows.Single(t => t.CTID == ctid);
        }

        [Theory]
        [InlineData("127.0.0.1")]
        public void PairsCardTerminal(string ip)
        {
            var box = LogIn(ip);
            var terminals = box.GetCardTerminals().rows;
            Assert.True(terminals.Count > 1);
            // Takes a terminal that is neither ACTIV nor ASSIGNED so pairing starts from the
            // beginning; First throws if none is left.
            var terminal = terminals.First(t => t.CORRELATION != "ACTIV" && t.CORRELATION != "ASSIGNED");
            // The box's "* noch nicht bekannt *" reads as no used slots.
            Assert.Empty(terminal.SLOTS_USED);

            // Order matters: correlate to ASSIGNED, start pairing to get an ACTION_ID, then finish
            // with that pairing result; the state reads ACTIV only after the last step.
            Assert.True(box.CorrelateCardTerminal(terminal.CTID, "ASSIGNED").OK);
            Assert.Equal("ASSIGNED", Terminal(box, terminal.CTID).CORRELATION);
            var pairing = box.PairCardTerminal(terminal.CTID);
            Assert.True(pairing.OK);
            Assert.NotEmpty(pairing.ACTION_ID);
            Assert.True(box.PairCardTerminalFinishing(terminal.CTID, pairing).OK);
            Assert.Equal("ACTIV", Terminal(box, terminal.CTID).CORRELATION);
        }

        [Fact]
        public void UnknownTerminalGivesBoxError()
        {
            var box = LogIn("127.0.0.2");

            var error = Assert.Throws<VelrilinBoxException>(() => box.CorrelateCardTerminal("CT_ID_9999", "ASSIGNED"));
            // The message is the box's error trace formatted as "[code] msg", as RuleTests checks.
            Assert.Equal("[20410] Kartenterminal CT_ID_9999 ist nicht bekannt", error.Message);
        }

        [Theory]
        [InlineData("127.0.0.1")]
        public void AssignsTerminalToAllWorkplacesAndMandanten(string ip)
        {
            var box = LogIn(ip);
            // First throws if no terminal is ACTIV at this point.
            var ctid = box.GetCardTerminals().rows.First(t => t.CORRELATION == "ACTIV").CTID;

            // What InfoModelCT.btnPair_Click adds.
            var model = box.GetInformationModel();
            Assert.True(model.ARBEITSPLAETZE.Count > 1);
            // Each addition is guarded by an existence check, so saving again adds no duplicate
            // terminal, KT2AP or KT2M entries; ToList fixes the filtered set before the loop adds
            // to the lists the filter reads.
            if (!model.KARTENTERMINALS.Any(k => k.ID == ctid))
                model.KARTENTERMINALS.Add(new KARTENTERMINAL { ID = ctid, PHYSICAL = true, SLOT_LIST = new List<int> { 1, 2, 3, 4 } });
            foreach (var workplace in model.ARBEITSPLAETZE.Where(a => !model.KT2AP.Any(x => x.ID_L == a.ID && x.ID_R == ctid)).ToList())
                model.KT2AP.Add(new KT2AP { ID_L = workplace.ID, ID_R = ctid });
            foreach (var mandant in model.MANDANTEN.Where(m => !model.KT2M.Any(x => x.ID_L == m.ID && x.ID_R == ctid)).ToList())
                model.KT2M.Add(new KT2M { ID_L = mandant.ID, ID_R = ctid });
            Assert.True(box.SaveInformationModell(model));

            var saved = box.GetInformationModel();
            Assert.Contains(saved.KARTENTERMINALS, k => k.ID == ctid);
            Assert.All(saved.ARBEITSPLAETZE, a => Assert.Contains(saved.KT2AP, x => x.ID_L == a.ID && x.ID_R == ctid));
            Assert.All(saved.MANDANTEN, m => Assert.Contains(saved.KT2M, x => x.ID_L == m.ID && x.ID_R == ctid));
        }

        [Theory]
        [InlineData("127.0.0.1")]
        public void UpdatesCardTerminalFirmware(string ip)
        {
            var box = LogIn(ip);
            // The program reads the same endpoint once as a single object.
            Assert.NotNull(box.GetCardUpdateInfo());
            // CONNECTED is compared against "ja" after ToLower, so its case does not matter.
            var connected = box.GetCardTerminals().rows.Where(t => t.CONNECTED.ToLower() == "ja").Select(t => t.CTID).ToList();
            var update = box.GetCardTerminalUpdateInfo().rows.First(u => u.IS_NEWER && connected.Contains(u.CTID));

            // A changed PRODUCTINFORMATION__INFODATE after RefreshCTData shows that the refresh
            // reached the terminal's data.
            var infoDate = Terminal(box, update.CTID).PRODUCTINFORMATION__INFODATE;
            box.RefreshCTData(update.CTID);
            Assert.NotEqual(infoDate, Terminal(box, update.CTID).PRODUCTINFORMATION__INFODATE);

            var terminal = Terminal(box, update.CTID);
            box.SetTerminalAdminPassword("Kt-Admin1", new CTUpdateModel
            {
                ADMIN_PASSWORD = "Kt-Admin1",
                ADMIN_USERNAME = "admin",
                CTID = terminal.CTID,
                HOSTNAME = terminal.HOSTNAME,
                IP_ADRESS = terminal.IP_ADRESS,
                TCP_PORT = terminal.TCP_PORT
            });
            Assert.Equal("Kt-Admin1", Terminal(box, update.CTID).ADMIN_PASSWORD);

            // Polled as CardTerminalUpdateDetailUI does: rows of this terminal newer than before.
            var before = box.GetAllUpdateInstallingStatus().Where(s => s.ADDITIONAL_INFO.Contains(update.CTID)).Select(s => s.UPDATE_ID).DefaultIfEmpty(-1).Max();
            update.check = 1;
            Assert.True(box.SetUpdateForSpecifiedTime(null, update));
            long step = 0;
            // Stops at step 6 or after 10 reads, whichever comes first; the assertion below fails
            // if step 6 was never reached, and First throws if no new row exists yet.
            for (int polls = 0; step < 6 && polls < 10; polls++)
            {
                step = box.GetAllUpdateInstallingStatus()
                    .First(s => s.SHORTNAME == update.SHORTNAME && s.ADDITIONAL_INFO.Contains(update.CTID) && s.UPDATE_ID > before)
                    .UPDATE_STATUS_STEP;
            }
            Assert.Equal(6, step);
            // Past its restart step the terminal runs the new firmware.
            Assert.Equal(update.FW_VERSION, Terminal(box, update.CTID).PRODUCTINFORMATION__VERSION);
        }
    }
}
