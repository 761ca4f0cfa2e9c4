// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
namespace VelrilinBoxStandIn;

/// <summary>
/// Session and login. V1: the init page hands out JSESSIONID. V2: the init page sets no cookie,
/// the login answer sets the session cookie and the start page the X-TOKEN cookie. Login answers
/// 303; its Location holds "error" when user or password is wrong.
/// </summary>
public static class SessionEndpoints
{
    public static void Map(WebApplication app)
    {
        var startPage = Resx.Get("StartPage");
        var loginPage = Resx.Get("LoginUriSuffix");

        // Init, Ping and Admin.
        app.MapGet(Resx.Get("InitUriSuffix"), (HttpContext ctx) =>
        {
            if (ctx.Box().Version == 1 && ctx.BoxSession() == null)
                SetCookie(ctx, "JSESSIONID", ctx.Box().NewSession().Id);
            return Html("init");
        }).Public();

        app.MapGet("/", () => Html("Velrilin box")).Public();
        app.MapGet(loginPage, () => Html("login")).Public();

        app.MapPost(loginPage, async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            if (form[Resx.Get("LoginKeyText")] != Resx.Get("LoginValueText"))
                return Errors.Json(StatusCodes.Status400BadRequest, 400, "unknown action");
            var box = ctx.Box();
            var session = box.Version == 1 ? ctx.BoxSession() : null;
            if (session == null)
            {
                session = box.NewSession();
                SetCookie(ctx, "JSESSIONID", session.Id);
            }
            lock (box)
            {
                session.LoggedIn = form[Resx.Get("LoginUserNameText")] == Resx.Get("DefaultUserName")
                    && form[Resx.Get("LoginPasswordText")] == box.Password;
            }
            return SeeOther(ctx, session.LoggedIn ? startPage : loginPage + "?error=1");
        }).Public();

        // The start page hands a V2 session its X-TOKEN.
        app.MapGet(startPage, (HttpContext ctx) =>
        {
            var session = ctx.BoxSession()!;
            if (ctx.Box().Version == 2)
            {
                session.Token ??= Guid.NewGuid().ToString("N");
                SetCookie(ctx, "X-TOKEN", session.Token);
            }
            return Html("start");
        }).SessionOnly();
    }

    public static IResult SeeOther(HttpContext ctx, string location)
    {
        ctx.Response.Headers.Location = location;
        return Results.StatusCode(StatusCodes.Status303SeeOther);
    }

    static void SetCookie(HttpContext ctx, string name, string value)
        => ctx.Response.Headers.Append("Set-Cookie", $"{name}={value}; Path=/");

    static IResult Html(string title)
        => Results.Content($"<html><head><title>{title}</title></head><body></body></html>", "text/html");
}
