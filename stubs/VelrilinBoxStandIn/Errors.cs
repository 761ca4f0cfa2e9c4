// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
namespace VelrilinBoxStandIn;

/// <summary>The box's JSON error body, which the library turns into a VelrilinBoxException.</summary>
public static class Errors
{
    public static IResult Json(int status, int code, string msg) => Results.Json(new
    {
        MESSAGEID = Guid.NewGuid().ToString(),
        ERROR = true,
        TRACES = new[] { new { code, msg, severity = "ERROR" } }
    }, statusCode: status);
}
