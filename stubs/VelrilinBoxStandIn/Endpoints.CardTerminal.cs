// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Security.Cryptography;
using System.Text.Json;

namespace VelrilinBoxStandIn;

/// <summary>
/// The card terminals the box knows: the list (form post, paged), pairing (correlate → ASSIGNED,
/// pair → the terminal's certificate and an action id, finish with that id → ACTIV), the admin
/// credentials and network data of a terminal, and re-reading its product information. An
/// unknown CTID gets the JSON error body.
/// </summary>
public static class CardTerminalEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapPost(Resx.Get("GetCardTerminalsUriSuffix"), async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            int page = int.TryParse(form["page"], out var p) ? p : 1;
            int rows = int.TryParse(form["rows"], out var r) ? r : 100;
            var box = ctx.Box();
            lock (box)
            {
                var list = box.CardTerminals.Skip((page - 1) * rows).Take(rows);
                return Results.Content(JsonSerializer.Serialize(new { rows = list, total = box.CardTerminals.Count }), "application/json");
            }
        });

        MapTerminal(app, "CorelateCTUriSuffix", "CTID", (t, body) =>
        {
            t.CORRELATION = Text(body, "CORRELATION") ?? t.CORRELATION;
            return Results.Json(new { OK = true });
        });

        MapTerminal(app, "PairCTUriSuffix", "CtId", (t, body) =>
        {
            if (t.CORRELATION != "ASSIGNED")
                return Errors.Json(StatusCodes.Status409Conflict, 20411, $"Kartenterminal {t.CTID} ist nicht zugeordnet");
            t.PairingActionId = Guid.NewGuid().ToString();
            using var cert = Program.MakeCertificate($"CN={t.CTID}");
            return Results.Json(new Dictionary<string, object>
            {
                ["FINGERPRINT"] = cert.GetCertHashString(HashAlgorithmName.SHA256),
                ["CERT"] = Convert.ToBase64String(cert.RawData),
                ["ACTION-ID"] = t.PairingActionId,
                ["OK"] = true
            });
        });

        MapTerminal(app, "PairCTFinishingUriSuffix", "CtId", (t, body) =>
        {
            bool ok = t.PairingActionId != null && Text(body, "ACTION-ID") == t.PairingActionId
                && body.GetValueOrDefault("Activate").ValueKind == JsonValueKind.True
                && body.GetValueOrDefault("FingerprintOK").ValueKind == JsonValueKind.True;
            if (ok)
            {
                t.CORRELATION = "ACTIV";
                t.PairingActionId = null;
            }
            return Results.Json(new { OK = ok });
        });

        MapTerminal(app, "UpdateCT", "CTID", (t, body) =>
        {
            t.ADMIN_USERNAME = Text(body, "ADMIN_USERNAME") ?? t.ADMIN_USERNAME;
            t.ADMIN_PASSWORD = Text(body, "ADMIN_PASSWORD") ?? t.ADMIN_PASSWORD;
            t.HOSTNAME = Text(body, "HOSTNAME") ?? t.HOSTNAME;
            t.IP_ADRESS = Text(body, "IP_ADRESS") ?? t.IP_ADRESS;
            t.TCP_PORT = Text(body, "TCP_PORT") ?? t.TCP_PORT;
            return Results.Json(new { OK = true });
        });

        MapTerminal(app, "RefreshCardTerminal", "CtId", (t, body) =>
        {
            t.PRODUCTINFORMATION__INFODATE = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
            return UpdateEndpoints.Refreshed();
        });
    }

    /// <summary>A JSON post about one terminal, named by the body's key idKey.</summary>
    static void MapTerminal(WebApplication app, string key, string idKey, Func<CardTerminal, Dictionary<string, JsonElement>, IResult> handle)
        => app.MapPost(Resx.Get(key), async (HttpContext ctx) =>
        {
            var body = await ctx.Request.ReadFromJsonAsync<Dictionary<string, JsonElement>>() ?? new();
            var ctid = Text(body, idKey);
            var box = ctx.Box();
            lock (box)
            {
                var terminal = box.CardTerminals.FirstOrDefault(t => t.CTID == ctid);
                return terminal == null
                    ? Errors.Json(StatusCodes.Status404NotFound, 20410, $"Kartenterminal {ctid} ist nicht bekannt")
                    : handle(terminal, body);
            }
        });

    static string? Text(Dictionary<string, JsonElement> body, string key)
        => body.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
}

/// <summary>A card terminal as the box lists it (all values text, as the box sends them).</summary>
public class CardTerminal(string ctid, string hostname, string ip, string vendor, string model, string version, string connected, string correlation)
{
    public string CTID => ctid;
    public string HOSTNAME { get; set; } = hostname;
    public string IP_ADRESS { get; set; } = ip;
    public string TCP_PORT { get; set; } = "4742";
    public string MAC_ADRESS => "00-0D-F8-" + ctid[^2..] + "-00-01";
    public string CONNECTED => connected;
    public string CORRELATION { get; set; } = correlation;
    public string ADMIN_USERNAME { get; set; } = "";
    public string ADMIN_PASSWORD { get; set; } = "";
    public string IS_PHYSICAL => "true";
    public string PRODUCTINFORMATION__HERSTELLER => vendor;
    public string PRODUCTINFORMATION__NAME => model;
    public string PRODUCTINFORMATION__VERSION { get; set; } = version;
    public string PRODUCTINFORMATION__INFODATE { get; set; } = "15.01.2024 08:00:00";
    public string SLOTCOUNT => "4";

    /// <summary>The slots holding a card; the box learns them only from a paired terminal.</summary>
    public object SLOTS_USED => CORRELATION == "ACTIV" ? Slots : "* noch nicht bekannt *";

    public string[] Slots = [];
    public string? PairingActionId;
}

public partial class BoxState
{
    /// <summary>The newest firmware per terminal model.</summary>
    public static readonly Dictionary<string, string> TerminalFirmware = new() { ["ORGA6141"] = "3.9.1", ["ST1506"] = "4.1.0" };

    /// <summary>A paired terminal, one not yet paired, and one assigned but switched off.</summary>
    public readonly List<CardTerminal> CardTerminals =
    [
        new("CT_ID_0001", "KT-Empfang", "192.168.1.51", "Ingenico", "ORGA6141", "3.8.0", "ja", "ACTIV") { Slots = ["1"] },
        new("CT_ID_0002", "KT-Sprechzimmer-1", "192.168.1.52", "Cherry", "ST1506", "4.0.2", "ja", "KNOWN"),
        new("CT_ID_0003", "KT-Labor", "192.168.1.53", "Ingenico", "ORGA6141", "3.9.1", "nein", "ASSIGNED")
    ];
}
