// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace VelrilinBoxStandIn;

/// <summary>
/// The box's client certificates and its SOAP services (SOAP 1.1 document/literal on the SOAP
/// port): EventService.GetCards, the CardService PIN calls and VSDService.ReadVSD, in the
/// namespaces and with the SOAPActions of the library's proxies. A SOAP call needs a client
/// certificate that the box issued for the request's client system; a mistake is a SOAP fault
/// with HTTP 500.
/// </summary>
public static class SoapEndpoints
{
    static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Ev = "http://ws.gematik.de/conn/EventService/v7.2";
    static readonly XNamespace Cs = "http://ws.gematik.de/conn/CardService/v8.1";
    static readonly XNamespace Csc = "http://ws.gematik.de/conn/CardServiceCommon/v2.0";
    static readonly XNamespace Cc = "http://ws.gematik.de/conn/ConnectorCommon/v5.0";
    static readonly XNamespace Ctx = "http://ws.gematik.de/conn/ConnectorContext/v2.0";
    static readonly XNamespace Vsd = "http://ws.gematik.de/conn/vsds/VSDService/v5.2";

    delegate XElement Operation(BoxState box, XElement request);

    class Fault(string message) : Exception(message);

    public static void Map(WebApplication app)
    {
        // Mono's HttpWebRequest reuses a kept-alive connection whatever client certificate a later
        // request carries, so a connection on the SOAP port without one is closed after its answer.
        app.Use((ctx, next) =>
        {
            if (ctx.Connection.LocalPort == Resx.Port("SOAPport") && ctx.Connection.ClientCertificate == null)
                ctx.Response.Headers.Connection = "close";
            return next(ctx);
        });

        // The zip with a new client certificate for the client system and its password.
        app.MapGet(Resx.Get("SoapCertificateDownloadSuffix") + "/{clientsystem}.zip", (HttpContext ctx, string clientsystem) =>
        {
            var password = RandomNumberGenerator.GetHexString(16);
            using var cert = Program.MakeCertificate("CN=" + clientsystem);
            ctx.Box().IssuedClientCertificates[cert.Thumbprint] = clientsystem;
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("password.txt").Open()))
                    writer.Write(password);
                using (var p12 = archive.CreateEntry(clientsystem + ".p12").Open())
                    p12.Write(cert.ExportPkcs12(Pkcs12ExportPbeParameters.Pkcs12TripleDesSha1, password));
            }
            return Results.File(zip.ToArray(), "application/zip");
        });

        var getCards = new Dictionary<XName, Operation> { [Ev + "GetCards"] = GetCards };
        var cardService = new Dictionary<XName, Operation>
        {
            [Cs + "GetPinStatus"] = (box, r) => PinStatus(box.Card(r)),
            [Cs + "VerifyPin"] = (box, r) => ChangePinState(box.Card(r), "VerifyPinResponse", "VERIFIED"),
            [Cs + "UnblockPin"] = (box, r) => ChangePinState(box.Card(r), "UnblockPinResponse", "VERIFIABLE"),
            [Cs + "ChangePin"] = (box, r) => ChangePinState(box.Card(r), "ChangePinResponse", "VERIFIABLE")
        };
        MapService(app, "SystemInformationServiceEndpoint", 1, getCards);
        MapService(app, "SystemInformationServiceEndpointV2", 2, getCards);
        MapService(app, "CardServiceEndpoint", 1, cardService);
        MapService(app, "CardServiceEndpointV2", 2, cardService);
        MapService(app, "VSDServiceEndpoint", null, new() { [Vsd + "ReadVSD"] = ReadVsd });
    }

    /// <summary>
    /// One service path; operations by body element, whose SOAPAction is "namespace#name", except
    /// for ReadVSD, whose action names v6.0 and message v5.2.
    /// </summary>
    static void MapService(WebApplication app, string pathKey, int? version, Dictionary<XName, Operation> operations)
    {
        app.MapPost("/" + Resx.Get(pathKey), async (HttpContext ctx) =>
        {
            var box = ctx.Box();
            if (version != null && box.Version != version)
                return Results.NotFound();
            var request = (await XDocument.LoadAsync(ctx.Request.Body, LoadOptions.None, ctx.RequestAborted))
                .Root?.Element(Env + "Body")?.Elements().FirstOrDefault();
            var action = ctx.Request.Headers["SOAPAction"].ToString().Trim('"');
            XElement answer;
            try
            {
                if (request == null || !operations.TryGetValue(request.Name, out var operation)
                    || action != (request.Name == Vsd + "ReadVSD" ? "http://ws.gematik.de/conn/vsds/VSDService/v6.0#ReadVSD" : $"{request.Name.Namespace}#{request.Name.LocalName}"))
                    throw new Fault($"Unbekannte Operation {action} / {request?.Name}");
                var cert = ctx.Connection.ClientCertificate;
                if (cert == null || !box.IssuedClientCertificates.TryGetValue(cert.Thumbprint, out var clientsystem))
                    throw new Fault("Kein Client-Zertifikat dieser Box");
                if (ContextId(request, "ClientSystemId") != clientsystem)
                    throw new Fault($"Das Client-Zertifikat gehört nicht zum Clientsystem {ContextId(request, "ClientSystemId")}");
                lock (box)
                    answer = operation(box, request);
            }
            catch (Fault f)
            {
                ctx.Response.StatusCode = StatusCodes.Status500InternalServerError;
                // With detail: the body, not a header, could not be processed.
                answer = new XElement(Env + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", f.Message), new XElement("detail"));
            }
            var envelope = new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Env), new XElement(Env + "Body", answer));
            return Results.Content(envelope.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", Encoding.UTF8, ctx.Response.StatusCode);
        }).Public();
    }

    static string? ContextId(XElement request, string name) => (string?)request.Element(Ctx + "Context")?.Element(Cc + name);

    /// <summary>All cards of the box when mandant-wide, else those at the context's workplace.</summary>
    static XElement GetCards(BoxState box, XElement request)
    {
        var wide = (bool?)request.Attribute("mandant-wide") ?? false;
        var workplace = ContextId(request, "WorkplaceId");
        return new XElement(Ev + "GetCardsResponse", new XElement(Cs + "Cards",
            box.SoapCards.Where(c => wide || c.Workplace == workplace).Select(c => new XElement(Cs + "Card",
                new XElement(Cc + "CardHandle", c.Handle),
                new XElement(Csc + "CardType", c.Type),
                new XElement(Csc + "Iccsn", c.Iccsn),
                new XElement(Csc + "CtId", c.CtId),
                new XElement(Csc + "SlotId", c.SlotId),
                new XElement(Cs + "InsertTime", c.InsertTime),
                new XElement(Cs + "CardHolderName", c.Holder),
                c.Kvnr == null ? null : new XElement(Cs + "Kvnr", c.Kvnr)))));
    }

    static XElement PinStatus(SoapCard card) => new(Cs + "GetPinStatusResponse", StatusOk(),
        new XElement(Cs + "PinStatus", card.PinStatus), new XElement(Cs + "LeftTries", card.LeftTries));

    /// <summary>
    /// The PIN is entered at the terminal, so the stand-in takes it as right: verify moves to
    /// VERIFIED (not from a transport PIN), unblock and change give a usable PIN with all tries;
    /// a blocked PIN is only unblocked.
    /// </summary>
    static XElement ChangePinState(SoapCard card, string response, string newStatus)
    {
        string result;
        if (card.PinStatus == "BLOCKED" && response != "UnblockPinResponse")
            result = "WASBLOCKED";
        else if (card.PinStatus == "TRANSPORT_PIN" && response == "VerifyPinResponse")
            result = "TRANSPORT_PIN";
        else
        {
            (card.PinStatus, card.LeftTries, result) = (newStatus, 3, "OK");
        }
        return new XElement(Cs + response, StatusOk(),
            new XElement(Csc + "PinResult", result), new XElement(Csc + "LeftTries", card.LeftTries));
    }

    static XElement StatusOk() => new(Cc + "Status", new XElement(Cc + "Result", "OK"));

    /// <summary>The insured person's data of the eGK (gzip, Base64), read with an SMC-B.</summary>
    static XElement ReadVsd(BoxState box, XElement request)
    {
        var egk = box.Card(request, Vsd + "EhcHandle");
        var hpc = box.Card(request, Vsd + "HpcHandle");
        if (egk.Type != "EGK" || hpc.Type != "SMC-B")
            throw new Fault("EhcHandle muss eine eGK, HpcHandle eine SMC-B nennen");
        var names = egk.Holder.Split(' ', 2);
        var online = (bool?)request.Element(Vsd + "PerformOnlineCheck") == true;
        return new XElement(Vsd + "ReadVSDResponse",
            new XElement(Vsd + "PersoenlicheVersichertendaten", Gzip(new XElement("UC_PersoenlicheVersichertendatenXML",
                new XElement("Versicherter", new XElement("Versicherten_ID", egk.Kvnr),
                    new XElement("Person", new XElement("Vorname", names[0]), new XElement("Nachname", names[1])))))),
            new XElement(Vsd + "AllgemeineVersicherungsdaten", Gzip(new XElement("UC_AllgemeineVersicherungsdatenXML",
                new XElement("Versicherter", new XElement("Versicherungsschutz",
                    new XElement("Kostentraeger", new XElement("Kostentraegerkennung", egk.Insurer))))))),
            new XElement(Vsd + "GeschuetzteVersichertendaten", Gzip(new XElement("UC_GeschuetzteVersichertendatenXML",
                new XElement("Zuzahlungsstatus", new XElement("Status", "0"))))),
            new XElement(Vsd + "VSD_Status", new XElement(Vsd + "Status", "0"),
                new XElement(Vsd + "Timestamp", DateTime.UtcNow), new XElement(Vsd + "Version", "5.2.0")),
            online && (bool?)request.Element(Vsd + "ReadOnlineReceipt") == true
                ? new XElement(Vsd + "Pruefungsnachweis", Gzip(new XElement(XName.Get("PN", "http://ws.gematik.de/fa/vsdm/pnw/v1.0"),
                    new XAttribute("CDM_VERSION", "1.0.0"), new XElement(XName.Get("TS", "http://ws.gematik.de/fa/vsdm/pnw/v1.0"), DateTime.UtcNow.ToString("yyyyMMddHHmmss")),
                    new XElement(XName.Get("E", "http://ws.gematik.de/fa/vsdm/pnw/v1.0"), "2"))))
                : null);
    }

    static string Gzip(XElement document)
    {
        var buffer = new MemoryStream();
        using (var gzip = new GZipStream(buffer, CompressionMode.Compress))
            gzip.Write(Encoding.UTF8.GetBytes(document.ToString(SaveOptions.DisableFormatting)));
        return Convert.ToBase64String(buffer.ToArray());
    }

    /// <summary>The card named by the request's CardHandle (or another handle element); unknown is a fault.</summary>
    static SoapCard Card(this BoxState box, XElement request, XName? element = null)
    {
        var handle = (string?)request.Element(element ?? Cc + "CardHandle");
        return box.SoapCards.FirstOrDefault(c => c.Handle == handle) ?? throw new Fault($"Unbekanntes CardHandle {handle}");
    }
}

/// <summary>A card in one of the box's terminals, with its PIN state.</summary>
public class SoapCard(string type, string iccsn, string ctId, int slotId, string workplace, string holder, string? kvnr, string pinStatus, int leftTries)
{
    public string Handle { get; } = RandomNumberGenerator.GetHexString(12);
    public string Type { get; } = type;
    public string Iccsn { get; } = iccsn;
    public string CtId { get; } = ctId;
    public int SlotId { get; } = slotId;
    public string Workplace { get; } = workplace;
    public string Holder { get; } = holder;
    public string? Kvnr { get; } = kvnr;
    public string Insurer { get; } = "109500969";
    public DateTime InsertTime { get; } = DateTime.UtcNow;
    public string PinStatus = pinStatus;
    public int LeftTries = leftTries;
}

public partial class BoxState
{
    /// <summary>The client certificates the box issued: thumbprint → client system.</summary>
    public readonly ConcurrentDictionary<string, string> IssuedClientCertificates = new();

    /// <summary>An SMC-B with its transport PIN and an eGK whose PIN is blocked.</summary>
    public readonly List<SoapCard> SoapCards =
    [
        new("SMC-B", "80276883110000118001", "KT_01", 1, "Konnektor", "Praxis Dr. Weber", null, "TRANSPORT_PIN", 3),
        new("EGK", "80276881049900000001", "KT_02", 1, "Empfang", "Erika Mustermann", "X110411675", "BLOCKED", 0)
    ];

    /// <summary>Kestrel's check of a client certificate: one that a box issued.</summary>
    public static bool IsClientCertificate(X509Certificate2 cert, X509Chain? chain, SslPolicyErrors errors)
        => All.Values.Any(b => b.IssuedClientCertificates.ContainsKey(cert.Thumbprint));
}
