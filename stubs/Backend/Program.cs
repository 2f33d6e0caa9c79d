// Stand-in for the app's backend servers (main API, sign-in, icon service, image upload, subscription
// API), which cannot be reached here. It is written from the app's own calls and answers them as the
// app parses them, all on one loopback origin; the app is pointed at it with GALSAREX_API_URL.
//   dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
// Data: in memory and in one JSON file, GALSAREX_BACKEND_DATA (default <temp>/galsarex-backend/data.json).
// Access tokens live a day. The subscription check stays a licence check: verify always answers
// "UserNotFound".
using Backend;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// Answers the app's HTTP calls from the data in Store.D, which is loaded once here and written
// back with Store.Save after each change; handlers lock Store.Lock while they look up or change
// that data. A bearer access token is resolved to a user by Caller. Guard answers 401 when the
// token resolves to no user, and GuardProfile also answers 403 when that user's ProfileIds lack
// the profile named in the route or body. The middleware turns JSON, format, cast and argument
// exceptions thrown by a handler into a 400 and logs each request with its final status. A
// repeating activity is kept as one series that Schedule expands into numbered occurrences, and
// deleting one occurrence adds its number to the series' Skips.
Store.Load();
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

const string denied = "{\"Message\":\"Authorization has been denied for this request.\"}";

IResult Json(object o, int status = 200) => Results.Content(JsonConvert.SerializeObject(o, Store.Settings), "application/json; charset=utf-8", null, status);
IResult Message(string text, int status) => Json(new { Message = text }, status);
IResult Denied() => Results.Content(denied, "application/json; charset=utf-8", null, 401);
string Base(HttpRequest r) => r.Scheme + "://" + r.Host;
async Task<T> Body<T>(HttpRequest r) => JsonConvert.DeserializeObject<T>(await new StreamReader(r.Body).ReadToEndAsync(), Store.Settings);
JToken F(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase);
string S(JObject o, string name) => (string)F(o, name);

// Callers hold Store.Lock.
User Caller(HttpRequest r)
{
    string header = r.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") ? Store.UserOfAccessToken(header["Bearer ".Length..].Trim()) : null;
}
bool Owns(User u, string profileId) => profileId != null && u.ProfileIds.Contains(profileId);
IResult Guard(HttpRequest r, out User u) => (u = Caller(r)) == null ? Denied() : null;
IResult GuardProfile(HttpRequest r, string profileId) => Guard(r, out User u) ?? (Owns(u, profileId) ? null : Message("No access to this profile.", 403));

app.Use(async (ctx, next) =>
{
    try
    {
        await next();
    }
    catch (Exception e) when (e is JsonException or FormatException or InvalidCastException or ArgumentException)
    {
        ctx.Response.StatusCode = 400;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync("{\"Message\":\"The request is invalid.\"}");
    }
    Console.WriteLine("Backend - " + ctx.Request.Method + " " + ctx.Request.Path + ctx.Request.QueryString + " -> " + ctx.Response.StatusCode);
});

// ---- Signup
app.MapPost("/api/users", async (HttpRequest r) =>
{
    var b = await Body<JObject>(r);
    string email = S(b, "UserEmail")?.Trim(), password = S(b, "Password");
    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || password != S(b, "ConfirmPassword"))
        return Message("UserEmail and Password are required, and ConfirmPassword must equal Password.", 400);
    lock (Store.Lock)
    {
        if (Store.FindUser(email) != null)
            return Message("User already exists", 409);
        var u = new User { UserId = Store.NewId(), Email = email, FirstName = S(b, "FirstName"), LastName = S(b, "LastName"), Name = S(b, "Name"), PreferedLanguage = S(b, "PreferedLanguage"), Created = DateTime.UtcNow };
        Store.SetPassword(u, password);
        if ((bool?)F(b, "AssociatProfile") == true)
            Store.AddProfile(u, string.IsNullOrEmpty(u.Name) ? u.FirstName : u.Name);
        Store.D.Users.Add(u);
        Store.Save();
        return Json(new { u.UserId });
    }
});

// ---- Sign-in (Auth0-shaped): password grant as a form, refresh grant as JSON
app.MapPost("/oauth/token", async (HttpRequest r) =>
{
    string grant, username = null, password = null, refresh = null;
    if (r.HasFormContentType)
    {
        var f = await r.ReadFormAsync();
        grant = f["grant_type"]; username = f["username"]; password = f["password"]; refresh = f["refresh_token"];
    }
    else
    {
        var b = await Body<JObject>(r);
        grant = S(b, "grant_type"); username = S(b, "username"); password = S(b, "password"); refresh = S(b, "refresh_token");
    }
    lock (Store.Lock)
    {
        if (grant == "password")
        {
            var u = Store.FindUser(username);
            if (u == null || !Store.CheckPassword(u, password))
                return Json(new { error = "invalid_grant", error_description = "Wrong email or password." }, 403);
            var token = Store.IssueAccessToken(u);
            string refreshToken = Store.NewToken();
            Store.D.RefreshTokens[refreshToken] = u.UserId;
            Store.Save();
            // Unlike Auth0, whose id_token is a signed OpenID Connect JWT carrying the user's
            // claims, this id_token is a fresh random token from Store.NewToken and carries
            // nothing.
            return Json(new { access_token = token.Value, refresh_token = refreshToken, id_token = Store.NewToken(), scope = "openid offline_access", expires_in = Store.TokenSeconds, token_type = "Bearer" });
        }
        if (grant == "refresh_token")
        {
            if (refresh == null || !Store.D.RefreshTokens.TryGetValue(refresh, out string userId))
                return Json(new { error = "invalid_grant", error_description = "Unknown or invalid refresh token." }, 403);
            var token = Store.IssueAccessToken(Store.D.Users.First(u => u.UserId == userId));
            Store.Save();
            return Json(new { access_token = token.Value, id_token = Store.NewToken(), scope = "openid offline_access", expires_in = Store.TokenSeconds, token_type = "Bearer" });
        }
        return Json(new { error = "unsupported_grant_type", error_description = "Unsupported grant type." }, 403);
    }
});

app.MapPost("/dbconnections/change_password", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    lock (Store.Lock)
    {
        var u = Store.FindUser(f["email"]);
        if (u != null)
        {
            Store.D.PasswordResets.Add(new PasswordReset { Email = u.Email, Ticket = Store.NewToken(), Created = DateTime.UtcNow });
            Store.Save();
        }
    }
    // Auth0 answers with this text after it emails a reset link, but here no email is sent. A
    // known address only gets a PasswordReset record with a new ticket, which /_standin/password
    // takes to set the password.
    return Json("We've just sent you an email to reset your password.");
});

// ---- Subscriptions: uploads are stored; the verify is a licence check that always refuses.
app.MapGet("/api/{prefix}subscriptions/verify/email/{email}", (string prefix, string email) => Json("UserNotFound"));

app.MapPost("/api/{prefix}subscriptions/insertsubscription", async (HttpRequest r) =>
{
    var b = await Body<JObject>(r);
    string type = S(b, "SubscriptionType") ?? "";
    lock (Store.Lock)
    {
        Store.D.Subscriptions.Add(new Subscription { Email = S(b, "Email"), Service = type.StartsWith("Apple") ? "Apple" : type.StartsWith("Google") ? "Google" : type, Token = S(b, "Token"), Expiry = DateTime.UtcNow.Date.AddMonths(1), Received = DateTime.UtcNow });
        Store.Save();
    }
    return Json("Success");
});

app.MapPost("/api/{prefix}subscriptions/insertexpiration", async (HttpRequest r) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        Store.D.Subscriptions.Add(new Subscription { Email = S(b, "Email"), Service = "Manual", Comment = S(b, "Comment"), Expiry = DateTime.UtcNow.Date.AddDays((int?)F(b, "ExpirationDays") ?? 0), Received = DateTime.UtcNow });
        Store.Save();
    }
    return Json("Success");
});

// ---- Profiles
app.MapGet("/api/profileAccess", (HttpRequest r) =>
{
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        return Json(Store.D.Profiles.Where(p => u.ProfileIds.Contains(p.ProfileId)).ToList());
    }
});

app.MapGet("/api/profiles/{profileId}/profilesettings", (HttpRequest r, string profileId) =>
{
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        return Json(Store.D.Settings[profileId]);
    }
});

// ---- Schedule
app.MapPost("/api/profiles/{profileId}/activities/searchinclusive", async (HttpRequest r, string profileId) =>
{
    var b = await Body<JObject>(r);
    DateTime from = (DateTime)F(b, "startDate"), to = (DateTime)F(b, "endDate");
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        var found = Store.D.Series.Where(s => s.ProfileId == profileId)
            .SelectMany(s => Schedule.Occurrences(s, from, to).Select(k => (s, k, Start: Schedule.StartOf(s, k))))
            .OrderBy(o => o.Start).Select(o => Schedule.Out(o.s, o.k, Base(r))).ToList();
        return Json(found);
    }
});

app.MapPost("/api/activities", async (HttpRequest r) =>
{
    var s = await Body<Series>(r);
    lock (Store.Lock)
    {
        if (GuardProfile(r, s.ProfileId) is IResult no)
            return no;
        if (string.IsNullOrEmpty(s.ActivityId) || Store.D.Series.Any(x => x.ActivityId == s.ActivityId))
            return Message("ActivityId is missing or already used.", 409);
        // The app does not send these two; they come from the profile's settings.
        s.EnableReminderBeforeStart = Store.D.Settings[s.ProfileId].EnableReminderBeforeStart;
        s.ReminderBeforeStart = Store.D.Settings[s.ProfileId].ReminderBeforeStart;
        s.OriginalActivityId = s.ActivityId;
        Store.D.Series.Add(s);
        Store.Save();
        return Json(Schedule.Out(s, 0, Base(r)));
    }
});

// "Update this and the following": the whole series from its first occurrence, else a split.
app.MapPut("/api/activities", async (HttpRequest r) =>
{
    var body = await Body<Series>(r);
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        var old = Store.D.Series.FirstOrDefault(x => x.ActivityId == body.OriginalActivityId) ?? Store.D.Series.FirstOrDefault(x => x.ActivityId == body.ActivityId);
        if (old == null || !Owns(u, old.ProfileId))
            return Message("Activity not found.", 404);
        long k = old.ActivitySchedule.RepeatSettings == 0 ? 0 : Schedule.IndexFor(old, body.ActivityId, body.StartTime);
        body.ProfileId = old.ProfileId;
        body.EnableReminderBeforeStart = old.EnableReminderBeforeStart;
        body.ReminderBeforeStart = old.ReminderBeforeStart;
        if (k == 0)
        {
            body.ActivityId = body.OriginalActivityId = old.ActivityId;
            body.Skips = old.ActivitySchedule.RepeatSettings == body.ActivitySchedule.RepeatSettings ? old.Skips : new List<long>();
            Store.D.Series[Store.D.Series.IndexOf(old)] = body;
        }
        else
        {
            DateTime end = Schedule.StartOf(old, k).AddSeconds(-1);
            if (!old.ActivitySchedule.EnableEndDate || old.ActivitySchedule.EndDate == null || old.ActivitySchedule.EndDate > end)
                old.ActivitySchedule = new RepeatSchedule { ActivityScheduleId = old.ActivitySchedule.ActivityScheduleId, RepeatSettings = old.ActivitySchedule.RepeatSettings, EnableEndDate = true, EndDate = end };
            body.ActivityId = body.OriginalActivityId = Store.NewId();
            body.ActivitySchedule.ActivityScheduleId = Store.NewId();
            Store.D.Series.Add(body);
        }
        Store.Save();
        return Json(Schedule.Out(body, 0, Base(r)));
    }
});

app.MapDelete("/api/activities/batch", async (HttpRequest r) =>
{
    var items = await Body<List<JObject>>(r) ?? new List<JObject>();
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        foreach (var item in items)
        {
            string id = S(item, "ActivityId");
            var s = Store.D.Series.FirstOrDefault(x => x.ActivityId == S(item, "OriginalActivityId")) ?? Store.D.Series.FirstOrDefault(x => x.ActivityId == id);
            if (s == null || !Owns(u, s.ProfileId))
                continue;
            if (s.ActivitySchedule.RepeatSettings == 0)
                Store.D.Series.Remove(s);
            else
                s.Skips.Add(Schedule.IndexFor(s, id, (DateTime)F(item, "StartTime")));
        }
        Store.Save();
        return Results.Ok();
    }
});

app.MapDelete("/api/repeatactivities/multipleActivity", async (HttpRequest r) =>
{
    var item = await Body<JObject>(r);
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        int removed = Store.D.Series.RemoveAll(s => (s.ActivityId == S(item, "OriginalActivityId") || s.ActivityId == S(item, "ActivityId")) && Owns(u, s.ProfileId));
        if (removed == 0)
            return Message("Activity not found.", 404);
        Store.Save();
        return Results.Ok();
    }
});

app.MapPost("/api/activities/premadeschedule", async (HttpRequest r) =>
{
    var b = await Body<JObject>(r);
    string profileId = S(b, "ProfileId");
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        var created = Schedule.Premade(S(b, "Routine"), profileId, S(b, "LanguageCode"), DateTime.UnixEpoch.AddMilliseconds((long)F(b, "StartTime")));
        if (created == null)
            return Message("Unknown routine.", 400);
        Store.D.Series.AddRange(created);
        Store.Save();
        return Json(created.Select(s => Schedule.Out(s, 0, Base(r))).ToList());
    }
});

// ---- Icons and images
app.MapGet("/api/icon", (HttpRequest r) =>
{
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        return Json(Store.D.Icons.Where(i => !i.Deleted && (i.Public || Owns(u, i.ProfileId))).Select(i => Store.IconOut(i, Base(r))).ToList());
    }
});

app.MapGet("/api/icons/categories/all", (HttpRequest r) =>
{
    lock (Store.Lock)
        return Json(Store.D.Categories.Select(c => new
        {
            c.CategoryName,
            Icons = c.IconIds.Select(id => Store.D.Icons.FirstOrDefault(i => i.IconId == id && !i.Deleted)).Where(i => i != null).Select(i => Store.IconOut(i, Base(r))).ToList()
        }).ToList());
});

app.MapGet("/api/icons/settings/updatetoken", () =>
{
    lock (Store.Lock)
        return Results.Text(Store.UpdateToken());
});

app.MapPost("/api/images/icons", async (HttpRequest r) =>
{
    lock (Store.Lock)
        if (Guard(r, out _) is IResult no)
            return no;
    var file = r.HasFormContentType ? (await r.ReadFormAsync()).Files.FirstOrDefault() : null;
    if (file == null || file.Length == 0)
        return Message("No image file in the request.", 400);
    var bytes = new MemoryStream();
    await file.CopyToAsync(bytes);
    string id = Store.NewId();
    lock (Store.Lock)
    {
        Store.D.Images[id] = bytes.ToArray();
        Store.Save();
    }
    return Json(new { Id = id, Url = Base(r) + "/files/icons/" + id });
});

IResult Image(string id)
{
    lock (Store.Lock)
    {
        if (!Store.D.Images.TryGetValue(id, out byte[] bytes))
            return Results.NotFound();
        string type = bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? "image/jpeg" : bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == (byte)'P' ? "image/png" : "application/octet-stream";
        return Results.Bytes(bytes, type);
    }
}

app.MapGet("/files/icons/{id}", (string id) => Image(id));
// The default icon's address in DaltavioActivity.DefaultDaltavioActivity: /icons/<icon id>.svg?…
app.MapGet("/icons/{file}", (string file) => Image(Path.GetFileNameWithoutExtension(file)));

app.MapPost("/api/icon", async (HttpRequest r) =>
{
    var icon = await Body<Icon>(r);
    lock (Store.Lock)
    {
        if (GuardProfile(r, icon.ProfileId) is IResult no)
            return no;
        if (icon.IconId == null || !Store.D.Images.ContainsKey(icon.IconId) || Store.D.Icons.Any(i => i.IconId == icon.IconId && i.ProfileId != icon.ProfileId))
            return Message("Upload the image first; its Id is the IconId.", 404);
        icon.Public = false;
        icon.Deleted = false;
        Store.D.Icons.RemoveAll(i => i.IconId == icon.IconId);
        Store.D.Icons.Add(icon);
        Store.Save();
        return Json(Store.IconOut(icon, Base(r)));
    }
});

app.MapDelete("/api/icon/{iconId}", (HttpRequest r, string iconId) =>
{
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        var icon = Store.D.Icons.FirstOrDefault(i => i.IconId == iconId && !i.Public && !i.Deleted && Owns(u, i.ProfileId));
        if (icon == null)
            return Message("Icon not found.", 404);
        icon.Deleted = true;
        Store.Save();
        return Results.Ok();
    }
});

// ---- Questions and answers
app.MapPost("/api/profiles/{profileId}/questions/search", async (HttpRequest r, string profileId) =>
{
    var b = await Body<JObject>(r);
    DateTime from = (DateTime)F(b, "StartTime"), to = (DateTime)F(b, "EndTime");
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        return Json(Store.D.Questions.Where(q => q.ProfileId == profileId && q.StartTime >= from && q.StartTime <= to).OrderBy(q => q.StartTime)
            .Select(q => new { q.QuestionId, q.ProfileId, q.Title, StartTime = Store.Z(q.StartTime), EndTime = Store.Z(q.EndTime) }).ToList());
    }
});

app.MapPost("/api/profiles/{profileId}/questions/feedback", async (HttpRequest r, string profileId) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        var q = Store.D.Questions.FirstOrDefault(x => x.QuestionId == S(b, "QuestionInstanceId") && x.ProfileId == profileId);
        if (q == null)
            return Message("Question not found.", 404);
        string answerJson = S(b, "AnswerJson");
        q.Answer = new Answer
        {
            Type = (int?)F(b, "Type") ?? 0, AnswerTime = (DateTime)F(b, "AnswerTime"), CreatedOnPhone = (bool?)F(b, "CreatedOnPhone") ?? false,
            AnswerJson = answerJson, Value = answerJson == null ? null : (string)F(JObject.Parse(answerJson), "Value"), Received = DateTime.UtcNow
        };
        Store.Save();
        return Results.Ok();
    }
});

// ---- Activity feedback (early start / early end)
app.MapPost("/api/profiles/{profileId}/activities/feedback", async (HttpRequest r, string profileId) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        string activityId = S(b, "ActivityId");
        if (!Store.D.Series.Any(s => s.ProfileId == profileId && Schedule.IndexOf(s, activityId) != null))
            return Message("Activity not found.", 404);
        Store.D.Feedback.Add(new Feedback { ActivityId = activityId, ProfileId = profileId, Type = (int?)F(b, "Type") ?? 0, FeedbackTime = (DateTime)F(b, "FeedbackTime"), CreatedOnPhone = (bool?)F(b, "CreatedOnPhone") ?? false, Received = DateTime.UtcNow });
        Store.Save();
        return Results.Ok();
    }
});

// ---- Push registration and sync acknowledgements (nothing is delivered from here)
app.MapPost("/api/v2/push", async (HttpRequest r) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        if (Guard(r, out var u) is IResult no)
            return no;
        string deviceToken = S(b, "deviceToken");
        if (string.IsNullOrEmpty(deviceToken))
            return Message("deviceToken is required.", 400);
        Store.D.PushRegistrations.RemoveAll(p => p.DeviceToken == deviceToken);
        Store.D.PushRegistrations.Add(new PushRegistration { UserId = u.UserId, DeviceToken = deviceToken, PushDestination = (int?)F(b, "pushDestination") ?? 0, Updated = DateTime.UtcNow });
        Store.Save();
        return Results.Ok();
    }
});

app.MapPost("/api/profiles/{profileId}/synccomplete", async (HttpRequest r, string profileId) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        if (GuardProfile(r, profileId) is IResult no)
            return no;
        Store.D.SyncAcks.Add(new SyncAck { ProfileId = profileId, SyncId = S(b, "syncId"), RetrievedData = S(b, "retrievedData"), DeviceType = S(b, "deviceType"), Received = DateTime.UtcNow });
        Store.Save();
        return Results.Ok();
    }
});

// ---- Stand-in only (no app calls these): data the real portal would make, and what tests read back.
app.MapPost("/_standin/users/{email}/profiles", async (HttpRequest r, string email) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        var u = Store.FindUser(email);
        if (u == null)
            return Message("User not found.", 404);
        var profile = Store.AddProfile(u, S(b, "ProfileName"));
        Store.Save();
        return Json(profile);
    }
});

app.MapPost("/_standin/profiles/{profileId}/questions", async (HttpRequest r, string profileId) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        if (!Store.D.Profiles.Any(p => p.ProfileId == profileId))
            return Message("Profile not found.", 404);
        var q = new Question { QuestionId = Store.NewId(), ProfileId = profileId, Title = S(b, "Title"), StartTime = (DateTime)F(b, "StartTime"), EndTime = (DateTime)F(b, "EndTime") };
        Store.D.Questions.Add(q);
        Store.Save();
        return Json(new { q.QuestionId, q.ProfileId, q.Title, StartTime = Store.Z(q.StartTime), EndTime = Store.Z(q.EndTime) });
    }
});

// Sets a new password with a ticket from the reset outbox (listed by /_standin/records).
app.MapPost("/_standin/password", async (HttpRequest r) =>
{
    var b = await Body<JObject>(r);
    lock (Store.Lock)
    {
        var ticket = Store.D.PasswordResets.FirstOrDefault(t => t.Ticket == S(b, "Ticket"));
        if (ticket == null || string.IsNullOrEmpty(S(b, "Password")))
            return Message("Unknown ticket or empty password.", 400);
        Store.SetPassword(Store.FindUser(ticket.Email), S(b, "Password"));
        Store.D.PasswordResets.Remove(ticket);
        Store.Save();
        return Results.Ok();
    }
});

app.MapGet("/_standin/records", () =>
{
    lock (Store.Lock)
        return Json(new
        {
            Users = Store.D.Users.Select(u => new { u.UserId, u.Email, u.FirstName, u.LastName, u.Name, u.ProfileIds }),
            Store.D.Profiles, Store.D.Series, Store.D.Questions, Store.D.Feedback, Store.D.PushRegistrations, Store.D.SyncAcks,
            Store.D.Subscriptions, Store.D.PasswordResets
        });
});

app.Run();
