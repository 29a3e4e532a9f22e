// Stand-in for the PlayFab client API (PlayFabClientAPI): a game's server in memory, kept in persistentDataPath/playfab.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using static PlayFab.PlayFabErrorCode;
using FB = Facebook.Unity.FB;

namespace PlayFab;

/// <summary>
/// Runs one title in memory, loaded from playfab.json in the current persistent data folder or from
/// the embedded title.json, and saved back after changes. Every public call goes through Call,
/// which answers on a later frame, looks up the logged-in player from the session a login sets, and
/// turns a thrown Fault into the error callback. Changing the data folder reloads the state and
/// drops the session.
/// </summary>
public static class PlayFabClientAPI
{
    sealed class Statistic { public string aggregation = "Last"; public string reset; public DateTime? nextReset; public int version; }
    sealed class Record { public string value; public UserDataPermission permission; public DateTime updated; }
    sealed class Player
    {
        public string id, customId, facebookId, displayName;
        public Dictionary<string, int> currency = new(), stats = new();
        public Dictionary<string, long> statOrder = new();
        public Dictionary<string, Record> data = new();
    }
    sealed class Title
    {
        public string titleId;
        public Dictionary<string, string> titleData = new();
        public Dictionary<string, int> currencies = new();
        public Dictionary<string, Statistic> statistics = new();
        public List<Player> players = new();
        public long changes;
    }
    sealed class Fault : Exception { public readonly PlayFabError error; public Fault(PlayFabError e) : base(e.ErrorMessage) { error = e; } }

    static Title state;
    static string loadedFrom, session;

    static PlayFabClientAPI() => EngineHost.OnReset += () => { state = null; loadedFrom = session = null; };

    /// <summary>The title's state for the current data folder; a weekly statistic past its reset time is cleared here.</summary>
    static Title State
    {
        get
        {
            var file = Path.Combine(Application.persistentDataPath, "playfab.json");
            if (state == null || loadedFrom != file)
            {
                session = null;
                loadedFrom = file;
                using (var r = File.Exists(file) ? new StreamReader(file) : new StreamReader(typeof(PlayFabClientAPI).Assembly.GetManifestResourceStream("title.json")))
                    state = JsonConvert.DeserializeObject<Title>(r.ReadToEnd());
            }
            var now = DateTime.UtcNow;
            // Weekly statistics reset lazily on the first read past nextReset, not on a server
            // schedule; the first pass only sets nextReset, later ones also drop every player's
            // value and bump the version.
            foreach (var s in state.statistics.Where(s => s.Value.reset == "Week" && !(now < s.Value.nextReset)))
            {
                if (s.Value.nextReset != null)
                {
                    foreach (var p in state.players) p.stats.Remove(s.Key);
                    s.Value.version++;
                }
                // Days to the next Monday, from 1 to 7: on a Wednesday (1 - 3 + 6) % 7 + 1 = 5, on
                // a Monday 7, so the reset falls at midnight UTC.
                var monday = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 6) % 7 + 1);
                s.Value.nextReset = DateTime.SpecifyKind(monday, DateTimeKind.Utc);
                Save();
            }
            return state;
        }
    }

    static void Save() => File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(state, Formatting.Indented, new StringEnumConverter()));

    static Fault Err(PlayFabErrorCode code, string message, string field = null) => new Fault(new PlayFabError
    {
        Error = code, ErrorMessage = message,
        HttpCode = code == NotAuthenticated ? 401 : 400,
        ErrorDetails = field == null ? null : new Dictionary<string, List<string>> { [field] = new List<string> { message } },
    });

    /// <summary>Answers on a later frame: the handler's result, or its error.</summary>
    static void Call<TReq, TRes>(TReq request, Action<TRes> ok, Action<PlayFabError> fail, object customData, bool needsSession, Func<TReq, Player, TRes> handle)
        where TReq : class, new() => EngineHost.Later(() =>
    {
        // customData and extraHeaders are never used here, unlike the SDK, which hands customData
        // back on the result and the error.
        TRes result;
        try
        {
            var me = needsSession ? State.players.Find(p => p.id == session) ?? throw Err(NotAuthenticated, "Must be logged in to call this method") : null;
            result = handle(request ?? new TReq(), me);
        }
        catch (Fault f) { fail?.Invoke(f.error); return; }
        ok?.Invoke(result);
    });

    static Player Find(string playFabId) => State.players.Find(p => p.id == playFabId) ?? throw Err(AccountNotFound, "User not found");

    static UserFacebookInfo FacebookInfo(string id) => id == null ? null : new UserFacebookInfo { FacebookId = id, FullName = FB.NameOf(id) };

    static GetPlayerCombinedInfoResultPayload Payload(Player p, GetPlayerCombinedInfoRequestParams q) => new GetPlayerCombinedInfoResultPayload
    {
        AccountInfo = !q.GetUserAccountInfo ? null : new UserAccountInfo
        {
            PlayFabId = p.id, TitleInfo = new UserTitleInfo { DisplayName = p.displayName }, FacebookInfo = FacebookInfo(p.facebookId),
        },
        UserVirtualCurrency = !q.GetUserVirtualCurrency ? null : State.currencies.Keys.ToDictionary(c => c, c => p.currency.TryGetValue(c, out var n) ? n : 0),
        TitleData = !q.GetTitleData ? null : new Dictionary<string, string>(State.titleData),
    };

    static LoginResult Login(string titleId, Func<Player, bool> match, Action<Player> link, bool? create, GetPlayerCombinedInfoRequestParams info)
    {
        var t = State;
        titleId = string.IsNullOrEmpty(titleId) ? PlayFabSettings.TitleId : titleId;
        if (titleId != t.titleId) throw Err(InvalidTitleId, "Invalid title id: " + titleId, "TitleId");
        var p = t.players.FirstOrDefault(match);
        bool created = p == null;
        if (created)
        {
            if (create != true) throw Err(AccountNotFound, "User not found");
            p = new Player { id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), currency = new Dictionary<string, int>(t.currencies) };
            link(p);
            t.players.Add(p);
            Save();
        }
        session = p.id;
        return new LoginResult
        {
            PlayFabId = p.id, SessionTicket = p.id + "-" + Guid.NewGuid().ToString("N"), NewlyCreated = created,
            InfoResultPayload = info == null ? null : Payload(p, info),
        };
    }

    public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, false, (r, _) => string.IsNullOrEmpty(r.CustomId)
            ? throw Err(InvalidParams, "CustomId is required", "CustomId")
            : Login(r.TitleId, p => p.customId == r.CustomId, p => p.customId = r.CustomId, r.CreateAccount, r.InfoRequestParameters));

    public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, false, (r, _) =>
        {
            var fb = FB.UserOfToken(r.AccessToken) ?? throw Err(InvalidFacebookToken, "Invalid Facebook token");
            return Login(r.TitleId, p => p.facebookId == fb.id, p => p.facebookId = fb.id, r.CreateAccount, r.InfoRequestParameters);
        });

    public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var fb = FB.UserOfToken(r.AccessToken) ?? throw Err(InvalidFacebookToken, "Invalid Facebook token");
            if (State.players.Any(p => p.facebookId == fb.id && p != me)) throw Err(LinkedAccountAlreadyClaimed, "Facebook account already claimed by another player");
            if (me.facebookId != null) throw Err(AccountAlreadyLinked, "Player already linked to Facebook");
            me.facebookId = fb.id;
            Save();
            return new LinkFacebookAccountResult();
        });

    public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var name = r.DisplayName ?? "";
            if (name.Length < 3 || name.Length > 25) throw Err(InvalidParams, "Display name must be 3 to 25 characters", "DisplayName");
            if (State.players.Any(p => p != me && string.Equals(p.displayName, name, StringComparison.OrdinalIgnoreCase)))
                throw Err(NameNotAvailable, "Name not available");
            me.displayName = name;
            Save();
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        });

    public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var p = string.IsNullOrEmpty(r.PlayFabId) ? me : Find(r.PlayFabId);
            return new GetPlayerCombinedInfoResult { PlayFabId = p.id, InfoResultPayload = Payload(p, r.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams()) };
        });

    public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) => new GetTitleDataResult
        {
            Data = new Dictionary<string, string>(State.titleData),
        });

    public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            foreach (var d in r.Data ?? new())
                if (d.Value == null) me.data.Remove(d.Key);
                else me.data[d.Key] = new Record { value = d.Value, permission = r.Permission ?? UserDataPermission.Private, updated = DateTime.UtcNow };
            Save();
            return new UpdateUserDataResult();
        });

    public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var p = string.IsNullOrEmpty(r.PlayFabId) ? me : Find(r.PlayFabId);
            return new GetUserDataResult
            {
                Data = p.data.Where(d => (p == me || d.Value.permission == UserDataPermission.Public) && (r.Keys == null || r.Keys.Count == 0 || r.Keys.Contains(d.Key)))
                    .ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value.value, Permission = d.Value.permission, LastUpdated = d.Value.updated }),
            };
        });

    public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var t = State;
            foreach (var s in r.Statistics ?? new())
            {
                if (string.IsNullOrEmpty(s.StatisticName)) throw Err(InvalidParams, "StatisticName is required", "StatisticName");
                if (!t.statistics.TryGetValue(s.StatisticName, out var def)) t.statistics[s.StatisticName] = def = new Statistic();
                bool had = me.stats.TryGetValue(s.StatisticName, out var old);
                var value = had && def.aggregation == "Max" ? Math.Max(old, s.Value) : s.Value;
                if (had && value == old) continue;
                me.stats[s.StatisticName] = value;
                me.statOrder[s.StatisticName] = ++t.changes;
            }
            Save();
            return new UpdatePlayerStatisticsResult();
        });

    /// <summary>Players with the statistic, highest first (ties: the earlier value first), zero-based positions.</summary>
    public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var name = r.StatisticName ?? "";
            int max = r.MaxResultsCount ?? 10;
            if (max < 0 || max > 100 || r.StartPosition < 0) throw Err(InvalidParams, "MaxResultsCount 0-100, StartPosition >= 0", "MaxResultsCount");
            State.statistics.TryGetValue(name, out var def);
            return new GetLeaderboardResult
            {
                Leaderboard = State.players.Where(p => p.stats.ContainsKey(name))
                    .OrderByDescending(p => p.stats[name]).ThenBy(p => p.statOrder.TryGetValue(name, out var o) ? o : 0)
                    .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.id, DisplayName = p.displayName, StatValue = p.stats[name], Position = i })
                    .Skip(r.StartPosition).Take(max).ToList(),
                NextReset = def?.nextReset, Version = def?.version ?? 0,
            };
        });

    /// <summary>
    /// Friends come only from the users.json friends of the linked Facebook user who also have a
    /// player here; friends added inside PlayFab, which the service also returns, do not exist in
    /// this stub.
    /// </summary>
    public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) => new GetFriendsListResult
        {
            Friends = (me.facebookId == null || r.IncludeFacebookFriends == false ? new List<string>() : FB.FriendsOf(me.facebookId))
                .Select(f => State.players.Find(p => p.facebookId == f)).Where(p => p != null)
                .Select(p => new FriendInfo { FriendPlayFabId = p.id, TitleDisplayName = p.displayName, FacebookInfo = FacebookInfo(p.facebookId) }).ToList(),
        });

    public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) =>
        {
            var args = r.FunctionParameter == null ? null : JToken.FromObject(r.FunctionParameter) as JObject;
            var result = new ExecuteCloudScriptResult { FunctionName = r.FunctionName, Logs = new List<LogStatement>() };
            object value = null;
            // Only these three functions exist; the service instead runs whatever CloudScript the
            // title has uploaded.
            switch (r.FunctionName)
            {
                case "getCurrentServerTime": value = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); break;
                case "getPlayerScore": value = me.stats.TryGetValue("Score", out var score) ? score : 0; break;
                case "addPlayerCredits":
                    var other = State.players.Find(p => p.id == (string)args?["otherPlayerPlayfabID"]);
                    var amount = (int?)args?["amount"] ?? 0;
                    if (other == null || amount <= 0) { result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = "Unknown otherPlayerPlayfabID or bad amount" }; break; }
                    other.currency["CR"] = (other.currency.TryGetValue("CR", out var cr) ? cr : 0) + amount;
                    Save();
                    var log = (string)args["senderName"] + " sent " + amount + " credits to " + (other.displayName ?? other.id);
                    result.Logs.Add(new LogStatement { Level = "Info", Message = log });
                    Debug.Log("[playfab] cloud script log: " + log);
                    value = "ok";
                    break;
                default: result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + r.FunctionName + " was found to execute" }; break;
            }
            if (value != null) result.FunctionResult = new JsonObject { ["messageValue"] = value };
            return result;
        });

    public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) => Modify(me, r.VirtualCurrency, r.Amount, 1));

    public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
        Call(request, resultCallback, errorCallback, customData, true, (r, me) => Modify(me, r.VirtualCurrency, r.Amount, -1));

    static ModifyUserVirtualCurrencyResult Modify(Player me, string code, int amount, int sign)
    {
        if (code == null || !State.currencies.ContainsKey(code)) throw Err(InvalidVirtualCurrency, "Unknown virtual currency: " + code, "VirtualCurrency");
        if (amount < 0) throw Err(InvalidParams, "Amount must not be negative", "Amount");
        me.currency.TryGetValue(code, out var balance);
        if (balance + sign * amount < 0) throw Err(InsufficientFunds, "Insufficient funds: " + code + " balance is " + balance);
        me.currency[code] = balance += sign * amount;
        Save();
        return new ModifyUserVirtualCurrencyResult { PlayFabId = me.id, VirtualCurrency = code, Balance = balance, BalanceChange = sign * amount };
    }
}
