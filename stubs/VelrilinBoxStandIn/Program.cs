// Stand-in for the Velrilin box (and for the outside servers the library reaches), so
// that TiAssist.Core's jobs can run against something here. It answers on 127.0.0.1 as a V1 box
// and on 127.0.0.2 as a V2 box, each with its own state in memory, over HTTPS on the management
// port and on the SOAP port, with a self-signed certificate per box made at start. Paths, ports
// and form field names come from 002_TiAssistCore/src/TiAssistCore.resx.
// Start: dotnet run --project stubs/VelrilinBoxStandIn
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VelrilinBoxStandIn;

public static class Program
{
    /// <summary>Plain HTTP port on 127.0.0.1 for the outside servers (rollout host, TSL/CRL source).</summary>
    public const int OutsidePort = 8580;

    public static void Main(string[] args)
    {
        Resx.Load();
        BoxState.All[IPAddress.Parse("127.0.0.1")] = new BoxState(1, "SN1234567", "3.5.2");
        BoxState.All[IPAddress.Parse("127.0.0.2")] = new BoxState(2, "SN7654321", "4.2.10");

        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        builder.WebHost.ConfigureKestrel(k =>
        {
            // Client certificates are asked for (the SOAP calls need one the box issued), not required.
            k.ConfigureHttpsDefaults(h => { h.ClientCertificateMode = Microsoft.AspNetCore.Server.Kestrel.Https.ClientCertificateMode.AllowCertificate; h.ClientCertificateValidation = BoxState.IsClientCertificate; });
            foreach (var ip in BoxState.All.Keys)
            {
                foreach (var port in new[] { Resx.Port("VelrilinPort"), Resx.Port("SOAPport") })
                {
                    k.Listen(ip, port, l => l.UseHttps(h => h.ServerCertificateSelector =
                        (c, _) => BoxState.All[((IPEndPoint)c!.LocalEndPoint!).Address].Certificate));
                }
            }
            k.Listen(IPAddress.Loopback, OutsidePort);
        });

        var app = builder.Build();
        app.UseRouting();
        app.Use(Access.Check);
        SessionEndpoints.Map(app);
        PasswordEndpoints.Map(app);
        DeviceEndpoints.Map(app);
        UpdateEndpoints.Map(app);
        CardTerminalEndpoints.Map(app);
        InfoModelEndpoints.Map(app);
        SoapEndpoints.Map(app);
        MaintenanceEndpoints.Map(app);
        SettingsEndpoints.Map(app);
        NetworkEndpoints.Map(app);
        OutsideServers.Map(app);
        app.Run();
    }

    public static X509Certificate2 MakeCertificate(string subject)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pkcs12), null);
    }
}
