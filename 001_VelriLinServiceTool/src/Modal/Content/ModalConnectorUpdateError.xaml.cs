/*
 * Shows a notice listing which connector conditions currently block an upgrade, and can export the
 * same notice as a PDF. The constructor receives one flag per condition and uses each to show or
 * collapse the matching text block. It also keeps the flags in fields, so the PDF contains the
 * same sections the dialog shows. CreatePDFReport flattens the intro and each enabled section into
 * one list of lines, records which indexes are headings, and draws the lines one by one through
 * LayoutHelper. LayoutHelper hands out Y positions and starts a new A4 page with logo and address
 * footer whenever the next line would pass the bottom limit.
 */
namespace VelriLin.ServiceTool.Modal.Content
{
    using VelriLin.ServiceTool.Modal.Base;
    using Microsoft.Win32;
    using PdfSharp;
    using PdfSharp.Drawing;
    using PdfSharp.Drawing.Layout;
    using PdfSharp.Pdf;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ModalConnectorUpdateError.xaml
    /// </summary>
    public partial class ModalConnectorUpdateError : ModalPage
    {
        /// <summary>
        /// Copies of the constructor flags; CreatePDFReport reads them to decide which sections
        /// enter the report, always in the order routing, DHCP, TLS, terminal name, SIS.
        /// </summary>
        private bool showRoutingError;
        private bool showDhcpError;
        private bool showTLSError;
        private bool showKTError;
        private bool showSISVpnError;
        public ModalConnectorUpdateError(bool showRouting, bool showDHCP, bool showTLS, bool showKT, bool showSISVpn)
        {
            WindowTitle = "Hinweis";
            this.InitializeComponent();
            // Each flag controls one text block; Collapsed removes the block from layout entirely,
            // so the remaining blocks close up instead of leaving gaps.
            if (showRouting)
                txtRouting.Visibility = Visibility.Visible;
            else
                txtRouting.Visibility = Visibility.Collapsed;
            if (showDHCP)
                txtDHCP.Visibility = Visibility.Visible;
            else
                txtDHCP.Visibility = Visibility.Collapsed;
            if (showTLS)
                txtTLS.Visibility = Visibility.Visible;
            else
                txtTLS.Visibility = Visibility.Collapsed;
            if (showKT)
                txtKtName.Visibility = Visibility.Visible;
            else
                txtKtName.Visibility = Visibility.Collapsed;


            if (showSISVpn)
                txtSISVpn.Visibility = Visibility.Visible;
            else
                txtSISVpn.Visibility = Visibility.Collapsed;

            showRoutingError = showRouting;
            showDhcpError = showDHCP;
            showTLSError = showTLS;
            showKTError = showKT;
            showSISVpnError = showSISVpn;
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Click handler for the save button; it builds the report and shows the save dialog, while
        /// this page stays open.
        /// </summary>
        private void SavePdf(object sender, RoutedEventArgs e)
        {
            CreatePDFReport();
        }

        /// <summary>
        /// Hands out vertical positions for lines in a PdfDocument and opens pages on demand; Gfx
        /// and Page stay unset until the first GetLinePosition call, because the constructor
        /// creates no page.
        /// </summary>
        public class LayoutHelper
        {
            private readonly PdfDocument _document;
            private readonly XUnit _topPosition;
            private readonly XUnit _bottomMargin;
            private XUnit _currentPosition;

            #region Constructors
            public LayoutHelper(PdfDocument document, XUnit topPosition, XUnit bottomMargin)
            {
                _document = document;
                _topPosition = topPosition;
                _bottomMargin = bottomMargin;
                // Starting 10000 points beyond the bottom limit makes the first GetLinePosition
                // call fail its fit test, so the first page is created on first use.
                _currentPosition = bottomMargin + 10000.0; //factor to force create new page
            }
            #endregion

            #region Methods
            public XUnit GetLinePosition(XUnit requestedHeight)
            {
                // -1 means no separate required height, so the fit test falls back to the
                // requested height.
                return GetLinePosition(requestedHeight, -1);
            }

            /// <summary>
            /// Gets the bottom most Y position of the last layout element, made aware of margins and added spacing
            /// </summary>
            /// <param name="requestedHeight"></param>
            /// <param name="requiredHeight">Required space at the bottom</param>
            /// <returns></returns>
            public XUnit GetLinePosition(XUnit requestedHeight, XUnit requiredHeight)
            {
                // requiredHeight can exceed what is actually advanced: it reserves room for
                // content that must follow on the same page, while only requestedHeight is added
                // to the running position.
                var height = requiredHeight == -1 ? requestedHeight : requiredHeight;

                // The limit is an absolute Y value measured from the page top (27.2 cm in
                // CreatePDFReport); a line that would cross it is placed at the top of a fresh
                // page instead.
                if (_currentPosition + height > _bottomMargin)
                    CreatePage();

                // The position before advancing is returned, i.e. the top edge of the line just
                // granted.
                var result = _currentPosition;
                _currentPosition += requestedHeight;
                return result;
            }

            public XGraphics Gfx { get; private set; }
            public PdfPage Page { get; private set; }

            /// <summary>
            /// Appends an A4 page, replaces Gfx with graphics for that page, resets the position to
            /// the top offset, and draws the logo and address block, so every page made here
            /// carries both.
            /// </summary>
            private void CreatePage()
            {
                Page = _document.AddPage();
                Page.Size = PageSize.A4;
                Gfx = XGraphics.FromPdfPage(Page);

                _currentPosition = _topPosition;

                var ms = new MemoryStream();
                // The logo resource is encoded to PNG in memory so that XImage can read it back
                // from a stream.
                VelriLin.ServiceTool.Properties.Resources.valvivex_large_logo_for_Report.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                XImage img = XImage.FromStream(ms);
                // The 142×78-point logo sits 2.5 cm plus 150 points in from the right edge and 15
                // points from the top.
                Gfx.DrawImage(img, Page.Width - XUnit.FromCentimeter(2.5) - 150, 15, 142, 78);

                XTextFormatter txtFormatter = new XTextFormatter(Gfx);
                // Footer box: 2 cm from the left, starting 4 cm above the bottom edge, 10 cm wide
                // and 4 cm high; XTextFormatter breaks the address at its newline characters.
                XRect txtRect = new XRect(XUnit.FromCentimeter(2), Page.Height - XUnit.FromCentimeter(4), XUnit.FromCentimeter(10), XUnit.FromCentimeter(4));
                var txtFormat = new XStringFormat { LineAlignment = XLineAlignment.Near, Alignment = XStringAlignment.Near };
                XBrush txtBrush = XBrushes.Black;
                txtFormatter.DrawString(" Beispiel Medizintechnik GmbH \n Geschäftsbereich Telematikinfrastruktur \n Musterstraße 1 \n 12345 Musterstadt", new XFont("Calibri", 10), txtBrush, txtRect, txtFormat);
            }
            #endregion
        }

        /// <summary>
        /// Builds the whole report in memory first and only then asks where to save it.
        /// </summary>
        private void CreatePDFReport()
        {
            PdfDocument document = new PdfDocument();
            // Text begins 3.5 cm below each page top, and a line moves to a new page if it would
            // reach past 27.2 cm.
            LayoutHelper helper = new LayoutHelper(document, XUnit.FromCentimeter(3.5), XUnit.FromCentimeter(27.2));

            // margin1 is the left edge of the intro; margin2 indents the condition sections.
            var margin1 = XUnit.FromCentimeter(2);
            var margin2 = XUnit.FromCentimeter(2.5);
            document.Info.Title = "Ausdruck_DVO_eHealth_Upgrade";

            List<string> texts = new List<string>();
            string title;
            List<string> text;

            title = "Informationen zum VelriLinBox MED+ Upgrade";
            text = new List<string>() { "Leider kann zu diesem Zeitpunkt das Upgrade aufgrund praxisindividueller Gegebenheit nicht",
                "durchgeführt werden. Um Ihren reibungslosen Praxisbetrieb sicherzustellen, sollte das Upgrade",
                "deshalb nicht ohne Rücksprache mit Ihrem zuständigen Dienstleister vor Ort (DVO) durchgeführt",
                "werden.",
                "Bitte nehmen Sie unter der bekannten Telefonnummer mit Ihrem DVO Kontakt auf, um einen",
                "kompletten Durchlauf des E-Health Upgrades zu gewährleisten.",
                "Folgende praxisindividuelle Gegebenheit widerspricht einem Upgrade zum momentanen Zeitpunkt:"};

            string routingTitle = "Routing von Subnetzen";
            List<string> routing = new List<string>()
            { "Die Konfiguration des Konnektors weist darauf hin, dass Zugriffe auch aus anderen Subnetzen",
              "erfolgen. Bitte überprüfen Sie die Hinweise im Administratorhandbuch und passen Sie bei Bedarf",
              "die Konfiguration des Routers an um das Upgrade durchzuführen."};

            string dhcpTitle = "Verwendung von öffentlichen IPs";
            List<string> dhcp = new List<string>()
            { "Die Konfiguration des Konnektors zeigt, dass im Netzwerk aktuell IP-Adressen außerhalb der",
              "privaten IP-Ranges genutzt werden. Bitte prüfen Sie die Hinweise zu öffentlichen und privaten IP-",
              "Adressen im Administratorhandbuch und passen Sie bei Bedarf die Konfiguration des Routers an",
              "um das Upgrade durchzuführen."};

            string tlsTitle = "TLS Authentisierung";
            List<string> tls = new List<string>()
            { "Für die TLS-Verbindung des Primärsystems zum Konnektor wird ein Zertifikat zur Authentisierung",
              "genutzt. Dieses Zertifikat muss sowohl zyklisch, als auch direkt nach dem Upgrade erneuert",
              "werden. Um den Betrieb nach dem Upgrade wiederherzustellen, wenden Sie sich bitte an den",
              "Support. Weitere Informationen zur Erneuerung des Zertifikates finden Sie im",
              "Administratorhandbuch."};

            string ktTitle = "Anpassung Terminalname notwendig";
            List<string> kt = new List<string>()
            { "Bitte kontrollieren Sie vor dem Upgrade die Namen der Kartenterminals. Der Name des",
              "Kartenterminals darf aus folgenden Zeichen bestehen:",
              "• großen und kleinen Buchstaben [A-Z], [a-z]",
              "• Umlauten [Ä, Ö, Ü], [ä, ö, ü,]",
              "• Ziffern [0-9]",
              "• Sonderzeichen Minus [-], Unterstrich [_], Punkt [.], Leerzeichen [ ]",
              "• als letztes Zeichen des KT-Hostnamens sind unzulässig: [.], [-], [_], [ ]"};

            string sisVpnTitle = "SIS Verbindung aktiv";
            List<string> sisVpn = new List<string>()
            { "Der Konnektor ist aktuell für den Secure Internet Service (SIS) konfiguriert. Bitte lassen Sie die",
              "Konfiguration durch Ihren DVO überprüfen und passen Sie die Konfiguration bei Bedarf vor dem",
              "Upgrade an."};

            // Indexes in texts that are drawn as headings; index 0 is the intro title.
            List<int> titlePos = new List<int>();
            titlePos.Add(0);
            // count holds the index the next section title will get in texts. The intro uses title
            // + 7 lines + 2 blanks = 10 entries (0–9), so count starts at 10.
            int count = text.Count + 3;
            texts.Add(title); texts.AddRange(text); texts.Add(""); texts.Add("");
            //Routing
            if (showRoutingError)
            {
                titlePos.Add(count);
                // Each section adds its title, its lines and two blank separators; routing has 3
                // lines, so the next title index becomes 10 + 1 + 3 + 2 = 16.
                count = count + 1 + routing.Count + 2;
                texts.Add(routingTitle); texts.AddRange(routing); texts.Add(""); texts.Add("");
            }

            //DHCP
            if (showDhcpError)
            {
                titlePos.Add(count);
                count = count + 1 + dhcp.Count + 2;
                texts.Add(dhcpTitle); texts.AddRange(dhcp); texts.Add(""); texts.Add("");
            }

            //TLS
            if (showTLSError)
            {
                titlePos.Add(count);
                count = count + 1 + tls.Count + 2;
                texts.Add(tlsTitle); texts.AddRange(tls); texts.Add(""); texts.Add("");
            }

            //KT
            if (showKTError)
            {
                titlePos.Add(count);
                count = count + 1 + kt.Count + 2;
                texts.Add(ktTitle); texts.AddRange(kt); texts.Add(""); texts.Add("");
            }

            // Same pattern as the sections above; SIS always comes last when present.
            if(showSISVpnError)
            {
                titlePos.Add(count);
                count = count + 1 + sisVpn.Count + 2;
                texts.Add(sisVpnTitle); texts.AddRange(sisVpn); texts.Add(""); texts.Add("");
            }
            

            var fontHeading = new XFont("Calibri", 11, XFontStyleEx.Bold);
            var fontParagraph = new XFont("Calibri", 11, XFontStyleEx.Regular);

            for (int i = 0; i < texts.Count; i++)
            {
                bool isHeading = titlePos.Contains(i);
                // Headings advance 16 points but require 27 free, i.e. 16 plus the 11 a paragraph
                // line needs, so a heading moves to the next page rather than end up alone at the
                // bottom. Paragraph and blank lines advance 13 points.
                var linePosition = helper.GetLinePosition(isHeading ? 16 : 13, isHeading ? 27 : 11);
                // Lines from the first condition title onward (index titlePos[1]) use the 2.5 cm
                // margin; the intro uses 2 cm. helper.Gfx points at whichever page GetLinePosition
                // last created, so the position must be fetched before drawing.
                helper.Gfx.DrawString(texts.ElementAt(i), isHeading ? fontHeading : fontParagraph, XBrushes.Black, i >= titlePos[1] ? margin2 : margin1, linePosition, XStringFormats.TopLeft);
              
            }
            
                // The dialog opens with the PDF filter selected and the report name prefilled.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "pdf files (*.pdf)|*.pdf|All files (*.*)|*.*";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.FileName = "Ausdruck_DVO_eHealth_Upgrade.pdf";
                saveFileDialog.RestoreDirectory = true;

                var dialogResult = saveFileDialog.ShowDialog();
                if (dialogResult == true)
                {
                    string path = saveFileDialog.FileName;
                    // The case-insensitive check keeps "report.PDF" unchanged but turns "report"
                    // into "report.pdf".
                    if (!path.ToLower().EndsWith(".pdf"))
                        path += ".pdf";
                    document.Save(path);
                }
                else
                {
                    // If the dialog is cancelled or closed, the report is still written, as
                    // ErrorReport.pdf relative to the current working directory.
                    document.Save("ErrorReport.pdf");
                }
        }
    }
}
