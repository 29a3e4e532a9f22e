// Stand-in for the PlayFab SDK's client models (PlayFab.ClientModels): the requests, results and records the scripts use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels;

/// <summary>
/// Plain request, result and record shapes read and filled by the PlayFabClientAPI stub, each with
/// just the fields that stub uses, fewer than the SDK's models carry.
/// </summary>
public enum UserDataPermission { Private, Public }

public class UserTitleInfo { public string DisplayName; }
public class UserFacebookInfo { public string FacebookId; public string FullName; }
public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo; public UserFacebookInfo FacebookInfo; }

public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; public bool GetUserVirtualCurrency; public bool GetTitleData; }
public class GetPlayerCombinedInfoResultPayload
{
    public UserAccountInfo AccountInfo;
    public Dictionary<string, int> UserVirtualCurrency;
    public Dictionary<string, string> TitleData;
}

public class LoginWithCustomIDRequest
{
    public string TitleId; public string CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
}
public class LoginWithFacebookRequest
{
    public string TitleId; public string AccessToken; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
}
public class LoginResult
{
    public string PlayFabId; public string SessionTicket; public bool NewlyCreated;
    public GetPlayerCombinedInfoResultPayload InfoResultPayload;
}

public class LinkFacebookAccountRequest { public string AccessToken; }
public class LinkFacebookAccountResult { }

public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

public class GetPlayerCombinedInfoRequest { public string PlayFabId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
public class GetPlayerCombinedInfoResult { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

public class GetTitleDataRequest { }
public class GetTitleDataResult { public Dictionary<string, string> Data; }

public class UserDataRecord { public string Value; public UserDataPermission? Permission; public DateTime LastUpdated; }
public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
public class UpdateUserDataResult { }
public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }

public class StatisticUpdate { public string StatisticName; public int Value; }
public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
public class UpdatePlayerStatisticsResult { }

public class PlayerProfileViewConstraints { public bool ShowDisplayName; }
public class GetLeaderboardRequest
{
    public string StatisticName; public int StartPosition; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints;
}
public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; public int Version; }

public class GetFriendsListRequest { public bool? IncludeFacebookFriends; }
public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public UserFacebookInfo FacebookInfo; }
public class GetFriendsListResult { public List<FriendInfo> Friends; }

public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
public class LogStatement { public string Level; public string Message; }
public class ScriptExecutionError { public string Error; public string Message; }
public class ExecuteCloudScriptResult
{
    public string FunctionName; public object FunctionResult; public List<LogStatement> Logs; public ScriptExecutionError Error;
}

public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
public class ModifyUserVirtualCurrencyResult { public string PlayFabId; public string VirtualCurrency; public int Balance; public int BalanceChange; }
