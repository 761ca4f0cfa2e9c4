// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VelrilinBoxStandIn;

public partial class BoxState
{
    /// <summary>
    /// The box's settings pages by name, each one JSON object as its web interface shows it:
    /// management, network (LAN/WAN, VPN, Bestandsnetze, intranet routes), dns, tls (ePA),
    /// ctservice, clientsystems, protocol, password, vsdm, update.
    /// </summary>
    public readonly Dictionary<string, JsonObject> Pages = JsonSerializer.Deserialize<Dictionary<string, JsonObject>>("""
        {
          "management": { "MGM_REMOTE_ALLOWED": "DISABLE", "MGM_LU_SAK": "ENABLE", "MGM_LU_ONLINE": "ENABLE",
            "MGM_STANDALONE_KON": "DISABLE", "MGM_LOGICAL_SEPARATION": "DISABLE" },
          "network": { "DHCP_CLIENT_WAN_STATE": "DISABLE", "ANLW_WAN_ADAPTER_MODUS": "DISABLE", "ANLW_IAG_ADDRESS": "192.168.1.1",
            "ANLW_WAN_MTU": 1500, "ANLW_WAN_SUBNETMASK": "255.255.255.0", "NET_SIS": "0.0.0.0/0",
            "ANLW_LAN_SUBNETMASK": "255.255.255.0", "ANLW_LEKTR_INTRANET_ROUTES": [], "NET_TI_GESICHERTE_FD": "100.102.0.0/15",
            "ANLW_WAN_NETWORK_SEGMENT": "192.168.2.0/24", "DNS_TOP_LEVEL_DOMAIN_TI": "telematik", "DHCP_CLIENT_LAN_STATE": "DISABLE",
            "NET_TI_OFFENE_FD": "100.103.0.0/16", "ANLW_LAN_MTU": 1500, "MGM_KONN_HOSTNAME": "velrilinbox",
            "ANLW_INTRANET_ROUTES_MODUS": "DISABLE", "ANLW_LAN_IP_ADDRESS": "192.168.1.10", "ANLW_ANBINDUNGS_MODUS": "InReihe",
            "ANLW_WAN_TRAFFICSHAPING": 0, "ANLW_WAN_IP_ADDRESS": "192.168.2.10", "ANLW_LAN_NETWORK_SEGMENT": "192.168.1.0/24",
            "ANLW_AKTIVE_BESTANDSNETZE": [
              { "ACTIVE": false, "ID": "snk", "NETWORKADRESS": "188.144.0.0/15", "NAME": "Sicheres Netz der KVen" },
              { "ACTIVE": false, "ID": "kzv", "NETWORKADRESS": "10.251.0.0/16", "NAME": "KZV-Netz" } ],
            "ANLW_SERVICE_TIMEOUT": 30, "NET_TI_DEZENTRAL": "100.100.0.0/16", "ANLW_INTERNET_MODUS": "IAG",
            "NET_TI_ZENTRAL": "100.101.0.0/16" },
          "dns": { "DNS_DOMAIN_VPN_ZUGD_INT": "", "DNS_DOMAIN_LEKTR": "", "DNS_SERVERS_INT": [], "DNS_SERVERS_LEKTR": [] },
          "tls": { "FM_EPA_LOG_LEVEL": "INFO", "FM_EPA_LOG_DAYS": 30, "FM_EPA_LOG_PERF": "DISABLE", "FM_EPA_KEEP_ALIVE_TRY_COUNT": 3,
            "FM_EPA_REQUEST_TIMEOUT": 30, "FM_EPA_SERVER_TIMEOUT": 30, "FM_EPA_DEFAULT_KONTEXT_INFO": "Praxis",
            "FM_EPA_TLS_HS_TIMEOUT": 10 },
          "ctservice": { "CTM_SERVICE_DISCOVERY_PORT": 4742, "CTM_SERVICE_ANNOUNCEMENT_PORT": 4742, "CTM_KEEP_ALIVE_INTERVAL": 10,
            "CTM_SERVICE_DISCOVERY_TIMEOUT": 5, "CTM_SERVICE_DISCOVERY_CYCLE": 60, "CTM_SERVICE_DISCOVERY_TYPE": "BROADCAST",
            "CTM_TLS_HS_TIMEOUT": 10, "CTM_KEEP_ALIVE_TRY_COUNT": 3, "CTM_SUPPORTED_KT_VERSIONS": "1.0.0" },
          "clientsystems": { "ANCL_CAUT_MODE": "CERTIFICATE", "ANCL_DVD_OPEN": "DISABLE", "ANCL_TLS_MANDATORY": "ENABLE",
            "ANCL_CAUT_MANDATORY": "ENABLE", "ANCL_CUP_LIST": [], "IS_PARALLEL": false },
          "protocol": { "LOG_DAYS": 30, "LOG_DAYS_SECURITY": 30, "LOG_LEVEL_SYSLOG": "INFO", "LOG_SUCCESSFUL_CRYPTO_OPS": "ENABLE" },
          "password": { "PASSWORD_VALIDITY_DURATION": "0" },
          "vsdm": { "AUTO_UPDATE_MANDANT": "ENABLE", "TIMEOUT_TI_OFFLINE": 600, "FM_VSDM_LOG_LEVEL": "INFO", "FM_VSDM_LOG_DAYS": 30,
            "AUTO_UPDATE_CLIENTSYSTEM": "ENABLE", "LOG_FM_PERF": "DISABLE", "EGK_ALWAYS": "DISABLE", "TIMEOUT_VSDM": 10,
            "AUTO_UPDATE_WORKPLACE": "ENABLE", "KEY_RECEIPT": [ { "MANDANT_ID": "Mandant1", "KEY": "" } ], "MAXTIME_VSDM": 30,
            "SRVNAME_INT_VSDM": "vsdm.ti.example" },
          "update": { "MGM_KSR_AUTOCHECK": "DISABLE", "MGM_KSR_AUTODOWNLOAD": "ENABLE", "MGM_KSR_SHOW_TRIAL_UPDATES": "ENABLE" }
        }
        """)!;

    /// <summary>A copy of a settings page.</summary>
    public JsonObject Page(string name)
    {
        lock (this)
            return (JsonObject)Pages[name].DeepClone();
    }

    /// <summary>
    /// Writes the keys of body that the page holds into the page (other keys are ignored, null
    /// leaves a value as it is). A value keeps its JSON kind, a number may come as text, and an
    /// ENABLE/DISABLE switch takes only these two words; one wrong value refuses the whole body.
    /// Returns the names of the changed keys, or null and the refused key.
    /// </summary>
    public List<string>? Store(string name, JsonObject body, out string refused)
    {
        refused = "";
        lock (this)
        {
            var page = Pages[name];
            var values = new Dictionary<string, JsonNode>();
            foreach (var (key, value) in body)
            {
                if (value == null || !page.TryGetPropertyValue(key, out var old))
                    continue;
                var fitting = Fit(old!, value);
                if (fitting == null)
                {
                    refused = key;
                    return null;
                }
                values[key] = fitting;
            }
            var changed = values.Where(v => !JsonNode.DeepEquals(page[v.Key], v.Value)).Select(v => v.Key).ToList();
            foreach (var key in changed)
                page[key] = values[key];
            return changed;
        }
    }

    static JsonNode? Fit(JsonNode old, JsonNode value)
    {
        var kind = old.GetValueKind();
        var got = value.GetValueKind();
        if (kind == JsonValueKind.Number && got == JsonValueKind.String)
            return long.TryParse((string)value!, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? JsonValue.Create(n) : null;
        if (kind is JsonValueKind.True or JsonValueKind.False ? got is not (JsonValueKind.True or JsonValueKind.False) : kind != got)
            return null;
        if (kind == JsonValueKind.String && (string)old! is ("ENABLE" or "DISABLE") && (string)value! is not ("ENABLE" or "DISABLE"))
            return null;
        return value.DeepClone();
    }
}

/// <summary>Endpoints that read or store a settings page.</summary>
public static class SettingsPages
{
    /// <summary>The page as JSON, on a GET or (as the library asks for most pages) a POST.</summary>
    public static void Read(WebApplication app, string key, string page, string method = "POST")
        => app.MapMethods(Resx.Get(key), [method], (HttpContext ctx) => Results.Json(ctx.Box().Page(page)));

    /// <summary>Stores the posted body into the page; answer builds the reply from the changed keys.</summary>
    public static void Save(WebApplication app, string key, string page, Func<List<string>, object> answer)
        => app.MapPost(Resx.Get(key), async (HttpContext ctx) =>
        {
            var body = await ctx.Request.ReadFromJsonAsync<JsonObject>() ?? [];
            var changed = ctx.Box().Store(page, body, out var refused);
            return changed == null
                ? Errors.Json(StatusCodes.Status400BadRequest, 400, $"Ungültiger Wert: {refused}")
                : Results.Json(answer(changed));
        });

    /// <summary>The OK of a stored page.</summary>
    public static object Ok(List<string> changed) => new { OK = true };

    /// <summary>The answer with MESSAGE, OK and NOP (nothing changed).</summary>
    public static object StoreMessage(List<string> changed) => new
    {
        MESSAGE = changed.Count == 0 ? "Keine Änderung" : "Gespeichert: " + string.Join(", ", changed),
        OK = changed.Count > 0,
        NOP = changed.Count == 0
    };
}
