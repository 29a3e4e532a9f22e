// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in, Graph calls, requests, shares and app events over users.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity;

/// <summary>
/// Signs players in, answers Graph calls and dialogs on a later frame through EngineHost.Later, and
/// keeps the tokens it hands out so UserOfToken can map them back to a users.json user for the
/// PlayFab stub.
/// </summary>
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate<T>(T result) where T : IResult;
public enum HttpMethod { GET, POST }

public interface IResult { string Error { get; } string RawResult { get; } bool Cancelled { get; } IDictionary<string, object> ResultDictionary { get; } }
public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
public interface IGraphResult : IResult { }
public interface IAppRequestResult : IResult { string RequestID { get; } }
public interface IShareResult : IResult { string PostId { get; } }

public class AccessToken
{
    public static AccessToken CurrentAccessToken { get; internal set; }
    public string TokenString { get; }
    public string UserId { get; }
    internal AccessToken(string token, string userId) { TokenString = token; UserId = userId; }
}

/// <summary>One result for every call: an error, a cancel, or a dictionary of values.</summary>
internal sealed class FBResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
{
    public string Error { get; set; }
    public bool Cancelled => ResultDictionary.ContainsKey("cancelled");
    public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
    public string RawResult => JsonConvert.SerializeObject(Error != null ? new Dictionary<string, object> { ["error"] = Error } : ResultDictionary);
    public AccessToken AccessToken { get; set; }
    public string RequestID => ResultDictionary.TryGetValue("request", out var v) ? (string)v : null;
    public string PostId => ResultDictionary.TryGetValue("postId", out var v) ? (string)v : null;
    internal FBResult With(string key, object value) { ResultDictionary[key] = value; return this; }
}

public static class FB
{
    sealed class User { public string id, name; public List<string> friends = new(); }
    static Dictionary<string, User> users;
    static readonly Dictionary<string, string> tokens = new();
    static long lastId = 100000000;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

#pragma warning disable CA2255 // registered at load, so pictures are served before FB is touched
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register()
    {
        EngineHost.RegisterWebServer("graph.facebook.com", ServePicture);
        EngineHost.OnReset += () => { AccessToken.CurrentAccessToken = null; IsInitialized = false; tokens.Clear(); };
    }

    /// <summary>
    /// onHideUnity is never called here, while the SDK calls it when its own views hide or show the
    /// game.
    /// </summary>
    public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null) =>
        EngineHost.Later(() => { IsInitialized = true; onInitComplete?.Invoke(); });

    /// <summary>Setting FB_USER is the user who logs in; without it the player closes the window.</summary>
    public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
    {
        // The permissions are ignored: every login gets one token for the FB_USER id, with no
        // permission list.
        var id = Environment.GetEnvironmentVariable("FB_USER");
        EngineHost.Later(() =>
        {
            if (string.IsNullOrEmpty(id)) { callback?.Invoke(new FBResult().With("cancelled", true)); return; }
            var token = "EAAB" + Guid.NewGuid().ToString("N");
            tokens[token] = id;
            AccessToken.CurrentAccessToken = new AccessToken(token, id);
            callback?.Invoke(new FBResult { AccessToken = AccessToken.CurrentAccessToken }.With("access_token", token).With("user_id", id));
        });
    }

    public static void LogOut() => AccessToken.CurrentAccessToken = null;

    public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
    {
        var me = AccessToken.CurrentAccessToken;
        // Only the path counts, so "/me?fields=id,name" becomes "GET me" and always yields id and
        // name, unlike the Graph API, which returns the fields asked for.
        var call = method + " " + (query ?? "").Split('?')[0].Trim('/').ToLowerInvariant();
        EngineHost.Later(() =>
        {
            var r = new FBResult();
            if (me == null) r.Error = "An active access token must be used to query information about the current user.";
            else if (call == "GET me") r.With("id", me.UserId).With("name", NameOf(me.UserId) ?? me.UserId);
            else if (call == "POST me/photos")
            {
                r.With("id", NewId());
                var fields = formData?.fields.Select(f => f.Key + "=" + (f.Value is byte[] b ? b.Length + " bytes" : f.Value));
                Debug.Log("[facebook] photo uploaded by " + me.UserId + " (" + string.Join(", ", fields ?? new string[0]) + ") id " + r.ResultDictionary["id"]);
            }
            else r.Error = "Unsupported request: " + method + " " + query;
            callback?.Invoke(r);
        });
    }

    public static void AppRequest(string message, string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
        Dialog("request", "app request \"" + title + "\": " + message, callback);

    public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) =>
        Dialog("postId", "share " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\"" + (photoURL == null ? "" : " " + photoURL), callback);

    public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
        Debug.Log("[facebook] event " + logEvent + " " + (valueToSum + " ").TrimStart() + JsonConvert.SerializeObject(parameters ?? new()));

    /// <summary>A dialog the player completes when a user is signed in (or would sign in), else closes.</summary>
    static void Dialog<T>(string key, string what, FacebookDelegate<T> callback) where T : IResult
    {
        var user = AccessToken.CurrentAccessToken?.UserId ?? Environment.GetEnvironmentVariable("FB_USER");
        EngineHost.Later(() =>
        {
            var r = string.IsNullOrEmpty(user) ? new FBResult().With("cancelled", true) : new FBResult().With(key, NewId());
            if (!r.Cancelled) Debug.Log("[facebook] " + user + " sent " + what + " (" + key + " " + r.ResultDictionary[key] + ")");
            callback?.Invoke((T)(IResult)r);
        });
    }

    static string NewId() => (++lastId).ToString();

    static Dictionary<string, User> Users
    {
        get
        {
            if (users != null) return users;
            using (var s = new StreamReader(typeof(FB).Assembly.GetManifestResourceStream("users.json")))
                users = JsonConvert.DeserializeObject<List<User>>(s.ReadToEnd()).ToDictionary(u => u.id);
            foreach (var u in users.Values)
                foreach (var f in u.friends.ToList())
                    if (users.TryGetValue(f, out var o) && !o.friends.Contains(u.id)) o.friends.Add(u.id);
            return users;
        }
    }

    /// <summary>The users.json user a token was given to; null for an unknown token or user.</summary>
    internal static (string id, string name)? UserOfToken(string token) =>
        token != null && tokens.TryGetValue(token, out var id) && Users.TryGetValue(id, out var u) ? (u.id, u.name) : null;
    internal static string NameOf(string id) => id != null && Users.TryGetValue(id, out var u) ? u.name : null;
    internal static List<string> FriendsOf(string id) => id != null && Users.TryGetValue(id, out var u) ? u.friends.ToList() : new();

    /// <summary>https://graph.facebook.com/{id}/picture?width=W&amp;height=H: a blank PNG of that size.</summary>
    static byte[] ServePicture(string url)
    {
        var uri = new Uri(url);
        if (!uri.AbsolutePath.EndsWith("/picture") || uri.Segments.Length != 3) return null;
        var size = new Dictionary<string, int> { ["width"] = 50, ["height"] = 50 };
        foreach (var pair in uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=')))
            if (pair.Length == 2 && size.ContainsKey(pair[0]) && int.TryParse(pair[1], out var n) && n > 0 && n <= 4096) size[pair[0]] = n;
        return new Texture2D(size["width"], size["height"]).EncodeToPNG();
    }
}
