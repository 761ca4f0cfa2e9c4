// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;

namespace VelrilinBoxStandIn;

/// <summary>
/// Maintenance: the online switch (management page), the trust lists (TSL and CRL uploads, which
/// the box checks and keeps), the box clock, the SNK VPN (the Bestandsnetze of the network page)
/// and the configuration backup (cards, a token and password for an SMC-B, the encrypted export).
/// </summary>
public static class MaintenanceEndpoints
{
    public static void Map(WebApplication app)
    {
        SettingsPages.Read(app, "ManagementRetrieveUriSuffix", "management", "GET");
        SettingsPages.Save(app, "ManagementStoreUriSuffix", "management", SettingsPages.StoreMessage);

        app.MapGet(Resx.Get("CerfificateServiceWebPage"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
                return Results.Content($"<html><body>{string.Join("<br>", box.TrustLists.Keys)}</body></html>", "text/html");
        });
        MapUpload(app, "UploadTslUriSuffix", "text/xml", data => XDocument.Load(new MemoryStream(data)));
        MapUpload(app, "UploadCrlUriSuffix", "application/pkix-crl", data => CertificateRevocationListBuilder.Load(data, out _));

        app.MapPost(Resx.Get("SetSystemTimeUriSuffix"), async (HttpContext ctx) =>
        {
            var text = (await ctx.Request.ReadFromJsonAsync<JsonObject>())?["TIME_TO_SET"]?.ToString();
            if (!DateTime.TryParseExact(text, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                return Results.Json(new { OK = false, MESSAGE = $"Ungültige Zeit: {text}" });
            var box = ctx.Box();
            lock (box)
                box.ClockOffset = time - DateTime.UtcNow;
            return Results.Json(new { OK = true, MESSAGE = $"Systemzeit gesetzt: {time:dd.MM.yyyy HH:mm:ss}" });
        });

        app.MapPost(Resx.Get("GetSNKActiveModels"), (HttpContext ctx) => Results.Json(ctx.Box().Page("network")["ANLW_AKTIVE_BESTANDSNETZE"]));
        SettingsPages.Read(app, "GetVPNModel", "network");
        SettingsPages.Save(app, "SetVPNModel", "network", SettingsPages.Ok);

        app.MapPost(Resx.Get("GetCardsUriSuffix"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
            {
                var rows = box.SoapCards.Select(c => new
                {
                    ICCSN = c.Iccsn, CT_HOSTNAME = c.CtId, CARDHOLDERNAME = c.Holder, INSERTTIME = c.InsertTime.ToString("dd.MM.yyyy HH:mm:ss"),
                    SLOTNO = c.SlotId, TYPE = c.Type, CARDHANDLE = c.Handle, CT_ID = c.CtId
                }).ToList();
                return Results.Json(new { total = rows.Count, rows });
            }
        });
        app.MapPost(Resx.Get("GetSMBSuffix"), (HttpContext ctx) => Results.Json(new { OK = true, iccsns = ctx.Box().SmcbIccsns() }));

        app.MapPost(Resx.Get("PrepareDownloadCFGSuffix"), async (HttpContext ctx) =>
        {
            var iccsn = (await ctx.Request.ReadFromJsonAsync<Dictionary<string, string>>())?.GetValueOrDefault("iccsn");
            var box = ctx.Box();
            if (iccsn == null || !box.SmcbIccsns().Contains(iccsn))
                return Errors.Json(StatusCodes.Status400BadRequest, 400, $"Keine SMC-B mit der ICCSN {iccsn}");
            var token = RandomNumberGenerator.GetHexString(32);
            var password = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789", 16);
            lock (box)
                box.Backups[token] = password;
            return Results.Json(new Dictionary<string, string> { ["token"] = token, ["password"] = password });
        });
        app.MapGet(Resx.Get("DownloadCFGSuffix"), (HttpContext ctx, string? token) =>
        {
            var box = ctx.Box();
            lock (box)
            {
                if (token == null || !box.Backups.Remove(token, out var password))
                    return Errors.Json(StatusCodes.Status404NotFound, 404, "Unbekanntes oder schon benutztes Token");
                return Results.File(Encrypt(JsonSerializer.SerializeToUtf8Bytes(box.Pages), password), "application/pkcs7-mime");
            }
        });
    }

    /// <summary>A multipart upload of one file of the given type, which check must be able to read.</summary>
    static void MapUpload(WebApplication app, string key, string contentType, Action<byte[]> check)
        => app.MapPost(Resx.Get(key), async (HttpContext ctx) =>
        {
            var file = (await ctx.Request.ReadFormAsync()).Files["file"];
            if (file == null || file.ContentType != contentType)
                return Results.Json(new { OK = false, errorInSysLog = $"Erwartet wird eine Datei vom Typ {contentType}" });
            var data = new MemoryStream();
            await file.CopyToAsync(data);
            try
            {
                check(data.ToArray());
            }
            catch (Exception e) when (e is XmlException or CryptographicException)
            {
                return Results.Json(new { OK = false, errorInSysLog = $"{file.FileName}: {e.Message}" });
            }
            var box = ctx.Box();
            lock (box)
                box.TrustLists[file.FileName] = data.ToArray();
            return Results.Json(new { OK = true, errorInSysLog = "" });
        });

    /// <summary>The export: salt, IV and the AES-CBC encrypted data, keyed by the password.</summary>
    static byte[] Encrypt(byte[] data, string password)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        using var aes = Aes.Create();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
        return [.. salt, .. aes.IV, .. aes.EncryptCbc(data, aes.IV)];
    }
}

public partial class BoxState
{
    /// <summary>The trust-list files the box received (TSL, CRL), by file name.</summary>
    public readonly Dictionary<string, byte[]> TrustLists = new();

    /// <summary>The box clock as its difference to the time of this machine (UTC).</summary>
    public TimeSpan ClockOffset;

    /// <summary>Configuration exports prepared for download: token → password; a token serves once.</summary>
    public readonly Dictionary<string, string> Backups = new();

    public List<string> SmcbIccsns()
    {
        lock (this)
            return SoapCards.Where(c => c.Type == "SMC-B").Select(c => c.Iccsn).ToList();
    }
}
