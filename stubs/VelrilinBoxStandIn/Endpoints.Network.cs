// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
namespace VelrilinBoxStandIn;

/// <summary>
/// Network settings: LAN/WAN (the network page), its intranet routes, the infrastructure update
/// (only while online), DNS, the client-system connection, the SIS VPN (built up when the
/// internet mode is SIS) and the client certificates the box issued.
/// </summary>
public static class NetworkEndpoints
{
    public static void Map(WebApplication app)
    {
        SettingsPages.Read(app, "GetLanWanSettingsSuffix", "network");
        SettingsPages.Save(app, "SaveLanWanSettingsSuffix", "network", SettingsPages.StoreMessage);
        app.MapPost(Resx.Get("IntranetRoutes"), (HttpContext ctx) => Results.Json(ctx.Box().Page("network")["ANLW_LEKTR_INTRANET_ROUTES"]));
        app.MapPost(Resx.Get("UpdateInfrastructureSuffix"), (HttpContext ctx) =>
            Results.Json(new { OK = ctx.Box().Page("management")["MGM_LU_ONLINE"]?.ToString() == "ENABLE" }));
        SettingsPages.Save(app, "ChangeDnsUriSuffix", "dns", SettingsPages.Ok);
        SettingsPages.Read(app, "GetClientSystems", "clientsystems");
        SettingsPages.Save(app, "SaveClientSystemConnections", "clientsystems", SettingsPages.Ok);

        app.MapGet(Resx.Get("VPNServiceUrl"), (HttpContext ctx) => Results.Json(new Dictionary<string, string>
        {
            ["VPN_KONZENTRATOR_SIS_IP_ADDRESS"] = ctx.Box().Page("network")["ANLW_INTERNET_MODUS"]?.ToString() == "SIS"
                ? "100.64.0.1" : "Kein VPN zu SIS aufgebaut."
        }));

        app.MapPost(Resx.Get("GetClientCertificatesSuffix"), (HttpContext ctx) => Results.Json(ctx.Box().IssuedClientCertificates
            .Select(c => new { CS_ID = c.Value }).ToList()));
    }
}
