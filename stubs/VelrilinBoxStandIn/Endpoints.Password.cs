// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
namespace VelrilinBoxStandIn;

/// <summary>
/// The info service (302 while the initial password is set, else the product information) and
/// the password change form, which redirects to a page with "changepwderror" when it refuses.
/// </summary>
public static class PasswordEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet(Resx.Get("RetrieveInfoservice"), (HttpContext ctx) =>
        {
            var box = ctx.Box();
            lock (box)
            {
                if (box.Password == Resx.Get("InitialPassword"))
                    return Results.Redirect(Resx.Get("ChangePwdUriSufix"));
                return Results.Json(new Dictionary<string, string>
                {
                    ["PRODUCTINFORMATION_FW_VERSION"] = box.FwVersion,
                    ["PRODUCTINFORMATION_SERIALNUMBER"] = box.Serial
                });
            }
        });

        app.MapPost(Resx.Get("ChangePwdUriSufix"), async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            string newPassword = form[Resx.Get("NewPasswordText")].ToString();
            var box = ctx.Box();
            bool changed;
            lock (box)
            {
                changed = form[Resx.Get("ChangePasswordText")] == Resx.Get("ChangePasswordValue")
                    && form[Resx.Get("PasswordText")] == box.Password
                    && newPassword.Length > 0
                    && form[Resx.Get("NewPasswordConfirmationtext")] == newPassword;
                if (changed)
                    box.Password = newPassword;
            }
            return SessionEndpoints.SeeOther(ctx, Resx.Get("StartPage") + (changed ? "" : "?changepwderror=1"));
        });
    }
}
