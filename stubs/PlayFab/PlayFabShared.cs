// Stand-in for the PlayFab SDK's shared parts: PlayFabSettings, PlayFabError, PlayFabErrorCode and PlayFab.Json.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    /// <summary>
    /// Here the codes are numbered from zero in order; the SDK gives each code its own fixed
    /// number, so integer values differ.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success, Unknown, UnknownError, ServiceUnavailable, NotAuthenticated, InvalidParams, InvalidTitleId,
        InvalidUsername, InvalidUsernameOrPassword, AccountNotFound, AccountBanned, InvalidFacebookToken,
        LinkedAccountAlreadyClaimed, AccountAlreadyLinked, NameNotAvailable, InsufficientFunds, InvalidVirtualCurrency,
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object> { }

    public static class PlayFabSimpleJson
    {
        public static string SerializeObject(object json) => JsonConvert.SerializeObject(json);
        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
