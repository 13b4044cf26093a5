// Stand-in for the PlayFab SDK (PlayFab, PlayFab.ClientModels, PlayFab.Internal): the request,
// result and error types the game uses, with the members it reads and sets.
using System;
using System.Collections.Generic;

namespace PlayFab
{
	/// <summary>
	/// Members here number from zero in listed order; PlayFab's codes carry their own fixed
	/// numbers, so casts to int differ.
	/// </summary>
	public enum PlayFabErrorCode
	{
		NotAuthenticated, UnableToConnectToDatabase, EmailAddressNotAvailable, AccountNotFound,
		InvalidEmailOrPassword, InternalServerError, InvalidParams, InsufficientFunds, ItemNotFound,
		CloudScriptNotFound, UsernameNotAvailable, InvalidPartnerResponse
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public PlayFabError(PlayFabErrorCode error, string message) { Error = error; ErrorMessage = message; }
		/// <summary>
		/// Gives the code name and message; PlayFab's report is built from the message and any
		/// error details, not the code's name.
		/// </summary>
		public string GenerateErrorReport() { return Error + ": " + ErrorMessage; }
		public override string ToString() { return GenerateErrorReport(); }
	}

	public static class PlayFabSettings
	{
		public static string TitleId;
	}
}

namespace PlayFab.Internal
{
	public static class PlayFabHttp
	{
		/// <summary>
		/// Empty here; in the PlayFab SDK it sets up the HTTP transport that requests go through.
		/// </summary>
		public static void InitializeHttp() { }
		public static void SetAuthKey(string sessionTicket) { PlayFabBackend.SessionTicket = sessionTicket; }
	}
}

namespace PlayFab.ClientModels
{
	public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
	public class ExecuteCloudScriptResult { public object FunctionResult; }

	public class GetUserInventoryRequest { }
	public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }

	public class ItemInstance
	{
		public string ItemId;
		public string ItemInstanceId;
		public string ItemClass;
		public int? RemainingUses;
	}

	public class CatalogItem
	{
		public string ItemId;
		public string ItemClass;
		public string DisplayName;
		public string Description;
		public string CustomData;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public int? UsageCount;
	}

	public class GetCatalogItemsRequest { }
	public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }

	public class PurchaseItemRequest { public string ItemId; public string VirtualCurrency; public int Price; }
	public class PurchaseItemResult { public List<ItemInstance> Items; }

	public class GetUserDataRequest { public List<string> Keys; }
	public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
	public class UserDataRecord { public string Value; }

	public class GetTitleDataRequest { public List<string> Keys; }
	public class GetTitleDataResult { public Dictionary<string, string> Data; }

	public class GetLeaderboardRequest { public int StartPosition; public int MaxResultsCount; public string StatisticName; }
	public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
	public class PlayerLeaderboardEntry { public int Position; public string DisplayName; public int StatValue; }

	public class GetContentDownloadUrlRequest { public string Key; }
	public class GetContentDownloadUrlResult { public string URL; }

	public class GetPlayFabIDsFromFacebookIDsRequest { public List<string> FacebookIDs; }
	public class GetPlayFabIDsFromFacebookIDsResult { public List<FacebookPlayFabIdPair> Data; }
	public class FacebookPlayFabIdPair { public string FacebookId; public string PlayFabId; }

	public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; public bool GetPlayerStatistics; }
	public class GetPlayerCombinedInfoRequest { public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class GetPlayerCombinedInfoResult { public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
	public class GetPlayerCombinedInfoResultPayload { public UserAccountInfo AccountInfo; public List<StatisticValue> PlayerStatistics; }

	public class UserAccountInfo { public string PlayFabId; public UserPrivateAccountInfo PrivateInfo; public UserTitleInfo TitleInfo; }
	public class UserPrivateAccountInfo { public string Email; }
	public class UserTitleInfo { public string DisplayName; }
	public class StatisticValue { public string StatisticName; public int Value; }

	public class LinkAndroidDeviceIDRequest { public string AndroidDeviceId; public string AndroidDevice; public string OS; public bool? ForceLink; }
	public class LinkAndroidDeviceIDResult { }
	public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public string AndroidDevice; public string OS; public string TitleId; public bool? CreateAccount; }
	public class LoginWithEmailAddressRequest { public string Email; public string Password; }
	public class LoginResult { public string SessionTicket; }

	public class RegisterPlayFabUserRequest { public string Email; public string Password; public string DisplayName; public string Username; public bool? RequireBothUsernameAndEmail; }
	public class RegisterPlayFabUserResult { public string SessionTicket; }

	public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
	public class LinkFacebookAccountResult { }

	public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
	public class StatisticUpdate { public string StatisticName; public int Value; }
	public class UpdatePlayerStatisticsResult { }

	public class TitleNewsItem { public string Title; public string Body; public DateTime Timestamp; }
}
