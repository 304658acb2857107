// Stand-in for the Bend back-end: the data it holds in memory, loaded at start from a JSON file,
// and the plain sums its statistics answers are made of. JSON names are those the admin app reads.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

// AccessRole numbers: None=0, User=1, SuperAdmin=2, Admin=3, Manager=4, CasinoAdmin=5,
// CasinoSupport=6, Support=7, Accountant=8, PasswordReset=9.
static class Role
{
    public const int SuperAdmin = 2, Admin = 3, Manager = 4, CasinoAdmin = 5, CasinoSupport = 6, Support = 7, Accountant = 8;
}

class User
{
    public int Id { get; set; }
    public string Login { get; set; } = "";
    public string? Password { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public int Role { get; set; }
    public bool IsBlocked { get; set; }
    public bool TotpEnabled { get; set; }
    public string? TotpKey { get; set; }
    public bool MustNextSetup { get; set; }

    /// <summary>The AdminUser the app reads (no password or key).</summary>
    public object Public() => new { Id, Login, FirstName, LastName, Role, IsBlocked, TotpEnabled };
}

class Player
{
    public int Id { get; set; }
    public string Login { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public bool IsBlocked { get; set; }
    public decimal Balance { get; set; }
}

record Casino(int idCasino, string casinoName);

record Plugin(string PackageName, string Version);

class Game
{
    public string Name { get; set; } = "";
    public string? GroupName { get; set; }
    public bool Enabled { get; set; }
    public int BetSetDefinitionId { get; set; }
    public string EnabledFilters { get; set; } = "";
}

class Session
{
    public Guid idSession { get; set; }
    public int idCasino { get; set; }
    public int idPlayer { get; set; }
    public string gameName { get; set; } = "";
    public DateTime datetimeCreated { get; set; }
    public DateTime? datetimeClosed { get; set; }
    public string? agent { get; set; }
    public JsonObject? deviceInfo { get; set; }
    public decimal StartCredit { get; set; } = 1000;
    public List<Round> Rounds { get; set; } = new();
}

class Round
{
    public int RoundNumber { get; set; }
    public DateTime Started { get; set; }
    public DateTime? Confirmed { get; set; }
    public string ExternalId { get; set; } = "";
    public int? TableRoundNumber { get; set; }
    public decimal Bet { get; set; }
    public decimal Win { get; set; }
    public decimal JackpotWin { get; set; }
    public decimal FreeBet { get; set; }
    public decimal FinalCredit { get; set; }
    /// <summary>The round result; a plain reel result is made at load when the file has none.</summary>
    public JsonObject? Result { get; set; }
}

class Store
{
    public string Currency { get; set; } = "CZK";
    public List<User> Users { get; set; } = new();
    public List<Player> Players { get; set; } = new();
    public List<JsonObject> Transactions { get; set; } = new();
    public List<Casino> Casinos { get; set; } = new();
    public List<Game> Games { get; set; } = new();
    public List<Game> Multigames { get; set; } = new();
    public List<JsonObject> BetSetDefinitions { get; set; } = new();
    public List<string> Filters { get; set; } = new();
    public List<Plugin> Plugins { get; set; } = new();
    public List<Plugin> AvailablePlugins { get; set; } = new();
    public List<JsonObject> ReconQueue { get; set; } = new();
    public List<JsonObject> MultiplayerTables { get; set; } = new();
    public List<JsonObject> JackpotConfigs { get; set; } = new();
    public List<JsonObject> JackpotCycles { get; set; } = new();
    public List<JsonObject> Currencies { get; set; } = new();
    public List<JsonObject> Campaigns { get; set; } = new();
    public List<Session> Sessions { get; set; } = new();

    /// <summary>Local wall-clock time without an offset, to the second (dates are sent that way).</summary>
    public static DateTime Now
    {
        get
        {
            var now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }
    }

    public static Store Load(string path)
    {
        var root = JsonNode.Parse(File.ReadAllText(path))!;
        ResolveDates(root, Now);
        var store = root.Deserialize<Store>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
        store.Sessions.ForEach(Fill);
        return store;
    }

    /// <summary>A date written "now-2.03:15" is 2 days 3 h 15 min before start; "now+…" is after it.</summary>
    static void ResolveDates(JsonNode? node, DateTime now)
    {
        var children = node switch
        {
            JsonObject o => o.Select(p => (Set: (Action<JsonNode>)(v => o[p.Key] = v), Node: p.Value)).ToList(),
            JsonArray a => a.Select((n, i) => (Set: (Action<JsonNode>)(v => a[i] = v), Node: n)).ToList(),
            _ => new()
        };
        foreach (var (set, child) in children)
        {
            if (child is JsonValue v && v.TryGetValue(out string? s) && s.Length > 4 && s.StartsWith("now"))
            {
                var span = TimeSpan.Parse(s[4..], CultureInfo.InvariantCulture);
                set(s[3] == '-' ? now - span : now + span);
            }
            else
            {
                ResolveDates(child, now);
            }
        }
    }

    /// <summary>Numbers the rounds, gives them times, external ids, running credit and a result.</summary>
    static void Fill(Session s)
    {
        var credit = s.StartCredit;
        for (int i = 0; i < s.Rounds.Count; i++)
        {
            var r = s.Rounds[i];
            r.RoundNumber = i;
            r.Started = s.datetimeCreated.AddMinutes(i + 1);
            r.Confirmed = r.Started.AddSeconds(4);
            r.ExternalId = $"{s.idSession:N}"[..8] + "-" + (i + 1);
            credit += r.Win + r.JackpotWin - (r.Bet - r.FreeBet);
            r.FinalCredit = credit;
            r.Result ??= ReelResult(s.gameName, r);
        }
    }

    /// <summary>A reel result with one 5x3 spin and a WIN_LINE action when the round won.</summary>
    static JsonObject ReelResult(string game, Round r)
    {
        var actions = new JsonArray();
        if (r.Win > 0)
        {
            actions.Add(new JsonObject
            {
                ["Type"] = "WIN_LINE", ["Bet"] = r.Bet, ["Factor"] = r.Win / r.Bet, ["Symbol"] = 4, ["Multiplier"] = 1,
                ["WinLineType"] = "LINE", ["Length"] = 3, ["LineIndex"] = 0, ["Slots"] = JsonNode.Parse("[[0,1],[1,1],[2,1]]"), ["NumWilds"] = 0
            });
        }
        return new JsonObject
        {
            ["GameName"] = game, ["TotalBet"] = r.Bet, ["TotalWin"] = r.Win + r.JackpotWin, ["JackpotWin"] = r.JackpotWin,
            ["Balance"] = r.FinalCredit, ["Memory"] = "",
            ["Results"] = new JsonArray(new JsonObject
            {
                ["PartResults"] = new JsonArray(new JsonObject
                {
                    ["SpinMatrix"] = JsonNode.Parse("[[1,4,2],[3,4,5],[2,4,1],[5,0,3],[0,2,4]]"),
                    ["ReelActions"] = actions,
                    ["SpinActions"] = new JsonArray()
                })
            })
        };
    }

    /// <summary>A date from a path: "yyyy-MM-dd HH:mm:ss" (URL-decoded), or any invariant form.</summary>
    public static DateTime Date(string text) =>
        DateTime.TryParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? d : DateTime.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Start of the Date, Week (from Sunday) or Month the time falls in, at midnight.</summary>
    public static DateTime Bucket(DateTime time, string interval) => interval switch
    {
        "Week" => time.Date.AddDays(-(int)time.DayOfWeek),
        "Month" => new DateTime(time.Year, time.Month, 1),
        _ => time.Date
    };

    public IEnumerable<Session> Between(DateTime from, DateTime to) =>
        Sessions.Where(s => s.datetimeCreated >= from && s.datetimeCreated <= to);

    /// <summary>True when the session is of the game, or of a game in the multigame of that name.</summary>
    public bool GameIs(Session s, string name) =>
        s.gameName == name || Games.Any(g => g.Name == s.gameName && g.GroupName == name);

    /// <summary>Sessions in the dates, narrowed by the query's GameNameSelect (a name or [A,B]),
    /// CasinoNameSelect (0 = all), SessionSelect and PlayerSelect (player id); empty = all.</summary>
    public IEnumerable<Session> Select(IQueryCollection query, DateTime from, DateTime to)
    {
        var games = query["GameNameSelect"].ToString().Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        int.TryParse(query["CasinoNameSelect"], out var casino);
        var sid = query["SessionSelect"].ToString();
        var player = query["PlayerSelect"].ToString();
        return Between(from, to).Where(s => (games.Length == 0 || games.Any(g => GameIs(s, g)))
            && (casino == 0 || s.idCasino == casino)
            && (sid == "" || string.Equals(s.idSession.ToString(), sid, StringComparison.OrdinalIgnoreCase))
            && (player == "" || s.idPlayer.ToString() == player));
    }

    public static IEnumerable<(Session S, Round R)> Rows(IEnumerable<Session> sessions) =>
        sessions.SelectMany(s => s.Rounds.Select(r => (s, r)));

    /// <summary>Sums of the rounds: Netto = Bet - Win - Jackpot, RTP = Win/Bet, wRTP = (Win+Jackpot)/Bet,
    /// AvgBet = Bet/Spins; wrtp names the last (the casino statistics spell it WRTP).</summary>
    public static JsonObject Stat(IEnumerable<(Session S, Round R)> rows, string wrtp = "wRTP")
    {
        var list = rows.ToList();
        decimal bet = list.Sum(x => x.R.Bet), win = list.Sum(x => x.R.Win), jackpot = list.Sum(x => x.R.JackpotWin);
        return new JsonObject
        {
            ["Bet"] = bet, ["Win"] = win, ["Jackpot"] = jackpot, ["Netto"] = bet - win - jackpot,
            ["Spins"] = list.Count, ["Sessions"] = list.Select(x => x.S).Distinct().Count(),
            ["Players"] = list.Select(x => x.S.idPlayer).Distinct().Count(),
            ["AvgBet"] = Ratio(bet, list.Count), ["RTP"] = Ratio(win, bet), [wrtp] = Ratio(win + jackpot, bet)
        };
    }

    static decimal Ratio(decimal a, decimal b) => b == 0 ? 0 : Math.Round(a / b, 4);

    /// <summary>One Stat per Date, Week or Month that has rounds, with its IntervalStartDate.</summary>
    public static IEnumerable<JsonObject> ByInterval(IEnumerable<(Session S, Round R)> rows, string interval, string wrtp = "wRTP") =>
        rows.GroupBy(x => Bucket(x.S.datetimeCreated, interval)).OrderBy(g => g.Key)
            .Select(g => Stat(g, wrtp).With("IntervalStartDate", g.Key));

    /// <summary>One Stat per Date, Week or Month from the one that from falls in to to, those without
    /// rounds as zeros: the pages compare each interval with the row after it.</summary>
    public static IEnumerable<JsonObject> ByInterval(IEnumerable<(Session S, Round R)> rows, string interval, DateTime from, DateTime to)
    {
        var stats = ByInterval(rows, interval).ToDictionary(o => o["IntervalStartDate"]!.GetValue<DateTime>());
        for (var start = Bucket(from, interval); start <= to; start = interval == "Month" ? start.AddMonths(1) : start.AddDays(interval == "Week" ? 7 : 1))
        {
            yield return stats.GetValueOrDefault(start) ?? Stat(Enumerable.Empty<(Session, Round)>()).With("IntervalStartDate", start);
        }
    }

    /// <summary>The session row the session screens read (deviceInfo as JSON text). Its win, like a
    /// round row's, includes the jackpot: the screens show win - jackpotWin beside the jackpot.</summary>
    public object SessionRow(Session s)
    {
        decimal bet = s.Rounds.Sum(r => r.Bet), jackpot = s.Rounds.Sum(r => r.JackpotWin), win = s.Rounds.Sum(r => r.Win) + jackpot;
        var free = s.Rounds.Where(r => r.FreeBet > 0).ToList();
        return new
        {
            idSession = s.idSession.ToString(), s.idCasino, s.idPlayer, Players.FirstOrDefault(p => p.Id == s.idPlayer)?.Login,
            s.gameName, bet, win, jackpotWin = jackpot, netto = bet - win, rounds = s.Rounds.Count,
            freeRounds = free.Count, freeBet = free.Sum(r => r.FreeBet), freeWin = free.Sum(r => r.Win),
            s.datetimeCreated, s.datetimeClosed, deviceInfo = s.deviceInfo?.ToJsonString(), s.agent
        };
    }

    public static object RoundRow(Round r) => new
    {
        r.RoundNumber, r.Started, r.Confirmed, r.ExternalId, r.TableRoundNumber, Resultdata = r.Result!.ToJsonString(),
        r.Bet, Win = r.Win + r.JackpotWin, r.JackpotWin, r.FreeBet, r.FinalCredit
    };

    /// <summary>The sessions' deviceInfo objects added up key by key (StyleInfo.desktop, …_bet, …).</summary>
    public static JsonObject DeviceSums(IEnumerable<Session> sessions)
    {
        var sum = new JsonObject();
        foreach (var info in sessions.Select(s => s.deviceInfo).OfType<JsonObject>())
        {
            foreach (var (group, values) in info)
            {
                var target = (JsonObject)(sum[group] ??= new JsonObject());
                foreach (var (key, value) in (JsonObject)values!)
                {
                    target[key] = (target[key]?.GetValue<decimal>() ?? 0) + value!.GetValue<decimal>();
                }
            }
        }
        return sum;
    }
}

static class JsonObjectExtensions
{
    public static JsonObject With(this JsonObject o, string key, JsonNode? value)
    {
        o[key] = value;
        return o;
    }
}
