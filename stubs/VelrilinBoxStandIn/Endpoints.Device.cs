// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
namespace VelrilinBoxStandIn;

/// <summary>
/// The box itself: its service directory document (public, fetched on the default HTTPS port,
/// holding the firmware version) and its restart, after which it answers nothing for a while
/// and has forgotten every session.
/// </summary>
public static class DeviceEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet(Resx.Get("SdsConnector"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            return Results.Content($"""
                <?xml version="1.0" encoding="UTF-8"?>
                <ConnectorServices xmlns="http://ws.gematik.de/conn/ServiceDirectory/v3.1">
                  <ProductInformation>
                    <ProductIdentification><ProductVendorID>VLRN</ProductVendorID><ProductCode>VelrilinBox</ProductCode></ProductIdentification>
                    <ProductVersion><Local><HWVersion>2.0.0</HWVersion><FWVersion>{box.FwVersion}</FWVersion></Local></ProductVersion>
                    <SerialNumber>{box.Serial}</SerialNumber>
                  </ProductInformation>
                </ConnectorServices>
                """, "text/xml");
        }).Public();

        app.MapPost(Resx.Get("ReebotSufix"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
                box.Restart();
            return Results.Json(new { OK = true });
        });
    }
}

public partial class BoxState
{
    /// <summary>Longer than the library's 10-second connection check, so one check always falls into it.</summary>
    static readonly TimeSpan RebootTime = TimeSpan.FromSeconds(12);

    /// <summary>Restarts the box: it answers nothing for a while and forgets every session.</summary>
    public void Restart()
    {
        DownUntil = DateTime.UtcNow + RebootTime;
        Sessions.Clear();
    }
}
