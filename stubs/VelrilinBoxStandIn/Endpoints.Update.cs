// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Text.Json;
using System.Text.RegularExpressions;

namespace VelrilinBoxStandIn;

/// <summary>
/// Box and card-terminal updates. The box offers the firmware versions it knows (from its update
/// server after a refresh, or from an uploaded .sig + .zip pair), each newer or not than its own
/// firmware; terminals get offers for their model. An update that is set becomes a status row
/// whose step advances by one with every status read (the box's own rows: SHORTNAME "kocobox").
/// </summary>
public static class UpdateEndpoints
{
    /// <summary>The firmware versions the box's update server offers.</summary>
    static readonly string[] ServerFirmware = ["3.5.2", "4.2.10", "4.2.12"];

    public static void Map(WebApplication app)
    {
        app.MapPost(Resx.Get("RetrieveUpdateInfoSuffix"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
                box.KnownFirmware.AddRange(ServerFirmware.Except(box.KnownFirmware).ToList());
            return Refreshed();
        });

        app.MapPost(Resx.Get("GetUpdateDataSuffix"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
                return Results.Json(box.BoxOffers());
        });

        app.MapPost(Resx.Get("PostUpdateCardTerminals"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
            {
                var rows = box.TerminalOffers();
                return Results.Json(new { rows, total = rows.Count });
            }
        });

        app.MapPost(Resx.Get("PerformUpdateSuffix"), async (HttpContext ctx) =>
        {
            var body = await ctx.Request.ReadFromJsonAsync<PerformRequest>();
            var box = ctx.Box();
            lock (box)
            {
                var tasks = new List<UpdateTask>();
                if (body?.CONNUPDATE is { } c)
                {
                    var offer = box.BoxOffers().FirstOrDefault(o => o.IS_NEWER && o.UPDATE_ID == c.GetValueOrDefault("UPDATE_ID"));
                    if (offer == null)
                        return NotOffered(c.GetValueOrDefault("UPDATE_ID"));
                    tasks.Add(new UpdateTask(offer.SHORTNAME, offer.FW_VERSION, offer.VENDOR_ID, "", c.GetValueOrDefault("EXECUTIONTIME")));
                }
                foreach (var u in body?.CTUPDATES ?? [])
                {
                    var offer = box.TerminalOffers().FirstOrDefault(o => o.IS_NEWER && o.CTID == u.GetValueOrDefault("CTID") && o.UPDATE_ID == u.GetValueOrDefault("UPDATE_ID"));
                    if (offer == null)
                        return NotOffered(u.GetValueOrDefault("UPDATE_ID"));
                    tasks.Add(new UpdateTask(offer.SHORTNAME, offer.FW_VERSION, offer.VENDOR_ID, "CTID: " + offer.CTID, u.GetValueOrDefault("EXECUTIONTIME")));
                }
                if (tasks.Count == 0)
                    return Errors.Json(StatusCodes.Status400BadRequest, 20100, "Kein Update angegeben");
                foreach (var task in tasks)
                {
                    task.UPDATE_ID = box.UpdateTasks.Max(t => t.UPDATE_ID) + 1;
                    box.UpdateTasks.Add(task);
                }
                return Results.Json(new { OK = true });
            }
        });

        // Answers the rows as they are, then moves every running one a step on. An update that
        // moves from its restart step to finished is installed: a terminal is then on its new
        // firmware, the box restarts (as on Reboot) and comes back on its new firmware.
        app.MapGet(Resx.Get("CheckUpdateStatus"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
            {
                var text = JsonSerializer.Serialize(box.UpdateTasks);
                foreach (var task in box.UpdateTasks)
                {
                    if (!task.Advance())
                        continue;
                    var terminal = box.CardTerminals.FirstOrDefault(t => task.ADDITIONAL_INFO == "CTID: " + t.CTID);
                    if (terminal != null)
                        terminal.PRODUCTINFORMATION__VERSION = task.FW_VERSION;
                    else
                    {
                        box.FwVersion = task.FW_VERSION;
                        box.Restart();
                    }
                }
                return Results.Content(text, "application/json");
            }
        });

        // A .zip is taken only after the .sig of the same name; its version (from "-v<version>-")
        // is then offered.
        app.MapPost(Resx.Get("UploadUpdateFile"), async (HttpContext ctx) =>
        {
            var file = (await ctx.Request.ReadFormAsync()).Files["file"];
            if (file == null)
                return Errors.Json(StatusCodes.Status400BadRequest, 400, "Keine Datei");
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            var box = ctx.Box();
            lock (box)
            {
                string? error = null;
                var version = Regex.Match(file.FileName, @"-v(\d+(\.\d+)+)-").Groups[1].Value;
                if (Path.GetExtension(file.FileName) == ".zip")
                {
                    if (!box.UpdateUploads.ContainsKey(Path.ChangeExtension(file.FileName, ".sig")))
                        error = "Signaturdatei fehlt";
                    else if (version == "")
                        error = "Keine Version im Dateinamen";
                    else if (!box.KnownFirmware.Contains(version))
                        box.KnownFirmware.Add(version);
                }
                else if (Path.GetExtension(file.FileName) != ".sig")
                    error = "Dateityp nicht unterstützt";
                if (error == null)
                    box.UpdateUploads[file.FileName] = bytes.ToArray();
                return Results.Json(new { OK = error == null, errorInSysLog = error ?? "" });
            }
        });
    }

    /// <summary>The answer of a refresh (update data, card terminal data).</summary>
    public static IResult Refreshed() => Results.Json(new Dictionary<string, object>
    {
        ["MESSAGEID"] = Guid.NewGuid().ToString(),
        ["KONNEKTOR-ERROR"] = false,
        ["TRACES"] = Array.Empty<object>()
    });

    static IResult NotOffered(string? updateId)
        => Errors.Json(StatusCodes.Status400BadRequest, 20101, $"Update {updateId} wird nicht angeboten");

    record PerformRequest(Dictionary<string, string?>? CONNUPDATE, List<Dictionary<string, string?>>? CTUPDATES);
}

/// <summary>An update offer of the box (CTID null) or of a card terminal.</summary>
public record UpdateOffer(string? CTID, string SHORTNAME, string VENDOR_ID, string HW_VERSION, string FW_VERSION_CURRENT, string FW_VERSION)
{
    public string UPDATE_ID => $"{SHORTNAME}-{FW_VERSION}";
    public string UPDATE_ID_SUFFIX => CTID == null ? "OPB" : "KT";
    public bool IS_NEWER => Version.Parse(FW_VERSION) > Version.Parse(FW_VERSION_CURRENT);
    public bool DEPENDSONCT => false;
    public long EXECUTIONTIME => 0;
    public int check => 0;
}

/// <summary>An update that was set, with the step it has reached.</summary>
public class UpdateTask(string shortName, string fwVersion, string vendorId, string additionalInfo, string? executionTime, bool done = false)
{
    /// <summary>The steps in order; 4 ends an update, 7 would be a failure.</summary>
    static readonly (long Step, string Name, string Desc)[] Steps =
    [
        (1, "SCHEDULED", "Update geplant"), (2, "DOWNLOADING", "Update wird geladen"),
        (3, "VERIFYING", "Update wird geprüft"), (5, "INSTALLING", "Update wird installiert"),
        (6, "RESTARTING", "Neustart"), (4, "FINISHED", "Update abgeschlossen")
    ];

    int index = done ? Steps.Length - 1 : 0;

    public long UPDATE_ID { get; set; }
    public string SHORTNAME => shortName;
    public string FW_VERSION => fwVersion;
    public string VENDOR_ID => vendorId;
    public string ADDITIONAL_INFO => additionalInfo;
    public string EXECUTIONTIME { get; } = executionTime ?? DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
    public string EXECUTIONERROR => "";
    public long UPDATE_STATUS_STEP => Steps[index].Step;
    public string UPDATE_STATUS_ENUM_NAME => Steps[index].Name;
    public string UPDATE_STATUS_DESC => Steps[index].Desc;

    /// <summary>Moves a step on; true when this step finished the update.</summary>
    public bool Advance()
    {
        if (index == Steps.Length - 1)
            return false;
        index++;
        return index == Steps.Length - 1;
    }
}

public partial class BoxState
{
    /// <summary>Firmware versions the box can offer; empty until the first refresh or upload.</summary>
    public readonly List<string> KnownFirmware = new();

    /// <summary>Uploaded update files by file name.</summary>
    public readonly Dictionary<string, byte[]> UpdateUploads = new();

    List<UpdateTask>? updateTasks;

    /// <summary>The update status rows; at first one finished box update and one terminal update.</summary>
    public List<UpdateTask> UpdateTasks => updateTasks ??=
    [
        new("kocobox", FwVersion, "VLRN", "", "01.02.2024 03:00:00", true) { UPDATE_ID = 1 },
        new("ORGA6141", "3.8.0", "Ingenico", "CTID: CT_ID_0001", "01.02.2024 03:30:00", true) { UPDATE_ID = 2 }
    ];

    public List<UpdateOffer> BoxOffers()
        => KnownFirmware.Select(v => new UpdateOffer(null, "kocobox", "VLRN", "2.0.0", FwVersion, v)).ToList();

    public List<UpdateOffer> TerminalOffers() => CardTerminals.Select(t => new UpdateOffer(t.CTID, t.PRODUCTINFORMATION__NAME,
        t.PRODUCTINFORMATION__HERSTELLER, "1.0.0", t.PRODUCTINFORMATION__VERSION, TerminalFirmware[t.PRODUCTINFORMATION__NAME])).ToList();
}
