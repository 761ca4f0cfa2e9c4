// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Text.Json.Nodes;

namespace VelrilinBoxStandIn;

/// <summary>
/// The information model (client systems, Mandanten, workplaces, card terminals and their
/// assignments): read as it is kept, and replaced as a whole by a save.
/// </summary>
public static class InfoModelEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet(Resx.Get("InfomodellUriSuffix"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
                return Results.Content(box.InformationModel.ToJsonString(), "application/json");
        });

        app.MapPost(Resx.Get("SaveInfomodellUriSuffix"), async (HttpContext ctx) =>
        {
            if (await ctx.Request.ReadFromJsonAsync<JsonObject>() is not { } model)
                return Errors.Json(StatusCodes.Status400BadRequest, 400, "Kein Informationsmodell");
            var box = ctx.Box();
            lock (box)
                box.InformationModel = model;
            return Results.Json(new { OK = true });
        });
    }
}

public partial class BoxState
{
    /// <summary>Two Mandanten, two client systems, the box's own and two practice workplaces, one assigned terminal.</summary>
    public JsonObject InformationModel = JsonNode.Parse("""
        {
          "CSAPS": [ { "ID_CS": "CS_TI-Assist", "ID_AP": "Konnektor", "ID_M": "M_TI-Assist" },
                     { "ID_CS": "CS_Praxis", "ID_AP": "AP_Empfang", "ID_M": "M_Praxis" },
                     { "ID_CS": "CS_Praxis", "ID_AP": "AP_Sprechzimmer1", "ID_M": "M_Praxis" } ],
          "SMBEN": [ { "ICCSN": "80276883110000118001", "ID": "SMB_Praxis" } ],
          "KARTENTERMINALS": [ { "SLOT_LIST": [ 1, 2, 3, 4 ], "PHYSICAL": true, "ID": "CT_ID_0001" } ],
          "KT2M": [ { "ID_L": "M_Praxis", "ID_R": "CT_ID_0001" } ],
          "MANDANTEN": [ { "ID": "M_TI-Assist" }, { "ID": "M_Praxis" } ],
          "RPINKTS": [],
          "CLIENTSYSTEME": [ { "ID": "CS_TI-Assist" }, { "ID": "CS_Praxis" } ],
          "CS2M": [ { "ID_L": "CS_TI-Assist", "ID_R": "M_TI-Assist" }, { "ID_L": "CS_Praxis", "ID_R": "M_Praxis" } ],
          "AP2M": [ { "ID_L": "Konnektor", "ID_R": "M_TI-Assist" }, { "ID_L": "AP_Empfang", "ID_R": "M_Praxis" },
                    { "ID_L": "AP_Sprechzimmer1", "ID_R": "M_Praxis" } ],
          "SMB2M": [ { "ID_L": "SMB_Praxis", "ID_R": "M_Praxis" } ],
          "ARBEITSPLAETZE": [ { "ID": "Konnektor" }, { "ID": "AP_Empfang" }, { "ID": "AP_Sprechzimmer1" } ],
          "KTE2AP": [],
          "KT2AP": [ { "ID_L": "AP_Empfang", "ID_R": "CT_ID_0001" } ]
        }
        """)!.AsObject();
}
