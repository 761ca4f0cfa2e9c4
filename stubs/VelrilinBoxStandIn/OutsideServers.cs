// Part of the stand-in program (see Program.cs): stand-ins of the outside servers, not the real ones.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace VelrilinBoxStandIn;

/// <summary>
/// Stand-ins of the servers outside the box that the library reaches, all on this machine: the
/// rollout host (rollout.example, reached through the tests' proxy setting on the plain HTTP port,
/// or at 127.0.0.1 by its HomeFor… URLs: version reports and a firmware package), the TSL/CRL
/// download source (/download/…, made at request time) and an SNTP time server on UDP 123 of
/// 127.0.0.1.
/// </summary>
public static class OutsideServers
{
    static readonly RSA CrlKey = RSA.Create(2048);

    public static void Map(WebApplication app)
    {
        var hosts = new[] { "rollout.example", "127.0.0.1:" + Program.OutsidePort };

        // The version report after an update: OK only for this tool, a dotted version and a box's serial.
        app.MapGet("/tiassist/servicetool/version", (string? id, string? version, string? sn) =>
            Results.Text(id == "kocoservicetool" && Regex.IsMatch(version ?? "", @"^\d+(\.\d+)+$")
                && BoxState.All.Values.Any(b => b.Serial == sn) ? "OK" : "ERROR")).RequireHost(hosts);
        app.MapGet("/tiassist/servicetool/{report:regex(^(exit|filesystem)$)}", (string? id) =>
            Results.Text(id == "kocoservicetool" ? "OK" : "ERROR")).RequireHost(hosts);

        // The firmware package of the first-time wizard's manual path, holding the two files it uploads.
        app.MapGet("/tiassist/connector/updates/4212/firmware.zip", () =>
            Results.File(FirmwarePackage("konnektor_update-v4.2.12-2d82af41576e3eabff0e181c_OPB"), "application/zip")).RequireHost(hosts);

        app.MapGet("/download/{**file}", (string file) => Path.GetExtension(file) switch
        {
            ".xml" => Results.Content($"""
                <?xml version="1.0" encoding="UTF-8"?>
                <TrustServiceStatusList xmlns="http://uri.etsi.org/02231/v2#"><SchemeInformation>
                <SchemeName>{file}</SchemeName><ListIssueDateTime>{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ}</ListIssueDateTime>
                </SchemeInformation></TrustServiceStatusList>
                """, "text/xml"),
            ".crl" => Results.File(Crl(), "application/pkix-crl"),
            _ => Results.NotFound()
        }).RequireHost(hosts);

        StartTimeServer();
    }

    /// <summary>A zip of name.zip (the update, naming its version) and name.sig (that file's SHA-256).</summary>
    static byte[] FirmwarePackage(string name)
    {
        var update = Zip(("version.txt", Encoding.UTF8.GetBytes(Regex.Match(name, @"-v(\d+(\.\d+)+)-").Groups[1].Value)));
        return Zip((name + ".zip", update), (name + ".sig", SHA256.HashData(update)));
    }

    static byte[] Zip(params (string Name, byte[] Data)[] files)
    {
        var bytes = new MemoryStream();
        using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create))
        {
            foreach (var (name, data) in files)
            {
                using var entry = zip.CreateEntry(name).Open();
                entry.Write(data);
            }
        }
        return bytes.ToArray();
    }

    /// <summary>A CRL of a made-up VPN CA that revokes one serial number, valid for a week.</summary>
    static byte[] Crl()
    {
        var builder = new CertificateRevocationListBuilder();
        builder.AddEntry([0x01, 0x23, 0x45], DateTimeOffset.UtcNow.AddDays(-1));
        var issuer = new X500DistinguishedName("CN=VPNK-CA1");
        var keyId = new X509SubjectKeyIdentifierExtension(new PublicKey(CrlKey), false);
        return builder.Build(issuer, X509SignatureGenerator.CreateForRSA(CrlKey, RSASignaturePadding.Pkcs1),
            new BigInteger(DateTime.UtcNow.Ticks), DateTimeOffset.UtcNow.AddDays(7), HashAlgorithmName.SHA256,
            X509AuthorityKeyIdentifierExtension.CreateFromSubjectKeyIdentifier(keyId));
    }

    /// <summary>
    /// SNTP: answers each client request (mode 3) with a server reply (mode 4) that carries the
    /// request's transmit time as originate time and this machine's time as receive and transmit time.
    /// </summary>
    static void StartTimeServer()
    {
        var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123));
        Task.Run(async () =>
        {
            while (true)
            {
                var request = await udp.ReceiveAsync();
                if (request.Buffer.Length < 48 || (request.Buffer[0] & 7) != 3)
                    continue;
                var reply = new byte[48];
                reply[0] = (byte)((request.Buffer[0] & 0x38) | 4);
                reply[1] = 1;
                "LOCL"u8.CopyTo(reply.AsSpan(12));
                request.Buffer.AsSpan(40, 8).CopyTo(reply.AsSpan(24));
                var now = DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                var stamp = ((ulong)now.TotalSeconds << 32) | (ulong)(now.Ticks % TimeSpan.TicksPerSecond * 0x100000000L / TimeSpan.TicksPerSecond);
                foreach (var at in new[] { 16, 32, 40 })
                    BinaryPrimitives.WriteUInt64BigEndian(reply.AsSpan(at), stamp);
                await udp.SendAsync(reply, request.RemoteEndPoint);
            }
        });
    }
}
