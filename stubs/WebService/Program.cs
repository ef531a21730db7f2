// Stand-in for the app's web service, which can't be reached from here: the OAuth sign-in and
// registration pages, the token endpoint, the api/v1 routes that RalsaTix's ConfigValues and
// RemoteDataAccess call, and the pages the app opens in the browser. The data lives in memory,
// loaded at start from the JSON file named by --data; nothing is written back. Store receipts are
// refused, since the stores can't be reached either. See the root README.md.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

// Serves every route from the one JSON object parsed at start, so all handlers read and change
// that shared object in place. The sign-in and registration pages answer a valid form post by
// redirecting to the client's redirect_uri with a one-use code kept in codes. oauth/token turns
// that code, or a user whose stored facebook_token or apple_user_id matches the request, into a
// random bearer token kept in tokens against the user's id. The middleware looks each api/
// request's token up there and hands the user to the handlers through HttpContext.Items. Since
// codes and tokens live only in memory, a restart ends every session.
var app = WebApplication.CreateBuilder(args).Build();
var db = JsonNode.Parse(File.ReadAllText(app.Configuration["data"] ?? throw new ArgumentException("--data <path> is required")))!.AsObject();
var codes = new Dictionary<string, (string Client, string Redirect, string User)>();
var tokens = new Dictionary<string, string>();
var gate = new SemaphoreSlim(1);

// One request at a time over the store; every api/ route needs a bearer token from oauth/token.
app.Use(async (c, next) =>
{
    await gate.WaitAsync();
    try
    {
        if (c.Request.Path.StartsWithSegments("/api"))
        {
            var auth = c.Request.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth[7..].Trim(), out var id) || Find("users", id) is not JsonObject user)
            {
                c.Response.StatusCode = 401;
                c.Response.Headers.WWWAuthenticate = "Bearer";
                await c.Response.WriteAsync("Sign in first: a valid bearer token is required.");
                return;
            }
            c.Items["user"] = user;
        }
        await next();
    }
    finally { gate.Release(); }
});

#region Sign-in

app.MapMethods("/oauth/authorize", ["GET", "POST"], (HttpRequest r) => SignIn(r, false));
app.MapMethods("/oauth/register", ["GET", "POST"], (HttpRequest r) => SignIn(r, true));

app.MapPost("/oauth/token", async (HttpRequest r) =>
{
    var b = await Body(r);
    var client = Client(S(b?["client_id"]), S(b?["redirect_uri"]));
    if (client == null || S(client["secret"]) != S(b?["client_secret"]))
        return Err(401, "invalid_client: unknown client, secret or redirect_uri.");
    JsonObject? user = null;
    switch (S(b?["grant_type"]))
    {
        case "authorization_code":
            if (codes.Remove(S(b?["code"]), out var code) && code.Client == S(client["id"]) && code.Redirect == S(b?["redirect_uri"]))
                user = Find("users", code.User);
            break;
        case "assertion":
            user = Users().FirstOrDefault(u => S(b?["assertion"]) != "" && S(u["facebook_token"]) == S(b?["assertion"]));
            break;
        case "apple":
            user = Users().FirstOrDefault(u => S(b?["user_id"]) != "" && S(u["apple_user_id"]) == S(b?["user_id"]));
            break;
        default:
            return Err(400, "unsupported_grant_type");
    }
    if (user == null)
        return Err(400, "invalid_grant: the code or account is not known.");
    var token = NewToken();
    tokens[token] = S(user["id"]);
    return Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
});

async Task<IResult> SignIn(HttpRequest r, bool register)
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
    string P(string k) => (form?[k].ToString() is { Length: > 0 } v ? v : r.Query[k].ToString()).Trim();
    if (Client(P("client_id"), P("redirect_uri")) == null || P("response_type") != "code")
        return Err(400, "Unknown client_id or redirect_uri, or response_type is not code.");
    var error = "";
    if (form != null)
    {
        JsonObject? user = null;
        if (!register)
        {
            user = Users().FirstOrDefault(u => P("username") != "" && P("password") == S(u["password"])
                && (P("username").Equals(S(u["email"]), StringComparison.OrdinalIgnoreCase) || P("username").Equals(S(u["username"]), StringComparison.OrdinalIgnoreCase)));
            error = user == null ? "Wrong user name or password." : "";
        }
        else if (new[] { "first_name", "last_name", "email", "password" }.Any(k => P(k) == "") || !P("email").Contains('@'))
            error = "Fill in every field with a valid e-mail address.";
        else if (Users().Any(u => P("email").Equals(S(u["email"]), StringComparison.OrdinalIgnoreCase)))
            error = "An account with that e-mail address already exists.";
        else
        {
            user = new JsonObject { ["id"] = NextId("users"), ["first_name"] = P("first_name"), ["last_name"] = P("last_name"), ["email"] = P("email"),
                ["password"] = P("password"), ["locale"] = "en", ["username"] = "", ["avatar"] = "", ["language"] = "", ["subscriptions"] = new JsonArray() };
            List("users").Add(user);
        }
        if (user != null)
        {
            var code = NewToken();
            codes[code] = (P("client_id"), P("redirect_uri"), S(user["id"]));
            var state = P("state") == "" ? "" : "&state=" + Uri.EscapeDataString(P("state"));
            return Results.Redirect(P("redirect_uri") + (P("redirect_uri").Contains('?') ? "&" : "?") + "code=" + code + state);
        }
    }
    var fields = register
        ? new[] { ("first_name", "First name", "text"), ("last_name", "Last name", "text"), ("email", "E-mail", "email"), ("password", "Password", "password") }
        : new[] { ("username", "User name or e-mail", "text"), ("password", "Password", "password") };
    var html = $"<p style='color:red'>{H(error)}</p><form method='post'>"
        + string.Concat(new[] { "client_id", "redirect_uri", "response_type", "state" }.Select(k => $"<input type='hidden' name='{k}' value='{H(P(k))}'>"))
        + string.Concat(fields.Select(f => $"<p><label>{f.Item2}<br><input name='{f.Item1}' type='{f.Item3}' value='{(f.Item3 == "password" ? "" : H(P(f.Item1)))}'></label></p>"))
        + $"<button type='submit'>{(register ? "Register" : "Sign in")}</button></form>";
    return Html(register ? "Create an account" : "Sign in", html, error == "" ? 200 : register ? 422 : 401);
}

#endregion

#region Profile

app.MapGet("/api/v1/profile", (HttpContext c) => Json(Profile(Me(c))));

app.MapMethods("/api/v1/profile", ["PATCH"], async (HttpContext c) =>
{
    var b = await Body(c.Request);
    var me = Me(c);
    var name = S(Attr(b, "name")).Trim();
    if (name != "" && Taken(name, me))
        return Err(422, "That user name is already taken.");
    if (name != "")
        me["username"] = name;
    foreach (var k in new[] { "avatar", "timezone", "newsletter_opt_in" })
        if (Attr(b, k) != null)
            me[k] = S(Attr(b, k));
    return Json(Profile(me));
});

app.MapGet("/api/v1/profile/username_exists", (HttpContext c, string? username) =>
    Json(new JsonObject { ["meta"] = new JsonObject { ["exists"] = Taken((username ?? "").Trim(), Me(c)) } }));

#endregion

#region Disciplines

app.MapGet("/api/v1/disciplines", (HttpRequest r, string? locale, string? filter) =>
{
    var items = Items("disciplines").Where(d => string.IsNullOrEmpty(locale) || S(d["locale"]) == locale);
    if (!string.IsNullOrWhiteSpace(filter))
        items = items.Where(d => new[] { d["theme"], d["body"], d["prayer"] }.Concat(d["scripture_references"]?.AsArray().Select(s => s?["scripture_reference"]) ?? [])
            .Any(t => S(t).Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase)));
    return Json(Page(items.OrderByDescending(d => S(d["meditation_date"])).ThenByDescending(d => (int?)d["id"]), r, Discipline));
});

app.MapGet("/api/v1/disciplines/{id}", (string id) => One(Find("disciplines", id), Discipline));
app.MapGet("/api/v1/disciplines/{id}/lectionary_week", (string id) =>
    One(Find("lectionary_weeks", S(Find("disciplines", id)?["lectionary_week_id"])), w => Res("lectionary_weeks", w, "title", "year", "lectionary_week", "scripture_overview", "reflection", "week_span", "audio_url")));
app.MapGet("/api/v1/disciplines/{id}/author", (string id) => One(Find("authors", S(Find("disciplines", id)?["author_id"])), a =>
{
    var author = Res("authors", a, "name", "location", "bio");
    author["attributes"]!["image"] = new JsonObject { ["versions"] = new JsonObject { ["thumb"] = S(a["image"]) } };
    return author;
}));
app.MapGet("/api/v1/bible_verses/{id}", (string id) => One(Find("bible_verses", id), v => Res("bible_verses", v, "text", "book", "chapter", "verse")));
app.MapGet("/api/v1/authors/{id}/blog_posts", (string id) =>
    Json(new JsonObject { ["data"] = Arr(Items("blog_posts").Where(p => S(p["author_id"]) == id).Select(p => Res("blog_posts", p, "title"))) }));

#endregion

#region Comments

app.MapGet("/api/v1/disciplines/{id}/comments", (HttpRequest r, string id) => Find("disciplines", id) == null ? Err(404, "No such discipline.")
    : Json(Page(Items("comments").Where(x => S(x["discipline_id"]) == id).OrderByDescending(x => S(x["created_at"])).ThenByDescending(x => (int?)x["id"]), r, Comment)));

app.MapPost("/api/v1/disciplines/{id}/comments", async (HttpContext c, string id) =>
{
    var body = S(Attr(await Body(c.Request), "body")).Trim();
    if (Find("disciplines", id) == null)
        return Err(404, "No such discipline.");
    if (body == "")
        return Err(422, "A comment needs a body.");
    var comment = new JsonObject { ["id"] = NextId("comments"), ["discipline_id"] = id, ["user_id"] = S(Me(c)["id"]), ["body"] = body, ["created_at"] = DateTime.UtcNow.ToString("o") };
    List("comments").Add(comment);
    return Json(new JsonObject { ["data"] = Comment(comment) }, 201);
});

#endregion

#region Bookmarks

app.MapGet("/api/v1/bookmarks", (HttpContext c) =>
{
    var mine = MyBookmarks(c).OrderByDescending(x => S(x["created_at"])).ToList();
    var disciplines = mine.Select(x => S(x["discipline_id"])).Distinct().Select(id => Find("disciplines", id)).OfType<JsonObject>();
    return Json(new JsonObject { ["data"] = Arr(mine.Select(Bookmark)), ["included"] = Arr(disciplines.Select(Discipline)) });
});

app.MapPost("/api/v1/bookmarks", async (HttpContext c) =>
{
    var b = await Body(c.Request);
    var disciplineId = S(b?["relationships"]?["bookmarks"]?["data"]?["id"]);
    if (Find("disciplines", disciplineId) == null)
        return Err(422, "A bookmark needs an existing discipline.");
    if (MyBookmarks(c).Any(x => S(x["discipline_id"]) == disciplineId))
        return Err(422, "That discipline is already bookmarked.");
    var bookmark = new JsonObject { ["id"] = NextId("bookmarks"), ["user_id"] = S(Me(c)["id"]), ["discipline_id"] = disciplineId, ["notes"] = S(Attr(b, "note")), ["created_at"] = DateTime.UtcNow.ToString("o") };
    List("bookmarks").Add(bookmark);
    return Json(new JsonObject { ["data"] = Bookmark(bookmark) }, 201);
});

app.MapMethods("/api/v1/bookmarks", ["PATCH"], async (HttpContext c) =>
{
    var b = await Body(c.Request);
    if (MyBookmarks(c).FirstOrDefault(x => S(x["id"]) == S(b?["data"]?["id"])) is not JsonObject bookmark)
        return Err(404, "No such bookmark.");
    bookmark["notes"] = S(Attr(b, "note"));
    return Json(new JsonObject { ["data"] = Bookmark(bookmark) });
});

app.MapDelete("/api/v1/bookmarks/{id}", (HttpContext c, string id) =>
    MyBookmarks(c).FirstOrDefault(x => S(x["id"]) == id) is JsonObject bookmark && List("bookmarks").Remove(bookmark) ? Results.NoContent() : Err(404, "No such bookmark."));

app.MapGet("/api/v1/bookmarks/{id}/discipline", (HttpContext c, string id) =>
    One(Find("disciplines", S(MyBookmarks(c).FirstOrDefault(x => S(x["id"]) == id)?["discipline_id"])), Discipline));

app.MapGet("/api/v1/disciplines/{id}/bookmark", (HttpContext c, string id) =>
    Json(new JsonObject { ["data"] = MyBookmarks(c).FirstOrDefault(x => S(x["discipline_id"]) == id) is JsonObject b ? Bookmark(b) : null }));

#endregion

#region Notifications

app.MapGet("/api/v1/notification_channels", (string? locale, string? type) => Json(new JsonObject
{
    ["data"] = Arr(Items("notification_channels").Where(x => (string.IsNullOrEmpty(locale) || S(x["locale"]) == locale) && (string.IsNullOrEmpty(type) || S(x["type"]) == type))
        .Select(x => new JsonObject { ["id"] = (int?)x["id"], ["type"] = S(x["type"]), ["attributes"] = new JsonObject { ["name"] = S(x["name"]), ["relevant_preferences"] = S(x["relevant_preferences"]), ["locale"] = S(x["locale"]) } }))
}));

app.MapGet("/api/v1/notification_registrations", (HttpContext c, string? type) =>
    Json(new JsonObject { ["data"] = Arr(MyRegistrations(c, type).Select(x => Res("notification_registrations", x, "notification_channel_id", "address", "channel_type"))) }));

app.MapPost("/api/v1/notification_registrations", async (HttpContext c) =>
{
    var b = await Body(c.Request);
    var channel = Find("notification_channels", S(Attr(b, "notification_channel_id")));
    var address = S(Attr(b, "address")).Trim();
    if (channel == null || address == "")
        return Err(422, "A registration needs an existing notification channel and an address.");
    if (MyRegistrations(c, null).FirstOrDefault(x => S(x["notification_channel_id"]) == S(channel["id"]) && S(x["address"]) == address) is not JsonObject registration)
    {
        registration = new JsonObject { ["id"] = NextId("notification_registrations"), ["user_id"] = S(Me(c)["id"]), ["notification_channel_id"] = (int?)channel["id"], ["address"] = address, ["channel_type"] = S(channel["type"]) };
        List("notification_registrations").Add(registration);
    }
    return Json(new JsonObject { ["data"] = Res("notification_registrations", registration, "notification_channel_id", "address", "channel_type") }, 201);
});

app.MapDelete("/api/v1/notification_registrations", (HttpContext c, string? type) =>
{
    if (string.IsNullOrEmpty(type))
        return Err(400, "Name the channel type to delete (?type=mobile_push or ?type=email).");
    foreach (var x in MyRegistrations(c, type).ToList())
        List("notification_registrations").Remove(x);
    return Results.NoContent();
});

#endregion

// Receipts can only be checked with Google Play or the App Store, neither reachable from here.
app.MapPost("/api/v1/receipts/{store:regex(^(google|apple)$)}", (string store) =>
    Err(502, $"The {(store == "google" ? "Google Play" : "App Store")} receipt can't be verified: the store can't be reached. Subscriptions are unchanged."));

#region Browser pages

foreach (var page in new[] { "about", "help", "privacy", "terms" })
    app.MapGet("/" + page, () => Html(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(page), $"<p>{H(S(db["pages"]?[page]))}</p>"));
app.MapGet("/blog/{id}", (string id) => Find("blog_posts", id) is JsonObject p ? Html(S(p["title"]), $"<p>{H(S(p["body"]))}</p>")
    : Find("authors", id) is JsonObject a ? Html(S(a["name"]), string.Concat(Items("blog_posts").Where(x => S(x["author_id"]) == id).Select(x => $"<p><a href='/blog/{x["id"]}'>{H(S(x["title"]))}</a></p>")))
    : Err(404, "No such blog post or author."));
app.MapGet("/disciplines/{id}", (string id) => Find("disciplines", id) is JsonObject d
    ? Html(S(d["theme"]), $"<p>{H(S(d["meditation_date"]))}</p><p>{H(S(d["scripture_references"]?[0]?["scripture_reference"]))}</p><p>Read it in the RalsaTix app.</p>")
    : Err(404, "No such discipline."));
app.MapGet("/users/{userId}/subscriptions/{id}", () => Html("Your subscription", "<p>App Store subscriptions are managed in your device's Apple ID settings.</p>"));
app.MapGet("/subscriptions/cancel", (string? store) => Html("Cancel your subscription", store == "apple"
    ? "<p>Open Settings, tap your name, then Subscriptions, and cancel RalsaTix.</p>"
    : "<p>Open Google Play, tap your profile, then Payments &amp; subscriptions, and cancel RalsaTix.</p>"));

#endregion

app.Run();

#region Helpers

string S(JsonNode? n) => n?.ToString() ?? "";
string H(string s) => WebUtility.HtmlEncode(s);
string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
JsonArray List(string name) => db[name] as JsonArray ?? (JsonArray)(db[name] = new JsonArray())!;
IEnumerable<JsonObject> Items(string name) => List(name).OfType<JsonObject>();
IEnumerable<JsonObject> Users() => Items("users");
JsonObject? Find(string name, string id) => Items(name).FirstOrDefault(x => S(x["id"]) == id);
int NextId(string name) => Items(name).Select(x => int.TryParse(S(x["id"]), out var i) ? i : 0).DefaultIfEmpty(0).Max() + 1;
JsonObject Me(HttpContext c) => (JsonObject)c.Items["user"]!;
JsonObject? Client(string id, string redirect) => Items("clients").FirstOrDefault(x => id != "" && S(x["id"]) == id && S(x["redirect_uri"]) == redirect);
bool Taken(string name, JsonObject me) => Users().Any(u => u != me && name != "" && S(u["username"]).Equals(name, StringComparison.OrdinalIgnoreCase));
IEnumerable<JsonObject> MyBookmarks(HttpContext c) => Items("bookmarks").Where(x => S(x["user_id"]) == S(Me(c)["id"]));
IEnumerable<JsonObject> MyRegistrations(HttpContext c, string? type) =>
    Items("notification_registrations").Where(x => S(x["user_id"]) == S(Me(c)["id"]) && (string.IsNullOrEmpty(type) || S(x["channel_type"]) == type));

async Task<JsonNode?> Body(HttpRequest r)
{
    try { return await JsonNode.ParseAsync(r.Body); } catch { return null; }
}

// The JSON:API resources' attributes come with or without the "data" wrapper.
JsonNode? Attr(JsonNode? b, string name) => b?["data"]?["attributes"]?[name] ?? b?["attributes"]?[name];
JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());
IResult Json(JsonNode n, int status = 200) => Results.Text(n.ToJsonString(), "application/json", statusCode: status);
IResult Err(int status, string text) => Results.Text(text, "text/plain", statusCode: status);
IResult One(JsonObject? x, Func<JsonObject, JsonObject> map) => x == null ? Err(404, "Not found.") : Json(new JsonObject { ["data"] = map(x) });
IResult Html(string title, string body, int status = 200) => Results.Content(
    $"<!DOCTYPE html><html><head><meta name='viewport' content='width=device-width'><title>{H(title)}</title></head><body><h1>{H(title)}</h1>{body}</body></html>", "text/html", statusCode: status);

JsonObject Res(string type, JsonObject x, params string[] fields) => new()
{
    ["id"] = S(x["id"]),
    ["type"] = type,
    ["attributes"] = new JsonObject(fields.Select(f => KeyValuePair.Create(f, x[f]?.DeepClone())))
};

JsonObject Page(IEnumerable<JsonObject> items, HttpRequest r, Func<JsonObject, JsonObject> map)
{
    var size = (int?)db["page_size"] ?? 10;
    var all = items.ToList();
    var page = int.TryParse(r.Query["page"], out var p) && p > 1 ? p : 1;
    return new JsonObject
    {
        ["data"] = Arr(all.Skip((page - 1) * size).Take(size).Select(map)),
        ["meta"] = new JsonObject { ["page_count"] = (all.Count + size - 1) / size }
    };
}

JsonObject Discipline(JsonObject d)
{
    var x = Res("disciplines", d, "theme", "prayer", "body", "meditation_date", "image_credit", "image_original_source_url", "scripture_references");
    x["attributes"]!["image"] = new JsonObject { ["url"] = S(d["image"]), ["versions"] = new JsonObject { ["square"] = S(d["image_square"] ?? d["image"]) } };
    x["attributes"]!["comments_count"] = Items("comments").Count(c => S(c["discipline_id"]) == S(d["id"]));
    return x;
}

JsonObject Comment(JsonObject c)
{
    var x = Res("comments", c, "body", "created_at");
    var u = Find("users", S(c["user_id"]));
    x["attributes"]!["user_profile"] = new JsonObject
    {
        ["username"] = S(u?["username"]) is { Length: > 0 } n ? n : S(u?["first_name"]),
        ["image"] = new JsonObject { ["versions"] = new JsonObject { ["thumb"] = S(u?["avatar"]) } }
    };
    return x;
}

JsonObject Bookmark(JsonObject b)
{
    var x = Res("bookmarks", b, "notes", "created_at");
    x["id"] = (int?)b["id"];
    x["relationships"] = new JsonObject { ["discipline"] = new JsonObject { ["data"] = new JsonObject { ["type"] = "disciplines", ["id"] = S(b["discipline_id"]) } } };
    return x;
}

// "disciplines" is accessible only while a subscription whose product carries it is running.
JsonObject Profile(JsonObject u)
{
    var subscriptions = new JsonArray();
    var access = new List<string>();
    foreach (var s in u["subscriptions"]?.AsArray().OfType<JsonObject>() ?? [])
    {
        if (Find("products", S(s["product_id"])) is not JsonObject p)
            continue;
        var now = DateTime.UtcNow;
        var active = DateTime.TryParse(S(s["valid_from"]), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var from)
            && DateTime.TryParse(S(s["valid_to"]), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var to) && from <= now && now < to;
        var properties = p["properties"]?.AsArray().Select(S).ToList() ?? [];
        if (active)
            access.AddRange(properties.Except(access));
        subscriptions.Add(new JsonObject
        {
            ["id"] = (int?)s["id"],
            ["product"] = new JsonObject { ["name"] = S(p["name"]), ["description"] = S(p["description"]), ["price"] = (double?)p["price"], ["interval"] = S(p["interval"]) },
            ["product_properties"] = Arr(properties.Select(x => (JsonNode)x)),
            ["valid_from"] = S(s["valid_from"]),
            ["valid_to"] = S(s["valid_to"]),
            ["active"] = active,
            ["trial"] = (bool?)s["trial"] ?? false,
            ["auto_renew"] = (bool?)s["auto_renew"] ?? false,
            ["mobile_subscription"] = (bool?)s["mobile_subscription"] ?? false
        });
    }
    return new JsonObject
    {
        ["id"] = (int?)u["id"],
        ["first_name"] = S(u["first_name"]),
        ["last_name"] = S(u["last_name"]),
        ["locale"] = S(u["locale"]),
        ["email"] = S(u["email"]),
        ["accessible_properties"] = Arr(access.Select(x => (JsonNode)x)),
        ["subscriptions"] = subscriptions,
        ["profile"] = new JsonObject { ["username"] = S(u["username"]), ["image"] = new JsonObject { ["url"] = S(u["avatar"]) }, ["language"] = S(u["language"]), ["timezone"] = S(u["timezone"]) }
    };
}

#endregion
