/*
 * Pairs one card terminal with the box's information model. The pair button loads the model and
 * asks for confirmation when more than one workplace other than "Konnektor" exists. It then makes
 * sure the terminal is listed with slots 1 to 4 and links it to every workplace and every entry in
 * MANDANTEN. Finally it saves the model and swaps the button for a finished notice. Any exception
 * is logged and leaves the button in place.
 */
using VelriLin.ServiceTool.Modal.Content;
using VelriLin.ServiceTool.Shell;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TiAssist.Core.Model;
using TiAssist.Core.Utils;

namespace VelriLin.ServiceTool.Controls
{
    public partial class InfoModelCT : UserControl
    {
        CardTerminalModel innerCT;

        public InfoModelCT(CardTerminalModel CT)
        {
            InitializeComponent();

            this.innerCT = CT;

            lblName.Content = innerCT.HOSTNAME;
        }

        private void btnPair_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Das zu self InfoModelManipulieren
                InfoModel infomodel = ShellContext.VelrilinBoxInstance.GetInformationModel();

                // The count leaves out "Konnektor", but the linking loop below still runs over all
                // workplaces, including it.
                var workplaces = infomodel.ARBEITSPLAETZE.Where(x => x.ID != "Konnektor").ToList();

                if (workplaces.Count > 1)
                {
                    ModalYesNo modal = new ModalYesNo(Properties.Resources.InfoModalConfimMessage);

                    var result = modal.ShowDialog();

                    // Declining stops before anything is changed or saved.
                    if (!result.Value) return;
                }

                // Zuerst in den InfoModel die KT als Kartenleser überprüfen, wenn nicht enthalten, dann in adden
                var terminalInModel = infomodel.KARTENTERMINALS.Where(x => x.ID == innerCT.CTID).FirstOrDefault();
                if (terminalInModel != null)
                {

                    // Adds whichever of slots 1 to 4 are missing and keeps the existing ones; for
                    // example, a list of 1 and 3 becomes 1, 3, 2, 4.
                    for (int cnt = 1; cnt < 5; cnt++)
                    {
                        if (!terminalInModel.SLOT_LIST.Contains(cnt))
                        {
                            terminalInModel.SLOT_LIST.Add(cnt);
                        }
                    }
                }
                else
                {
                    KARTENTERMINAL newTerminal = new KARTENTERMINAL();
                    newTerminal.ID = innerCT.CTID;
                    newTerminal.PHYSICAL = true;
                    newTerminal.SLOT_LIST = new System.Collections.Generic.List<int>();
                    newTerminal.SLOT_LIST.Add(1);
                    newTerminal.SLOT_LIST.Add(2);
                    newTerminal.SLOT_LIST.Add(3);
                    newTerminal.SLOT_LIST.Add(4);
                    infomodel.KARTENTERMINALS.Add(newTerminal);
                }
                // Zusätzlich eine Verbindung von KT-ARBEITSPLATZ-MANDANT hertellen

                // ARBEITSPLATZ 2 KT

                foreach (var ARBEITSPLATZ in infomodel.ARBEITSPLAETZE)
                {
                    // A link is added only when none exists for this pair, so pairing twice leaves
                    // no duplicates; the MANDANTEN links below follow the same rule.
                    var check = infomodel.KT2AP.Where(x => x.ID_L == ARBEITSPLATZ.ID && x.ID_R == innerCT.CTID).ToList();
                    if (check.Count == 0)
                    {
                        KT2AP relationAP = new KT2AP();
                        relationAP.ID_L = ARBEITSPLATZ.ID;
                        relationAP.ID_R = innerCT.CTID;

                        infomodel.KT2AP.Add(relationAP);
                    }
                }

                // MANDANT 2 KT

                foreach (var Mandant in infomodel.MANDANTEN)
                {
                    var check = infomodel.KT2M.Where(x => x.ID_L == Mandant.ID && x.ID_R == innerCT.CTID).ToList();
                    if (check.Count == 0)
                    {
                        KT2M relationKT = new KT2M();
                        relationKT.ID_L = Mandant.ID;
                        relationKT.ID_R = innerCT.CTID;

                        infomodel.KT2M.Add(relationKT);
                    }
                }


                // Saved in one call after all changes; an exception earlier skips the save.
                ShellContext.VelrilinBoxInstance.SaveInformationModell(infomodel);

                stkFinished.Visibility = System.Windows.Visibility.Visible;
                btnPair.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
