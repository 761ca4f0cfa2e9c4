// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
namespace VelrilinBoxStandIn;

/// <summary>
/// Which box a request talks to, and its session checks. Every endpoint needs a logged-in
/// session unless it is marked Public() (no session) or SessionOnly() (logged in, but no X-TOKEN
/// yet: the V2 start page that hands out the token). A V2 box wants the header X-TOKEN on every
/// other request.
/// </summary>
public static class Access
{
    sealed class PublicMark;
    sealed class SessionOnlyMark;

    public static TBuilder Public<TBuilder>(this TBuilder b) where TBuilder : IEndpointConventionBuilder
        => b.WithMetadata(new PublicMark());

    public static TBuilder SessionOnly<TBuilder>(this TBuilder b) where TBuilder : IEndpointConventionBuilder
        => b.WithMetadata(new SessionOnlyMark());

    public static BoxState Box(this HttpContext ctx) => (BoxState)ctx.Items[typeof(BoxState)]!;

    /// <summary>The session named by the request's JSESSIONID cookie, or null.</summary>
    public static Session? BoxSession(this HttpContext ctx) => ctx.Box().FindSession(ctx.Request.Cookies["JSESSIONID"]);

    /// <summary>Runs after routing, before the endpoint.</summary>
    public static async Task Check(HttpContext ctx, RequestDelegate next)
    {
        if (ctx.Connection.LocalPort == Program.OutsidePort)
        {
            await next(ctx);
            return;
        }
        var box = BoxState.All[ctx.Connection.LocalIpAddress!];
        if (box.DownUntil > DateTime.UtcNow)
        {
            ctx.Abort();
            return;
        }
        ctx.Items[typeof(BoxState)] = box;
        var metadata = ctx.GetEndpoint()?.Metadata;
        if (metadata?.GetMetadata<PublicMark>() == null)
        {
            var session = ctx.BoxSession();
            if (session == null || !session.LoggedIn)
            {
                ctx.Response.Redirect(Resx.Get("LoginUriSuffix"));
                return;
            }
            if (box.Version == 2 && metadata?.GetMetadata<SessionOnlyMark>() == null
                && (session.Token == null || ctx.Request.Headers["X-TOKEN"] != session.Token))
            {
                await Errors.Json(StatusCodes.Status403Forbidden, 403, "X-TOKEN missing or wrong").ExecuteAsync(ctx);
                return;
            }
        }
        await next(ctx);
    }
}
