// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace VelrilinBoxStandIn;

/// <summary>
/// Service settings: ePA (TLS) and card-terminal service, protocol log level, password validity,
/// VSDM configuration with receipt keys, the registration with a contract number (error 20011 for
/// a number that is not 10 digits) and the update settings.
/// </summary>
public static class SettingsEndpoints
{
    public static void Map(WebApplication app)
    {
        SettingsPages.Read(app, "TLSVerdData", "tls", "GET");
        SettingsPages.Save(app, "TLSVerdData", "tls", SettingsPages.Ok);
        SettingsPages.Read(app, "GetCardTerminalService", "ctservice");
        SettingsPages.Save(app, "SetCardTerminalService", "ctservice", SettingsPages.Ok);
        SettingsPages.Save(app, "ApiProtocolService", "protocol", SettingsPages.Ok);
        SettingsPages.Save(app, "SavePasswordExpireDateSuffix", "password", SettingsPages.Ok);
        SettingsPages.Read(app, "VsdmConfigurationRetrieveUriSuffix", "vsdm", "GET");
        SettingsPages.Save(app, "VsdmConfigurationStoreUriSuffix", "vsdm", SettingsPages.Ok);
        app.MapPost(Resx.Get("NewReceiptKeyUriSuffix"), () => Results.Json(new { OK = true, KEY = RandomNumberGenerator.GetHexString(64) }));
        SettingsPages.Read(app, "GetUpdateSettings", "update", "GET");
        SettingsPages.Save(app, "SetUpdateSettingsSuffix", "update", changed => new { OK = true, NOP = changed.Count == 0 });

        app.MapPost(Resx.Get("RegisterSuffix"), async (HttpContext ctx) =>
        {
            var body = await ctx.Request.ReadFromJsonAsync<Dictionary<string, string>>() ?? [];
            var contract = body.GetValueOrDefault("MGM_ZGDP_CONTRACTID") ?? "";
            var smcb = body.GetValueOrDefault("MGM_ZGDP_SMCB");
            var box = ctx.Box();
            if (!Regex.IsMatch(contract, @"^\d{10}$"))
                return Errors.Json(StatusCodes.Status400BadRequest, 20011, $"Vertragsnummer {contract} ungültig");
            if (smcb == null || !box.SmcbIccsns().Contains(smcb))
                return Errors.Json(StatusCodes.Status400BadRequest, 20012, $"Keine SMC-B mit der ICCSN {smcb}");
            lock (box)
                box.Registration = (contract, smcb);
            return Results.Json(new Dictionary<string, object> { ["MESSAGEID"] = Guid.NewGuid().ToString(), ["KONNEKTOR-ERROR"] = false, ["TRACES"] = Array.Empty<object>() });
        });
    }
}

public partial class BoxState
{
    /// <summary>The contract number and SMC-B the box is registered with.</summary>
    public (string Contract, string Smcb)? Registration;
}
