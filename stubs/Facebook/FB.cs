// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service that is not rebuilt:
// not logged in until LogInWithReadPermissions; the friends list and the graph answers are what the
// host gives (FB.HostFriends); pictures are blank textures.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
	public interface IAppRequestResult : IResult { }
	public interface IAppInviteResult : IResult { }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }

	internal class Result : ILoginResult, IAccessTokenRefreshResult, IAppRequestResult, IAppInviteResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public AccessToken AccessToken { get; set; }
		public Texture2D Texture { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken;
		public string TokenString;
	}

	public static class FB
	{
		/// <summary>Host side: the signed-in user's id and the friends the graph answers with (id, first name).</summary>
		public static string HostUserId = "fb-local-user";
		public static readonly List<KeyValuePair<string, string>> HostFriends = new List<KeyValuePair<string, string>>();
		private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static string UserIdForToken(string token) { return token != null && tokens.TryGetValue(token, out string id) ? id : null; }

		public static void Init(InitDelegate onInitComplete) { IsInitialized = true; if (onInitComplete != null) onInitComplete(); }
		public static void ActivateApp() { }

		/// <summary>
		/// Permissions are ignored and login always succeeds at once with no dialog, unlike the
		/// SDK, whose login can be cancelled or fail.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string token = "fb-token-" + Guid.NewGuid().ToString("N");
			tokens[token] = HostUserId;
			AccessToken.CurrentAccessToken = new AccessToken { TokenString = token };
			if (callback != null) callback(new Result { RawResult = "{}" });
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result result = new Result();
			if (!IsLoggedIn) result.Error = "not logged in";
			else if (query.StartsWith("/me/friends"))
				result.RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(new { data = HostFriends.Select(f => new { id = f.Key, first_name = f.Value }) });
			else {
				result.RawResult = "{}";
				// Picture queries give a blank 2x2 texture rather than the real image.
				result.Texture = new Texture2D(2, 2) { name = query };
			}
			if (callback != null) callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			// No request dialog appears; every call answers cancelled.
			if (callback != null) callback(new Result { RawResult = "{}", ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } });
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
			{
				// The token is returned unchanged; nothing is refreshed.
				if (callback != null) callback(new Result { AccessToken = AccessToken.CurrentAccessToken });
			}
		}
	}
}
