// Stand-in for the Bend back-end server (the game server with statistics and an admin API), which is
// not part of this project. It answers the calls the admin app makes (src/API.cs) from data held in
// memory, loaded at start from data.json or from the file given by --data <path> (config key Data).
// Start: dotnet run --project stubs/Bend -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using static Role;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors();
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
});
var app = builder.Build();
var db = Store.Load(app.Configuration["Data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
var auth = new Auth();

// Paths may end in "/". CORS (any origin, header and method) runs before routing and the token
// check, so every answer, 401 and 403 included, carries its headers.
app.Use((context, next) =>
{
    var path = context.Request.Path.Value!;
    if (path.Length > 1 && path.EndsWith('/'))
    {
        context.Request.Path = path.TrimEnd('/');
    }
    return next(context);
});
app.UseCors(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
app.UseRouting();

// Endpoints for the roles named (none named: any signed-in user): without a valid "token" header
// 401, with another role 403.
RouteGroupBuilder Roles(params int[] roles) => app.MapGroup("").AddEndpointFilter(async (context, next) =>
{
    var user = auth.User(context.HttpContext, db.Users);
    if (user is null)
    {
        return Results.StatusCode(401);
    }
    if (roles.Length > 0 && !roles.Contains(user.Role))
    {
        return Results.StatusCode(403);
    }
    context.HttpContext.Items["user"] = user;
    return await next(context);
});
var signedIn = Roles();
var stats = Roles(SuperAdmin, Admin, Manager, CasinoAdmin, CasinoSupport, Support, Accountant);
var support = Roles(SuperAdmin, Admin, Manager, CasinoAdmin, CasinoSupport, Support);
var bookkeeping = Roles(SuperAdmin, Admin, Manager, CasinoAdmin, Accountant);
var casinos = Roles(SuperAdmin, Admin, Manager, Accountant);
var managers = Roles(SuperAdmin, Admin, Manager, CasinoAdmin);
var admins = Roles(SuperAdmin, Admin);
var superAdmins = Roles(SuperAdmin);

// ---- Open: health, currency rates, sign-in
app.MapGet("health", () => new { Status = "Healthy" });
app.MapGet("currency/getRate/{code}", (string code) => Rate(code, false));
app.MapGet("currency/getRateRare/{code}", (string code) => Rate(code, true));
app.MapPost("auth/login", (LoginRequest body) =>
{
    var user = db.Users.FirstOrDefault(u => u.Login == body.Login && u.Password == body.Password);
    // A refused sign-in is a bare 401: the login page says itself what went wrong.
    return user is null || user.IsBlocked ? Results.StatusCode(401)
        : Results.Ok(LoginResponse(user, user.TotpEnabled));
});
app.MapPost("auth/loginTwoFA", (HttpContext context, TwoFARequest body) =>
{
    var user = auth.User(context, db.Users, twoFaStep: true);
    return user is null ? Results.StatusCode(401)
        : !Totp.Check(user.TotpKey, body.Totp) ? Results.StatusCode(401)
        : Results.Ok(LoginResponse(user));
});

// ---- Any signed-in user: token, own password and 2FA
signedIn.MapGet("auth/checkToken", (HttpContext context) => LoginResponse(Me(context)));
signedIn.MapGet("auth/refreshTokenAdmin", (HttpContext context) => LoginResponse(Me(context)));
signedIn.MapPost("auth/userPasswordCheck", (LoginRequest body) =>
    db.Users.Any(u => u.Login == body.Login && u.Password == body.Password) ? Results.Ok() : Fault(400, "WrongPassword", "The password does not fit."));
signedIn.MapPost("auth/enableTwoFA", (HttpContext context, EnableTwoFARequest body) =>
{
    if (!Totp.Check(body.TotpKey, body.TotpVerification))
    {
        return Fault(400, "InvalidTotp", "The 2FA code does not fit the key.");
    }
    Me(context).TotpKey = body.TotpKey;
    Me(context).TotpEnabled = true;
    return Results.Ok();
});
signedIn.MapPost("auth/disableTwoFA", (HttpContext context, TwoFARequest body) =>
{
    if (!Me(context).TotpEnabled || !Totp.Check(Me(context).TotpKey, body.Totp))
    {
        return Fault(400, "InvalidTotp", "The 2FA code is incorrect.");
    }
    Me(context).TotpEnabled = false;
    return Results.Ok();
});
signedIn.MapGet("admin/userData/{login}", (string login) => db.Users.FirstOrDefault(u => u.Login == login) is { } user
    ? Results.Ok(new { User = user.Public() }) : Fault(404, "UnknownUser", $"No user '{login}'."));
signedIn.MapPatch("admin/userUpdatePassword", (HttpContext context, ChangePasswordRequest body) =>
{
    var user = Me(context);
    if (user.Password != body.PasswordOld)
    {
        return Fault(400, "WrongPassword", "The old password is wrong.");
    }
    user.Password = body.Password;
    user.MustNextSetup = false;
    return Results.Ok();
});

// ---- Admin users: SuperAdmin, Admin, Manager, CasinoAdmin
managers.MapGet("admin/users", () => new { Users = db.Users.Select(u => u.Public()) });
managers.MapPut("admin/users", (CreateUserRequest body) =>
{
    if (string.IsNullOrWhiteSpace(body.Login) || db.Users.Any(u => u.Login == body.Login))
    {
        return Fault(400, "UserExists", $"The login '{body.Login}' is empty or taken.");
    }
    db.Users.Add(new User
    {
        Id = db.Users.Max(u => u.Id) + 1, Login = body.Login, Password = body.Password, FirstName = body.FirstName,
        LastName = body.LastName, Role = body.Role, MustNextSetup = true
    });
    return Results.Ok();
});
managers.MapPatch("admin/users", (UpdateUserRequest body) => ChangeUser(body.Id, u => u.Role = body.Role));
managers.MapPost("admin/users/block", (IdRequest body) => ChangeUser(body.Id, u => u.IsBlocked = true));
managers.MapPost("admin/users/unblock", (IdRequest body) => ChangeUser(body.Id, u => u.IsBlocked = false));
managers.MapPatch("admin/userUpdatePasswordDefault", (UpdateUserRequest body) =>
    ChangeUser(db.Users.FirstOrDefault(u => u.Login == body.Login)?.Id ?? 0, u =>
    {
        u.Password = body.Password;
        u.MustNextSetup = true;
        if (body.DisableTwoFa)
        {
            u.TotpEnabled = false;
            u.TotpKey = null;
        }
    }));

// ---- Royal jackpot (lists: all statistics roles) and campaigns (JawsAPI): SuperAdmin, Admin, Manager, CasinoAdmin
stats.MapGet("royalJackpot/listConfig", () => new { Jackpot_Configs = db.JackpotConfigs });
stats.MapGet("royalJackpot/list", () => new { Jackpot_Cycles = db.JackpotCycles });
managers.MapGet("royalJackpot/listPlus", () => new { Jackpot_Cycles_Plus = db.JackpotCycles });
managers.MapPost("royalJackpot/create", (JsonObject body) =>
{
    body["Id"] = db.JackpotConfigs.Select(c => (int?)c["Id"] ?? 0).DefaultIfEmpty().Max() + 1;
    db.JackpotConfigs.Add(body);
    return Results.Ok();
});
managers.MapPost("royalJackpot/update", (JsonObject body) =>
{
    var index = db.JackpotConfigs.FindIndex(c => (int?)c["Id"] == (int?)body["Id"]);
    if (index < 0)
    {
        return Fault(404, "UnknownJackpot", $"No jackpot config {body["Id"]}.");
    }
    db.JackpotConfigs[index] = body;
    return Results.Ok();
});
managers.MapGet("jaws/campaigns", () => new { Campaigns = db.Campaigns });
managers.MapPost("jaws/campaigns", (JsonObject body) =>
{
    db.Campaigns.Add(body);
    return Results.Ok();
});

// ---- Games (lists: all statistics roles), players, devices, replays: SuperAdmin, Admin; plugins: SuperAdmin
stats.MapGet("admin/games", () => db.Games);
stats.MapGet("admin/multigames", () => db.Multigames);
admins.MapPatch("admin/games", (GamePatch body) =>
{
    var game = db.Games.FirstOrDefault(g => g.Name == body.Name);
    if (game is null)
    {
        return Fault(404, "UnknownGame", $"No game '{body.Name}'.");
    }
    game.BetSetDefinitionId = body.BetSetDefinitionId;
    game.Enabled = body.Enabled;
    game.EnabledFilters = body.Filters ?? "";
    return Results.Ok();
});
admins.MapGet("admin/betSetDefinitions", () => db.BetSetDefinitions);
admins.MapGet("admin/filters", () => new { db.Filters });
admins.MapGet("admin/players", () => new { db.Players });
admins.MapPost("admin/players/block", (IdRequest body) => ChangePlayer(body.Id, p => p.IsBlocked = true));
admins.MapPost("admin/players/unblock", (IdRequest body) => ChangePlayer(body.Id, p => p.IsBlocked = false));
admins.MapGet("admin/getBalance/{id}", (int id) => db.Players.FirstOrDefault(p => p.Id == id) is { } player
    ? Results.Ok(player.Balance) : Fault(404, "UnknownPlayer", $"No player {id}."));
admins.MapGet("admin/players/{id}/transactions", (int id) => db.Transactions.Where(t => (int?)t["PlayerId"] == id));
admins.MapPut("admin/players/{id}/transactions/{amount}", (int id, string amount) =>
{
    // The app writes the amount with its culture's decimal comma ("-12,5").
    var value = decimal.Parse(amount.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
    var player = db.Players.FirstOrDefault(p => p.Id == id);
    if (player is null || player.Balance + value < 0)
    {
        return Fault(400, "TransactionRefused", player is null ? $"No player {id}." : "The balance would go below zero.");
    }
    player.Balance += value;
    db.Transactions.Add(new JsonObject { ["PlayerId"] = id, ["Amount"] = value });
    return Results.Ok();
});
admins.MapGet("sessionStats/summaryDevice/{from}/{to}", (string from, string to, HttpRequest request) =>
    new { Device = Store.DeviceSums(db.Select(request.Query, Store.Date(from), Store.Date(to))) });
admins.MapGet("sessionStats/agentsSummary/{from}/{to}", (string from, string to, HttpRequest request) => new
{
    Agents = Store.Rows(db.Select(request.Query, Store.Date(from), Store.Date(to))).GroupBy(x => x.S.agent ?? "")
        .Select(g => Store.Stat(g).With("Agent", g.Key))
});
admins.MapPost("game/getReplayLink", (HttpRequest request, ReplayLinkRequest body) =>
    new { ReplayLink = $"{request.Scheme}://{request.Host}/replay/{body.SessionId}/{body.RoundNumber}" });
superAdmins.MapGet("admin/plugins", () => new { db.Plugins });
superAdmins.MapGet("admin/availablePlugins", () => new { Plugins = db.AvailablePlugins });
superAdmins.MapPut("admin/plugins", (Plugin body) =>
{
    if (db.Plugins.Any(p => p.PackageName == body.PackageName))
    {
        return Fault(400, "PluginInstalled", $"'{body.PackageName}' is installed already.");
    }
    db.Plugins.Add(body);
    return Results.Ok();
});
// Matched by package name only: the app deletes with the new version when it changes one.
superAdmins.MapPost("admin/plugins/delete", (Plugin body) => db.Plugins.RemoveAll(p => p.PackageName == body.PackageName) > 0
    ? Results.Ok() : Fault(404, "UnknownPlugin", $"'{body.PackageName}' is not installed."));
superAdmins.MapGet("admin/restartServer", () => Results.Ok());

// ---- Statistics, computed from the sessions and their rounds: all seven staff roles, but casinos/summary/total
// and /month: SuperAdmin, Admin, Manager, Accountant; bookkeeping summaries: those and CasinoAdmin
stats.MapGet("bendStats/casinos", () => db.Casinos);
stats.MapGet("bookkeeping/getCasinoName", () => db.Casinos.Select(c => c.casinoName));
stats.MapGet("bookkeeping/id/{name}", (string name) => db.Casinos.FirstOrDefault(c => c.casinoName == name) is { } casino
    ? Results.Ok(new { Casino = casino }) : Fault(404, "UnknownCasino", $"No casino '{name}'."));
stats.MapGet("bookkeeping/summary/totalFreeSpin/{id}", (int id) => new { Casino_Statistics = CasinoMonths(id, freeOnly: true) });
bookkeeping.MapGet("bookkeeping/summary/total/{id}", (int id) => new { Casino_Statistics = CasinoMonths(id, freeOnly: false) });
bookkeeping.MapGet("bookkeeping/summary/week/{id}", (int id) =>
    new { Casino_Summary = Recent("Week", s => s.idCasino == id) });
bookkeeping.MapGet("bookkeeping/summary/month/{id}", (int id) =>
    new { Casino_Summary = Recent("Month", s => s.idCasino == id) });
stats.MapGet("casinos/summary/week", () => new { Casino_Summary = Recent("Week", s => true) });
casinos.MapGet("casinos/summary/month", () => new { Casino_Summary = Recent("Month", s => true) });
casinos.MapGet("casinos/summary/total/{from}/{to}", (string from, string to) => new
{
    Casino_Statistics = Store.Rows(Span(from, to)).GroupBy(x => x.S.idCasino).Select(g => Store.Stat(g, "WRTP").With("CasinoName", CasinoName(g.Key)))
});

stats.MapGet("dashboard/todayStats", () => new { Today = Store.Stat(Store.Rows(db.Between(Store.Now.Date, Store.Now.Date.AddDays(1)))) });
stats.MapGet("dashboard/activeSessionsNumber", () => db.Sessions.Count(s => s.datetimeClosed is null));
stats.MapGet("dashboard/DailyBetMonths", () =>
{
    var month = Store.Bucket(Store.Now, "Month");
    decimal Bet(string game, DateTime start) => Store.Rows(db.Between(start, start.AddMonths(1).AddTicks(-1)).Where(s => s.gameName == game)).Sum(x => x.R.Bet);
    return new { Games = db.Games.Select(g => new { GameName = g.Name, BetThisMonth = Bet(g.Name, month), BetLastMonth = Bet(g.Name, month.AddMonths(-1)) }) };
});

stats.MapGet("gameDetail/summary/{from}/{to}/{game}", (string from, string to, string game) =>
    new { Game = Store.Stat(Store.Rows(Span(from, to).Where(s => db.GameIs(s, game)))).With("GameName", game) });
stats.MapGet("gameDetail/gameStatistics/{from}/{to}/{interval}/{game}", (string from, string to, string interval, string game) =>
    new { Games = Store.ByInterval(Store.Rows(Span(from, to).Where(s => db.GameIs(s, game))), interval, Store.Date(from), End(to)).Select(o => o.With("GameName", game)) });
stats.MapGet("gameDetail/clusters/{from}/{to}/{game}", (string from, string to, string game) =>
{
    // Rounds grouped by their bet: (0, 5], (5, 10], (10, 20], (20, 50], (50, 10000] as the page labels them; empty groups left out.
    decimal[] edges = { 0, 5, 10, 20, 50, 10000 };
    var rows = Store.Rows(Span(from, to).Where(s => db.GameIs(s, game))).ToList();
    return new
    {
        Games = edges.Zip(edges.Skip(1))
            .Select(e => (Min: e.First, Max: e.Second, Rows: rows.Where(x => x.R.Bet > e.First && x.R.Bet <= e.Second).ToList()))
            .Where(c => c.Rows.Count > 0)
            .Select(c => Store.Stat(c.Rows).With("ClusterMin", c.Min).With("ClusterMax", c.Max))
    };
});
stats.MapGet("gameCompare/gamesStatistics/{from}/{to}/{interval}", (string from, string to, string interval, string? names) => new
{
    Games = (names ?? "").Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .SelectMany(name => Store.ByInterval(Store.Rows(Span(from, to).Where(s => s.gameName == name)), interval, Store.Date(from), End(to)).Select(o => o.With("GameName", name)))
});
stats.MapGet("gameCompare/summaries/{from}/{to}", (string from, string to) => new { Games = PerGame(Store.Rows(Span(from, to))) });
stats.MapGet("gameCompare/summariesFreeRounds/{from}/{to}", (string from, string to) =>
    new { Games = PerGame(Store.Rows(Span(from, to)).Where(x => x.R.FreeBet > 0)) });
stats.MapGet("gameCompare/playedGames", () => db.Games.Where(g => db.Sessions.Any(s => s.gameName == g.Name)));
stats.MapGet("gameCompare/playedMultigames", () =>
    db.Multigames.Where(m => db.Games.Any(g => g.GroupName == m.Name && db.Sessions.Any(s => s.gameName == g.Name))));

stats.MapGet("playerStats/playersdetail/{from}/{to}/{player}", (string from, string to, int player) =>
{
    var rows = Store.Rows(Span(from, to).Where(s => s.idPlayer == player)).ToList();
    var top = rows.GroupBy(x => x.S.gameName).MaxBy(g => g.Sum(x => x.R.Bet));
    var bet = rows.Sum(x => x.R.Bet);
    return new { Player = Store.Stat(rows).With("TopGame", top?.Key).With("TopGameRatio", bet == 0 ? 0 : Math.Round(top!.Sum(x => x.R.Bet) / bet, 4)) };
});
stats.MapGet("playerStats/statistics/{from}/{to}/{interval}", (string from, string to, string interval) =>
    new { Players = Store.ByInterval(Store.Rows(Span(from, to)), interval, Store.Date(from), End(to)) });
stats.MapGet("playerStats/playerRetention/{from}/{to}/{interval}/{player}", (string from, string to, string interval, int player) =>
    new { Players = Store.ByInterval(Store.Rows(Span(from, to).Where(s => s.idPlayer == player)), interval, Store.Date(from), End(to)) });
stats.MapGet("playerStats/getSelectedPlayerId/{login}", (string login) =>
    db.Players.FirstOrDefault(p => string.Equals(p.Login, login, StringComparison.OrdinalIgnoreCase)) is { } player
        ? Results.Ok(player.Id) : Fault(404, "UnknownPlayer", $"No player '{login}'."));
stats.MapGet("playerStats/getLoginFromId/{id}", (int id) => db.Players.FirstOrDefault(p => p.Id == id) is { } player
    ? Results.Ok(player.Login) : Fault(404, "UnknownPlayer", $"No player {id}."));

// ---- Sessions, rounds, recon queue, tables: SuperAdmin, Admin, Manager, CasinoAdmin, CasinoSupport, Support
support.MapGet("sessionStats/summary/{from}/{to}", (string from, string to, HttpRequest request) =>
    new { Sessions = db.Select(request.Query, Store.Date(from), Store.Date(to)).Where(s => s.datetimeClosed is not null).Select(db.SessionRow) });
support.MapGet("sessionStats/activeSessions/{from}/{to}", (string from, string to, HttpRequest request) =>
    new { Sessions = db.Select(request.Query, Store.Date(from), Store.Date(to)).Where(s => s.datetimeClosed is null).Select(db.SessionRow) });
support.MapGet("sessionStats/session", (HttpRequest request) =>
    new { Sessions = db.Select(request.Query, DateTime.MinValue, DateTime.MaxValue).Select(db.SessionRow) });
support.MapGet("sessionStats/rounds/{sid}", (Guid sid) =>
    new { Rounds = db.Sessions.Where(s => s.idSession == sid).SelectMany(s => s.Rounds).Select(Store.RoundRow) });
// RoundNumber is answered 1-based: the app goes on to /sessionsClosed/{Sid}/{RoundNumber}, which reads it so.
support.MapGet("sessionStats/externalIdDecode/{externalId}", (string externalId) =>
    Store.Rows(db.Sessions).FirstOrDefault(x => x.R.ExternalId == externalId) is { R: not null } hit
        ? Results.Ok(new { Sid = hit.S.idSession.ToString(), RoundNumber = hit.R.RoundNumber + 1 })
        : Fault(404, "UnknownExternalId", $"No round with external id '{externalId}'."));
support.MapGet("reconqueue/getReconQueueList", () => new { ReconQueues = db.ReconQueue });
support.MapPost("reconqueue/delete", (JsonObject body) => db.ReconQueue.RemoveAll(r => (string?)r["Key"] == (string?)body["Key"]) > 0
    ? Results.Ok() : Fault(404, "UnknownRecon", "No such entry in the recon queue."));
support.MapGet("admin/multiplayerTablesOverview", () => db.MultiplayerTables);

app.Run();

static User Me(HttpContext context) => (User)context.Items["user"]!;

static IResult Fault(int status, string code, string message) =>
    Results.Json(new { Fault = new { Code = code, Message = message } }, statusCode: status);

object LoginResponse(User user, bool twoFaPending = false) => new { BearerToken = auth.Token(user, twoFaPending), Currency = db.Currency };

// Rate = CZK for Amount units of the currency (as the Czech national bank's fixing gives it).
IResult Rate(string code, bool rare) => db.Currencies.FirstOrDefault(c => (string?)c["Code"] == code && ((bool?)c["Rare"] ?? false) == rare) is { } c
    ? Results.Ok(new { Code = code, Rate = (decimal)c["Rate"]!, Amount = (decimal)c["Amount"]! })
    : Results.NotFound();

IResult ChangeUser(int id, Action<User> change) => ChangeIn(db.Users.FirstOrDefault(u => u.Id == id), change, $"No user {id}.");

IResult ChangePlayer(int id, Action<Player> change) => ChangeIn(db.Players.FirstOrDefault(p => p.Id == id), change, $"No player {id}.");

IResult ChangeIn<T>(T? item, Action<T> change, string missing) where T : class
{
    if (item is null)
    {
        return Fault(404, "NotFound", missing);
    }
    change(item);
    return Results.Ok();
}

IEnumerable<Session> Span(string from, string to) => db.Between(Store.Date(from), End(to));

// A "to" at midnight is the last day of a date-only range (the pages' day pickers) and counts whole.
DateTime End(string to) => Store.Date(to) is var end && end.TimeOfDay == TimeSpan.Zero ? end.AddDays(1).AddTicks(-1) : end;

// One Stat per week of the last 10 (for "Week") or month of the last 24 (for "Month") up to the newest
// with rounds (a current week or month without rounds yet is left out), those between without rounds
// as zeros: the pages compare each interval with the row after it.
IEnumerable<JsonObject> Recent(string interval, Func<Session, bool> which)
{
    var rows = Store.Rows(db.Sessions.Where(which)).ToList();
    for (int i = interval == "Week" ? 9 : 23; i >= 0; i--)
    {
        var start = interval == "Week" ? Store.Bucket(Store.Now, "Week").AddDays(-7 * i) : Store.Bucket(Store.Now, "Month").AddMonths(-i);
        var end = interval == "Week" ? start.AddDays(7) : start.AddMonths(1);
        if (!rows.Any(x => x.S.datetimeCreated >= start))
        {
            yield break;
        }
        yield return Store.Stat(rows.Where(x => x.S.datetimeCreated >= start && x.S.datetimeCreated < end)).With("IntervalStartDate", start);
    }
}

string CasinoName(int id) => db.Casinos.FirstOrDefault(c => c.idCasino == id)?.casinoName ?? "";

IEnumerable<JsonObject> CasinoMonths(int id, bool freeOnly) =>
    Store.ByInterval(Store.Rows(db.Sessions.Where(s => s.idCasino == id)).Where(x => !freeOnly || x.R.FreeBet > 0), "Month", "WRTP")
        .Select(o => o.With("CasinoName", CasinoName(id)));

IEnumerable<JsonObject> PerGame(IEnumerable<(Session S, Round R)> rows) =>
    rows.GroupBy(x => x.S.gameName).Select(g => Store.Stat(g).With("GameName", g.Key));

record LoginRequest(string? Login, string? Password);
record TwoFARequest(string? Totp);
record EnableTwoFARequest(string? TotpKey, string? TotpVerification);
record IdRequest(int Id);
record UpdateUserRequest(int Id, int Role, string? Login, string? Password, bool DisableTwoFa);
record ChangePasswordRequest(string? Password, string? PasswordOld);
record CreateUserRequest(string? Login, string? Password, string? FirstName, string? LastName, int Role);
record GamePatch(string? Name, int BetSetDefinitionId, bool Enabled, string? Filters);
record ReplayLinkRequest(Guid SessionId, int RoundNumber);
