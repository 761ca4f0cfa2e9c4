// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VelrilinBoxStandIn;

/// <summary>
/// The in-memory state of one stand-in box. Each area keeps its own state in its own file as
/// another part of this partial class; handlers that change state lock the box.
/// </summary>
public partial class BoxState
{
    /// <summary>The boxes by the local address their requests arrive on.</summary>
    public static readonly Dictionary<IPAddress, BoxState> All = new();

    public int Version { get; }
    public string Serial { get; }
    public X509Certificate2 Certificate { get; }
    public string Password = Resx.Get("InitialPassword");
    public string FwVersion;
    /// <summary>While this lies in the future the box drops every connection (a reboot).</summary>
    public DateTime DownUntil = DateTime.MinValue;
    public readonly ConcurrentDictionary<string, Session> Sessions = new();

    public BoxState(int version, string serial, string fwVersion)
    {
        Version = version;
        Serial = serial;
        FwVersion = fwVersion;
        Certificate = Program.MakeCertificate($"CN={serial}-VelrilinBox");
    }

    public Session NewSession()
    {
        var session = new Session(RandomNumberGenerator.GetHexString(32));
        Sessions[session.Id] = session;
        return session;
    }

    public Session? FindSession(string? id) => id != null && Sessions.TryGetValue(id, out var s) ? s : null;
}

/// <summary>A session of a box: the JSESSIONID cookie, logged in or not, and (V2) its X-TOKEN.</summary>
public class Session(string id)
{
    public string Id { get; } = id;
    public bool LoggedIn;
    public string? Token;
}
