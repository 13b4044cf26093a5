// Stand-in for the game's PlayFab title (the backend service and its cloud scripts): a plain
// in-process server over its own data files in stubs/PlayFab/Data. Accounts, session tickets,
// inventories, virtual currencies, user data, statistics and the cloud-script functions the game
// calls are kept in memory; errors carry the codes the game switches on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
	public class PlayFabException : Exception
	{
		public readonly PlayFabError Error;
		public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Error = new PlayFabError(code, message); }
	}

	public class PlayFabAccount
	{
		public string PlayFabId, Email, Password, DisplayName, Username, FacebookId;
		public readonly List<string> DeviceIds = new List<string>();
		public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
		public readonly Dictionary<string, int> Currency = new Dictionary<string, int> { { "SL", 0 }, { "GL", 0 } };
		public readonly Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
		public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
		public bool StarterBundleClaimed;
		public int Online, Available;
		public readonly Dictionary<string, int> QuestEvents = new Dictionary<string, int>();
	}

	public static class PlayFabBackend
	{
		public static string DataPath = Path.Combine(AppContext.BaseDirectory, "PlayFabData");
		public static string SessionTicket;
		public static readonly List<PlayFabAccount> Accounts = new List<PlayFabAccount>();
		public static readonly Dictionary<string, Func<PlayFabAccount, JsonObject, object, object>> CloudScripts = new Dictionary<string, Func<PlayFabAccount, JsonObject, object, object>>();
		private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		private static JsonObject title;
		private static List<CatalogItem> catalog;
		private static int nextId = 1;

		public static List<CatalogItem> Catalog { get { Load(); return catalog; } }
		public static JsonObject Title { get { Load(); return title; } }

		private static void Load()
		{
			if (title != null) return;
			title = (JsonObject)JsonWrapper.DeserializeObject(File.ReadAllText(Path.Combine(DataPath, "title.json")));
			catalog = JsonWrapper.DeserializeObject<List<CatalogItem>>(File.ReadAllText(Path.Combine(DataPath, "catalog.json")));
			foreach (JsonObject seeded in (JsonArray)title["accounts"])
				NewAccount((string)seeded["email"], (string)seeded["password"], (string)seeded["displayName"], (string)seeded["displayName"]);
		}

		/// <summary>Forgets every account and session and reads the data files again.</summary>
		public static void Reset()
		{
			Accounts.Clear();
			sessions.Clear();
			SessionTicket = null;
			title = null;
			Load();
		}

		private static PlayFabAccount NewAccount(string email, string password, string displayName, string username)
		{
			PlayFabAccount account = new PlayFabAccount { PlayFabId = "P" + (nextId++).ToString("X6"), Email = email, Password = password, DisplayName = displayName, Username = username };
			Accounts.Add(account);
			return account;
		}

		private static string StartSession(PlayFabAccount account)
		{
			string ticket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N");
			sessions[ticket] = account.PlayFabId;
			SessionTicket = ticket;
			return ticket;
		}

		public static PlayFabAccount Current
		{
			get {
				Load();
				if (SessionTicket == null || !sessions.TryGetValue(SessionTicket, out string id))
					throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
				return Accounts.First(a => a.PlayFabId == id);
			}
		}

		public static PlayFabAccount Find(string playFabId) { return Accounts.FirstOrDefault(a => a.PlayFabId == playFabId); }

		// ---- accounts ----

		public static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest request)
		{
			Load();
			if (string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Password) || request.Password.Length < 6)
				throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
			if (Accounts.Any(a => string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase)))
				throw new PlayFabException(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
			if (request.Username != null && Accounts.Any(a => a.Username == request.Username))
				throw new PlayFabException(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
			PlayFabAccount account = NewAccount(request.Email, request.Password, request.DisplayName, request.Username);
			return new RegisterPlayFabUserResult { SessionTicket = StartSession(account) };
		}

		public static LoginResult LoginWithEmailAddress(LoginWithEmailAddressRequest request)
		{
			Load();
			PlayFabAccount account = Accounts.FirstOrDefault(a => string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase));
			if (account == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
			if (account.Password != request.Password) throw new PlayFabException(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
			return new LoginResult { SessionTicket = StartSession(account) };
		}

		public static LinkAndroidDeviceIDResult LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request)
		{
			PlayFabAccount account = Current;
			// ForceLink is ignored: the device is moved off any other account, whereas PlayFab
			// refuses an already linked device unless ForceLink is true.
			foreach (PlayFabAccount other in Accounts) other.DeviceIds.Remove(request.AndroidDeviceId);
			account.DeviceIds.Add(request.AndroidDeviceId);
			return new LinkAndroidDeviceIDResult();
		}

		public static LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
		{
			Load();
			PlayFabAccount account = Accounts.FirstOrDefault(a => a.DeviceIds.Contains(request.AndroidDeviceId));
			// CreateAccount is ignored, so an unknown device always fails here; PlayFab creates a
			// new account when CreateAccount is true.
			if (account == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
			return new LoginResult { SessionTicket = StartSession(account) };
		}

		public static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest request)
		{
			PlayFabAccount account = Current;
			string facebookId = Facebook.Unity.FB.UserIdForToken(request.AccessToken);
			if (facebookId == null) throw new PlayFabException(PlayFabErrorCode.InvalidPartnerResponse, "Invalid Facebook access token");
			// ForceLink is ignored here too: the Facebook ID is taken from any account holding it,
			// where PlayFab refuses unless ForceLink is true.
			foreach (PlayFabAccount other in Accounts.Where(a => a.FacebookId == facebookId)) other.FacebookId = null;
			account.FacebookId = facebookId;
			return new LinkFacebookAccountResult();
		}

		public static GetPlayFabIDsFromFacebookIDsResult GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request)
		{
			PlayFabAccount unused = Current;
			return new GetPlayFabIDsFromFacebookIDsResult {
				Data = request.FacebookIDs.Select(f => new FacebookPlayFabIdPair { FacebookId = f, PlayFabId = Accounts.FirstOrDefault(a => a.FacebookId == f)?.PlayFabId }).ToList()
			};
		}

		public static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request)
		{
			PlayFabAccount account = Current;
			GetPlayerCombinedInfoResultPayload payload = new GetPlayerCombinedInfoResultPayload();
			if (request.InfoRequestParameters.GetUserAccountInfo)
				payload.AccountInfo = new UserAccountInfo {
					PlayFabId = account.PlayFabId,
					PrivateInfo = new UserPrivateAccountInfo { Email = account.Email },
					TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName }
				};
			if (request.InfoRequestParameters.GetPlayerStatistics)
				payload.PlayerStatistics = account.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList();
			return new GetPlayerCombinedInfoResult { InfoResultPayload = payload };
		}

		// ---- player data ----

		public static GetUserInventoryResult GetUserInventory()
		{
			PlayFabAccount account = Current;
			return new GetUserInventoryResult { Inventory = account.Inventory.Select(Copy).ToList(), VirtualCurrency = new Dictionary<string, int>(account.Currency) };
		}

		public static GetUserDataResult GetUserReadOnlyData(GetUserDataRequest request)
		{
			PlayFabAccount account = Current;
			return new GetUserDataResult {
				Data = account.ReadOnlyData.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value })
			};
		}

		public static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
		{
			PlayFabAccount unused = Current;
			JsonObject data = (JsonObject)Title["titleData"];
			return new GetTitleDataResult { Data = data.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value.ToString()) };
		}

		public static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request)
		{
			PlayFabAccount account = Current;
			foreach (StatisticUpdate update in request.Statistics) account.Statistics[update.StatisticName] = update.Value;
			return new UpdatePlayerStatisticsResult();
		}

		/// <summary>Players with the statistic, highest value first, positions from zero.</summary>
		public static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request)
		{
			PlayFabAccount unused = Current;
			List<PlayerLeaderboardEntry> entries = Accounts.Where(a => a.Statistics.ContainsKey(request.StatisticName))
				.OrderByDescending(a => a.Statistics[request.StatisticName])
				.Select((a, i) => new PlayerLeaderboardEntry { Position = i, DisplayName = a.DisplayName, StatValue = a.Statistics[request.StatisticName] })
				.Skip(request.StartPosition).Take(request.MaxResultsCount).ToList();
			return new GetLeaderboardResult { Leaderboard = entries };
		}

		public static GetContentDownloadUrlResult GetContentDownloadUrl(GetContentDownloadUrlRequest request)
		{
			PlayFabAccount unused = Current;
			string path = Path.Combine(DataPath, "Content", request.Key + ".png");
			if (!File.Exists(path)) throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Content not found: " + request.Key);
			return new GetContentDownloadUrlResult { URL = "file://" + path };
		}

		// ---- items and currencies ----

		public static CatalogItem CatalogItem(string itemId)
		{
			CatalogItem item = Catalog.FirstOrDefault(c => c.ItemId == itemId);
			if (item == null) throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item not found: " + itemId);
			return item;
		}

		public static ItemInstance Grant(PlayFabAccount account, string itemId)
		{
			CatalogItem item = CatalogItem(itemId);
			ItemInstance instance = new ItemInstance { ItemId = item.ItemId, ItemClass = item.ItemClass, RemainingUses = item.UsageCount, ItemInstanceId = "I" + (nextId++).ToString("X8") };
			account.Inventory.Add(instance);
			return instance;
		}

		public static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
		{
			PlayFabAccount account = Current;
			CatalogItem item = CatalogItem(request.ItemId);
			if (item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out uint price) || price != request.Price)
				throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Item price does not match");
			if (account.Currency[request.VirtualCurrency] < price)
				throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
			account.Currency[request.VirtualCurrency] -= (int)price;
			return new PurchaseItemResult { Items = new List<ItemInstance> { Copy(Grant(account, item.ItemId)) } };
		}

		/// <summary>The client gets its own copy of an item, never the backend's object.</summary>
		private static ItemInstance Copy(ItemInstance item)
		{
			return JsonWrapper.DeserializeObject<ItemInstance>(JsonWrapper.SerializeObject(item));
		}

		// ---- cloud script ----

		public static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
		{
			PlayFabAccount account = Current;
			if (!CloudScripts.TryGetValue(request.FunctionName, out var handler))
				throw new PlayFabException(PlayFabErrorCode.CloudScriptNotFound, "No function named " + request.FunctionName);
			object parameter = request.FunctionParameter == null ? null : JsonWrapper.DeserializeObject(JsonWrapper.SerializeObject(request.FunctionParameter));
			// A PlayFabException thrown by a handler ends the whole call with that error code; on
			// PlayFab a script that throws still returns a result, with the failure in its Error
			// field.
			object result = handler(account, parameter as JsonObject ?? new JsonObject(), parameter);
			return new ExecuteCloudScriptResult { FunctionResult = result == null ? null : JsonWrapper.DeserializeObject(JsonWrapper.SerializeObject(result)) };
		}

		/// <summary>The random source of booster pack draws; a test may seed it.</summary>
		public static Random Drops = new Random();

		private static JsonObject OpenPack(PlayFabAccount account, ItemInstance pack, IEnumerable<string> cards)
		{
			pack.RemainingUses = (pack.RemainingUses ?? 1) - 1;
			if (pack.RemainingUses <= 0) account.Inventory.Remove(pack);
			JsonArray contents = new JsonArray(cards.Select(id => { Grant(account, id); return (object)CatalogItem(id); }));
			return new JsonObject { { "succeeded", true }, { "boosterContents", contents } };
		}

		public static JsonObject Failed(string message)
		{
			return new JsonObject { { "succeeded", false }, { "error", new JsonObject { { "message", message } } } };
		}

		public static JsonObject Succeeded() { return new JsonObject { { "succeeded", true } }; }

		static PlayFabBackend()
		{
			CloudScripts["validateInviteCode"] = (account, args, raw) =>
				((JsonArray)Title["inviteCodes"]).Contains(args.ContainsKey("inviteCode") ? args["inviteCode"] : null) ? Succeeded() : Failed("That invite code is not valid.");

			CloudScripts["grantStarterBundle"] = (account, args, raw) => {
				if (account.StarterBundleClaimed) return Failed("The starter bundle was already claimed.");
				account.StarterBundleClaimed = true;
				JsonObject bundle = (JsonObject)Title["starterBundle"];
				foreach (string itemId in (JsonArray)bundle["items"]) Grant(account, itemId);
				foreach (var currency in (JsonObject)bundle["currency"]) account.Currency[currency.Key] += (int)(ulong)currency.Value;
				return Succeeded();
			};

			CloudScripts["newCards"] = (account, args, raw) => {
				DateTime after = args.ContainsKey("to") ? DateTime.Parse((string)args["to"]).ToUniversalTime() : DateTime.MinValue;
				List<JsonObject> fresh = ((JsonArray)Title["newCards"]).Cast<JsonObject>().Where(c => DateTime.Parse((string)c["date"]).ToUniversalTime() > after).ToList();
				JsonObject result = new JsonObject { { "anyNewCards", fresh.Count > 0 } };
				if (fresh.Count > 0) {
					result["latestDate"] = fresh.Max(c => DateTime.Parse((string)c["date"]).ToUniversalTime()).ToString("o");
					result["cardKeys"] = fresh.Select(c => c["key"]).ToList();
				}
				return result;
			};

			CloudScripts["addCurrency"] = (account, args, raw) => {
				account.Currency[(string)args["currency"]] += (int)(ulong)args["quantity"];
				return Succeeded();
			};

			CloudScripts["deductCurrency"] = (account, args, raw) => {
				string currency = (string)args["currency"];
				int quantity = (int)(ulong)args["quantity"];
				if (account.Currency[currency] < quantity) throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
				account.Currency[currency] -= quantity;
				return Succeeded();
			};

			CloudScripts["getOwnedDeckDefinitions"] = (account, args, raw) => {
				JsonArray decks = new JsonArray();
				foreach (ItemInstance item in account.Inventory.Where(i => i.ItemClass == "Deck")) {
					CatalogItem deck = CatalogItem(item.ItemId);
					JsonObject data = (JsonObject)JsonWrapper.DeserializeObject(deck.CustomData);
					decks.Add(new JsonObject { { "id", deck.ItemId }, { "name", deck.DisplayName }, { "description", deck.Description }, { "iconName", data["image"] }, { "jsonFileLocation", data["jsonFileLocation"] }, { "cards", null } });
				}
				if (account.ReadOnlyData.TryGetValue("decks", out string saved))
					foreach (JsonObject deck in (JsonArray)JsonWrapper.DeserializeObject(saved))
						decks.Add(new JsonObject { { "id", deck["id"] }, { "name", deck["name"] }, { "iconName", "deck_custom" },
							{ "cards", new JsonArray(((JsonArray)deck["cards"]).Cast<JsonObject>().Select(c => new JsonObject { { "count", c["count"] }, { "card", CatalogItem((string)c["card"]) } })) } });
				return decks;
			};

			CloudScripts["getOwnedCards"] = (account, args, raw) =>
				new JsonArray(account.Inventory.Where(i => i.ItemClass == "Card").GroupBy(i => i.ItemId).Select(g => {
					CatalogItem card = CatalogItem(g.Key);
					return (object)new JsonObject { { "id", card.ItemId }, { "cardData", card.CustomData }, { "count", g.Count() }, { "description", card.Description } };
				}));

			CloudScripts["saveDeck"] = (account, args, raw) => {
				JsonArray decks = account.ReadOnlyData.TryGetValue("decks", out string saved) ? (JsonArray)JsonWrapper.DeserializeObject(saved) : new JsonArray();
				string id = args.ContainsKey("id") && args["id"] != null ? (string)args["id"] : "deck-" + (nextId++);
				decks.RemoveAll(d => (string)((JsonObject)d)["id"] == id);
				decks.Add(new JsonObject { { "id", id }, { "name", args["name"] }, { "cards", args["cards"] } });
				account.ReadOnlyData["decks"] = decks.ToString();
				return new JsonObject { { "succeeded", true }, { "id", id } };
			};

			CloudScripts["deleteDeck"] = (account, args, raw) => {
				JsonArray decks = (JsonArray)JsonWrapper.DeserializeObject(account.ReadOnlyData["decks"]);
				decks.RemoveAll(d => (string)((JsonObject)d)["id"] == (string)args["id"]);
				account.ReadOnlyData["decks"] = decks.ToString();
				return Succeeded();
			};

			CloudScripts["craftCards"] = (account, args, raw) => {
				List<ItemInstance> taken = new List<ItemInstance>();
				foreach (string cardId in (JsonArray)args["cards"]) {
					ItemInstance instance = account.Inventory.FirstOrDefault(i => i.ItemId == cardId && !taken.Contains(i));
					if (instance == null) throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Card not owned: " + cardId);
					taken.Add(instance);
				}
				account.Inventory.RemoveAll(taken.Contains);
				return Succeeded();
			};

			CloudScripts["openBoosterPack"] = (account, args, raw) => {
				ItemInstance pack = account.Inventory.FirstOrDefault(i => i.ItemInstanceId == (string)args["packInstanceId"]);
				if (pack == null) return Failed("That booster pack is not yours to open.");
				JsonObject table = (JsonObject)Title["boosterPack"];
				JsonArray drops = (JsonArray)table["drops"];
				return OpenPack(account, pack, Enumerable.Range(0, (int)(ulong)table["size"]).Select(i => (string)drops[Drops.Next(drops.Count)]));
			};

			CloudScripts["openTutorialBoosterPack"] = (account, args, raw) => {
				ItemInstance pack = account.Inventory.FirstOrDefault(i => i.ItemClass == "TutorialBoosterPack");
				if (pack == null) return Failed("The tutorial pack was already opened.");
				return OpenPack(account, pack, ((JsonArray)Title["tutorialPack"]).Cast<string>());
			};

			CloudScripts["getRandomDeckLevel"] = (account, args, raw) => {
				if (!((JsonObject)Title["deckLevels"]).TryGetValue(args["deckLevel"].ToString(), out object decks)) return Failed("There is no deck of that level.");
				JsonArray ids = (JsonArray)decks;
				JsonObject result = Succeeded();
				result["deck"] = CatalogItem((string)ids[Drops.Next(ids.Count)]);
				return result;
			};

			CloudScripts["getNews"] = (account, args, raw) => {
				DateTime after = args.ContainsKey("initReleaseDate") ? DateTime.Parse((string)args["initReleaseDate"]).ToUniversalTime() : DateTime.MinValue;
				return new JsonArray(((JsonArray)Title["news"]).Cast<JsonObject>()
					.Where(n => DateTime.Parse((string)((JsonObject)JsonWrapper.DeserializeObject((string)n["Body"]))["releasedAt"]).ToUniversalTime() > after));
			};

			CloudScripts["submitQuestEvent"] = (account, args, raw) => {
				string questEvent = (string)args["questEvent"];
				int count = (int)(ulong)args["count"];
				account.QuestEvents[questEvent] = (account.QuestEvents.TryGetValue(questEvent, out int done) ? done : 0) + count;
				JsonObject reward = (JsonObject)((JsonObject)Title["questRewards"])[questEvent];
				int silver = (int)(ulong)reward["SL"] * count;
				account.Currency["SL"] += silver;
				return new JsonObject { { "silver", silver }, { "progress", account.QuestEvents[questEvent] } };
			};

			CloudScripts["getUserOnlineFriends"] = (account, args, raw) =>
				new JsonObject { { "onlineFriends", new JsonArray(((JsonArray)raw).Cast<string>().Where(id => Find(id) != null && Find(id).Online == 1)) } };

			CloudScripts["getUserStatus"] = (account, args, raw) => {
				PlayFabAccount friend = Find((string)args["id"]);
				return friend != null && friend.Online == 1 && friend.Available == 1;
			};

			CloudScripts["updateUserStatus"] = (account, args, raw) => {
				account.Online = (int)(ulong)args["online"];
				account.Available = (int)(ulong)args["available"];
				return Succeeded();
			};
		}
	}
}
