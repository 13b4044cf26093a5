// Stand-in for the PlayFab client SDK (PlayFabClientAPI): the in-process backend stand-in
// (PlayFabBackend) works each call out at once; its answer reaches the callback on the next frame,
// on the main loop, in the order the calls were made.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		private static void Answer<T>(Func<T> call, Action<T> ok, Action<PlayFabError> err)
		{
			T result;
			try {
				result = call();
			} catch (PlayFabException e) {
				UnityEngine.Engine.posted.Add(() => { if (err != null) err(e.Error); });
				return;
			}
			UnityEngine.Engine.posted.Add(() => { if (ok != null) ok(result); });
		}

		/// <summary>
		/// The customData and extraHeaders arguments are ignored here, so a result's CustomData is
		/// never set, unlike the PlayFab SDK, which hands customData back on the result it passes
		/// to the callback.
		/// </summary>
		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.ExecuteCloudScript(request), ok, err); }

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetUserInventory(), ok, err); }

		public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetUserReadOnlyData(request), ok, err); }

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetTitleData(request), ok, err); }

		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetLeaderboard(request), ok, err); }

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.UpdatePlayerStatistics(request), ok, err); }

		public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetContentDownloadUrl(request), ok, err); }

		public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetPlayFabIDsFromFacebookIDs(request), ok, err); }

		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.GetPlayerCombinedInfo(request), ok, err); }

		public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.LinkAndroidDeviceID(request), ok, err); }

		public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.LoginWithAndroidDeviceID(request), ok, err); }

		public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.LoginWithEmailAddress(request), ok, err); }

		public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.RegisterPlayFabUser(request), ok, err); }

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.LinkFacebookAccount(request), ok, err); }

		/// <summary>
		/// The request, including its CatalogVersion, is ignored, and the same backend catalog
		/// comes back on every call, whereas the PlayFab service returns the catalog for the
		/// version asked for and uses the primary catalog only when none is given.
		/// </summary>
		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => new GetCatalogItemsResult { Catalog = PlayFabBackend.Catalog }, ok, err); }

		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
		{ Answer(() => PlayFabBackend.PurchaseItem(request), ok, err); }
	}
}
