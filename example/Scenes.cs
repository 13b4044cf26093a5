/*
 * Builds in code the objects a scene would hold: it creates GameObjects, adds components and
 * assigns the references between them, and maps each scene name to a builder in EngineHost.Scenes.
 * Register must run first, because it resets the host and creates the shared Loader, MsgWindow and
 * PromptWindow prefabs that every builder hands to its components. Builders share the objects made
 * by Persistent and PhotonManager, which look for existing copies before creating new ones. Tap
 * and Screen drive and inspect the running game: Tap sends the three messages of a tap, and Screen
 * lists the active scene and the text of the open windows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part of the engine: the prefabs and scene objects that Unity's scene and prefab
/// files would hold, wired the way the inspector would wire them.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Register assigns these, so they are null until it runs; a builder that runs before Register
	/// would wire null references.
	/// </summary>
	public static GameObject LoaderPrefab, MsgWindowPrefab, PromptPrefab;

	public static GameObject Obj(string name, GameObject parent = null)
	{
		// Without a parent the object is a scene root; with a parent, EngineHost.Child creates it
		// under that parent.
		return parent == null ? new GameObject(name) : EngineHost.Child(parent, name);
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>A button (on Main or the given parent) that asks the scene's MenuHandler on Main for a scene; the handler is added where the scene has none.</summary>
	public static MenuButton MenuButton(GameObject main, string name, string message, GameObject parent = null)
	{
		MenuButton button = Add<MenuButton>(parent ?? main, name);
		// The first button of a scene adds the MenuHandler to main, and later buttons reuse it, so
		// all the buttons of a scene share one handler.
		button.menuHandler = main.GetComponent<MenuHandler>() ?? main.AddComponent<MenuHandler>();
		button.message = message;
		return button;
	}

	/// <summary>A tap on the object, as NGUI sends it: press, release, click.</summary>
	public static void Tap(GameObject target)
	{
		// The press, the release and then the click are sent in that order, so a component that
		// tracks OnPress sees the pressed state before the click arrives.
		target.SendMessage("OnPress", true);
		target.SendMessage("OnPress", false);
		target.SendMessage("OnClick");
	}

	public static UILabel Label(GameObject parent, string name) { return Add<UILabel>(parent, name); }
	public static UISprite Sprite(GameObject parent, string name) { return Add<UISprite>(parent, name); }

	/// <summary>Registers the prefabs and every scene the game loads; then the AppStart scene can be loaded.</summary>
	public static void Register()
	{
		// The host is reset and the static dragged-item list is emptied first, so a second
		// Register does not carry over state from an earlier run.
		EngineHost.Reset();
		UIDragDropItem.draggedItems.Clear();
		LoaderPrefab = EngineHost.Prefab("Loader");
		LoaderPrefab.AddComponent<Loading>();

		MsgWindowPrefab = EngineHost.Prefab("MsgWindow");
		MsgWindow msg = MsgWindowPrefab.AddComponent<MsgWindow>();
		msg.msgLabel = Label(MsgWindowPrefab, "Message");
		msg.button = Add<UIButton>(MsgWindowPrefab, "Button");
		// The button's label is created under the button object, not directly under the window.
		msg.btnLabel = Label(msg.button.gameObject, "Label");

		PromptPrefab = EngineHost.Prefab("PromptWindow");
		PromptWindow prompt = PromptPrefab.AddComponent<PromptWindow>();
		prompt.msgLabel = Label(PromptPrefab, "Message");
		prompt.okLabel = Label(PromptPrefab, "Ok");
		prompt.cancelLabel = Label(PromptPrefab, "Cancel");

		// Only the builder delegates are stored here; each runs when its scene loads, by which
		// time the prefabs above exist.
		EngineHost.Scenes["AppStart"] = BuildAppStart;
		EngineHost.Scenes["MainMenu"] = BuildMainMenu;
		RegisterMatch();
		RegisterMenus();
		RegisterCollection();
		EngineHost.Scenes["Store"] = BuildStore;
		EngineHost.Scenes["Leaderboard"] = BuildLeaderboard;
	}

	/// <summary>The AppStart objects that live across scenes once the game has started.</summary>
	public static void Persistent()
	{
		// Each lookup by name keeps one copy of the object, so building AppStart again reuses the
		// copies that already exist.
		if (GameObject.Find("Atlas Cache") == null) Obj("Atlas Cache").AddComponent<AtlasCache>();
		if (GameObject.Find("IAP Manager") == null) Obj("IAP Manager").AddComponent<IAPManager>();
		// The Resource Manager is checked last, and when it already exists the early return also
		// skips its wiring.
		if (GameObject.Find("Resource Manager") != null) return;
		GameObject resources = Obj("Resource Manager");
		resources.AddComponent<AudioSource>();
		ResourceManager manager = resources.AddComponent<ResourceManager>();
		manager.loaderPrefab = LoaderPrefab;
		manager.msgWindowPrefab = MsgWindowPrefab;
	}

	/// <summary>The photon manager of the AppStart scene, which the game activates after log-in, and the window of incoming challenges.</summary>
	public static GameObject PhotonManager(bool active)
	{
		// Unlike the Persistent objects, a new Photon Manager is created on every call.
		GameObject photon = Obj("Photon Manager");
		photon.tag = "PhotonManager";
		// The object is deactivated before its components are added, so with active false their
		// Awake waits until the game activates the object.
		photon.SetActive(active);
		photon.AddComponent<PhotonView>();
		PVPMultiplayer multiplayer = photon.AddComponent<PVPMultiplayer>();
		// An existing GeneratePlayers is reused, so every Photon Manager shares one challenge
		// window. Otherwise one is built below.
		GeneratePlayers[] existing = Object.FindObjectsOfType<GeneratePlayers>();
		multiplayer.challengeRows = existing.Length > 0 ? existing[0] : null;
		if (multiplayer.challengeRows == null) {
			GameObject notifications = Obj("Challenge Notifications");
			// The notification window survives scene loads, which lets the lookup above find it on
			// later calls.
			Object.DontDestroyOnLoad(notifications);
			GeneratePlayers players = Add<GeneratePlayers>(notifications, "Players");
			Obj("Title", players.gameObject);
			Add<UIGrid>(Obj("Scroll", players.gameObject), "Grid");
			players.playerPrefab = EngineHost.Prefab("Challenge Row");
			players.playerPrefab.AddComponent<ChallengeAcceptReject>();
			// The row prefab gets one label for each of the four child names.
			foreach (string child in new[] { "Name", "Accept", "Reject", "Timer" }) Label(players.playerPrefab, child);
			Add<ChallengeNotificationWindow>(notifications, "Close");
			multiplayer.challengeRows = players;
		}
		return photon;
	}

	static GameObject MainObject()
	{
		GameObject main = Obj("Main");
		Add<AudioSource>(main, "Music");
		return main;
	}

	static AudioTransition Transition(GameObject main)
	{
		AudioTransition transition = main.AddComponent<AudioTransition>();
		transition.loader = LoaderPrefab;
		return transition;
	}

	static void BuildAppStart()
	{
		GameObject main = MainObject();
		Persistent();
		GameObject photon = PhotonManager(false);

		Obj("App").AddComponent<AppManager>();

		// PhotonManager just found or created a GeneratePlayers, so index 0 exists here.
		GeneratePlayers players = Object.FindObjectsOfType<GeneratePlayers>()[0];

		LoginManager loginManager = Add<LoginManager>(main, "Login Manager");
		loginManager.audioHandler = Transition(main);
		loginManager.generatePlayer = players;
		loginManager.photonManager = photon;
		loginManager.MainLayout = Obj("Main Layout", main);

		GameObject loginForm = Obj("Login", main);
		// The login and sign-up forms start inactive. The login manager holds both of them.
		loginForm.SetActive(false);
		Login login = loginForm.AddComponent<Login>();
		login.email = Label(loginForm, "Email");
		login.passwordInput = Add<UIInput>(loginForm, "Password");
		login.loaderPrefab = LoaderPrefab;
		login.msgWindowPrefab = MsgWindowPrefab;
		login.photonManager = photon;
		loginManager.login = login;

		GameObject signupForm = Obj("Signup", main);
		signupForm.SetActive(false);
		Signup signup = signupForm.AddComponent<Signup>();
		signup.email = Label(signupForm, "Email");
		signup.screenName = Label(signupForm, "Screen Name");
		signup.passwordInput = Add<UIInput>(signupForm, "Password");
		signup.termsOfA = Add<UIToggle>(signupForm, "Terms");
		Add<UIButton>(signup.termsOfA.gameObject, "Button");
		signup.emailErrorIndicator = Label(signupForm, "Email Error");
		signup.pwdErrorIndicator = Label(signupForm, "Password Error");
		signup.screenNameErrorIndicator = Label(signupForm, "Screen Name Error");
		signup.termsOfAErrorIndicator = Sprite(signupForm, "Terms Error");
		signup.inviteCodeGameObject = Obj("Invite", signupForm);
		signup.inviteCode = Label(signup.inviteCodeGameObject, "Code");
		signup.inviteCodeErrorIndicator = Label(signup.inviteCodeGameObject, "Code Error");
		// Sign-up shares the login manager's AudioTransition, so a single transition component on
		// Main serves both forms.
		signup.audioHandler = loginManager.audioHandler;
		signup.loaderPrefab = LoaderPrefab;
		signup.msgWindowPrefab = MsgWindowPrefab;
		// An instance of the message window prefab is made under Main and hidden until the sign-up
		// shows it.
		signup.tutWindow = NGUITools.AddChild(main, MsgWindowPrefab).GetComponent<MsgWindow>();
		signup.tutWindow.gameObject.SetActive(false);
		signup.okLabelColor = Color.white;
		signup.photonManager = photon;
		loginManager.signup = signup;
	}

	static void BuildMainMenu()
	{
		GameObject main = MainObject();
		// Each message names both the button and the scene it asks for; for example, "Store" gives
		// a "Store Button" that asks for the Store scene.
		foreach (string message in new[] { "PlaySelection", "Collection", "Store", "Leaderboard" }) {
			MenuButton(main, message + " Button", message);
		}
		NewsManager news = Add<NewsManager>(main, "News");
		news.msgWindowPrefab = MsgWindowPrefab;
		news.loaderPrefab = LoaderPrefab;
		news.newsBrowser = Obj("News Browser", news.gameObject);
		news.itemTable = Add<UITable>(news.newsBrowser, "Items");
		news.newsItemPrefab = EngineHost.Prefab("NewsItem");
		NewsItemDisplay item = news.newsItemPrefab.AddComponent<NewsItemDisplay>();
		item.title = Label(news.newsItemPrefab, "Title");
		item.desc = Label(news.newsItemPrefab, "Desc");
		item.image = Add<UITexture>(news.newsItemPrefab, "Image");
		UserUtils user = Add<UserUtils>(main, "User");
		user.gameObject.AddComponent<AudioSource>();
		// Each call to Transition adds another AudioTransition to main; this scene calls it once.
		user.audioHandler = Transition(main);
	}

	static void BuildLeaderboard()
	{
		GameObject main = MainObject();
		MenuButton(main, "Back", "MainMenu");
		LeaderboardBrowser browser = main.AddComponent<LeaderboardBrowser>();
		browser.msgWindowPrefab = MsgWindowPrefab;
		browser.loaderPrefab = LoaderPrefab;
		browser.listTable = Add<UITable>(main, "List");
		browser.leaderboardButton = Add<UIButton>(main, "Leaderboard Button");
		browser.tournamentButton = Add<UIButton>(main, "Tournament Button");
		browser.firstTourneyTagline = Label(main, "Tagline 1");
		browser.secondTourneyTagline = Label(main, "Tagline 2");
		GameObject row = EngineHost.Prefab("LeaderboardRow");
		LeaderboardItemDisplay display = row.AddComponent<LeaderboardItemDisplay>();
		display.rank = Label(row, "Rank");
		display.playername = Label(row, "Name");
		display.value = Label(row, "Value");
		browser.pointsLBListItemPrefab = row;
	}

	/// <summary>What the screen shows: the scene, open message windows and prompts.</summary>
	public static List<string> Screen()
	{
		// The first line is always the scene. One line follows for each active message window and
		// then one for each prompt, and FindObjectsOfType does not fix their order.
		List<string> lines = new List<string> { "scene: " + EngineHost.ActiveScene };
		lines.AddRange(Object.FindObjectsOfType<MsgWindow>().Select(w => "message: " + w.msgText));
		lines.AddRange(Object.FindObjectsOfType<PromptWindow>().Select(w => "prompt: " + w.msgText));
		return lines;
	}
}
