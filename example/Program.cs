/*
 * Drives the game from the command line. It registers the scenes, loads AppStart, fills in and
 * submits the login or signup form, and waits for the scene to change. When signup leads to the
 * hands-on tutorial, it plays through that first. It then presses the PlaySelection button, picks
 * the first deck and the first unlocked opponent, and plays the match until the scene changes or
 * time runs out. The public helpers in Scenes do the clicking and dragging, and Print lists the
 * screen text.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the game in the stand-in engine: builds the AppStart scene, signs up (or logs in) with
/// the email, password and name on the command line, and prints what the screen shows.
/// Usage: dotnet run --project example [signup|login] [email] [password] [name]
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		// Missing arguments fall back to defaults. Any mode other than login signs up.
		string mode = args.Length > 0 ? args[0] : "signup";
		string email = args.Length > 1 ? args[1] : "player@example.com";
		string password = args.Length > 2 ? args[2] : "secret123";
		string name = args.Length > 3 ? args[3] : "Player";
		// The engine log goes to the console only when GAME_LOG is set, whatever its value.
		if (Environment.GetEnvironmentVariable("GAME_LOG") != null) EngineHost.Log = Console.WriteLine;

		Scenes.Register();
		EngineHost.LoadScene("AppStart");
		EngineHost.RunFrame();
		// One frame after AppStart loads, a LoginManager must exist; otherwise First throws
		// InvalidOperationException.
		LoginManager loginManager = UnityEngine.Object.FindObjectsOfType<LoginManager>().First();
		if (mode == "login") {
			loginManager.ShowLogin();
			EngineHost.RunFrame();
			loginManager.login.email.text = email;
			loginManager.login.passwordInput.value = password;
			loginManager.login.Submit();
		} else {
			loginManager.ShowSignUp();
			EngineHost.RunFrame();
			loginManager.signup.email.text = email;
			loginManager.signup.passwordInput.value = password;
			loginManager.signup.screenName.text = name;
			loginManager.signup.termsOfA.value = true;
			loginManager.signup.Submit();
		}
		EngineHost.RunFrames(2);
		Print();
		EngineHost.RunUntil(() => EngineHost.ActiveScene != "AppStart", 30f);
		Print();
		// Exit code 1 means no user is set after the wait, as after a failed login. 0 comes back
		// once the match has run.
		if (GameManager.PLAYFAB_USER == null) return 1;
		if (EngineHost.ActiveScene == "Tutorial Hands-On") PlayTutorial();

		Press("PlaySelection");
		EngineHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<DeckDisplay>().Length > 0, 10f);
		EngineHost.RunFrame();
		DeckDisplay deck = UnityEngine.Object.FindObjectsOfType<DeckDisplay>().First();
		// The opponent is the first unlocked one. First throws when every opponent is locked.
		PlayerDisplay opponent = UnityEngine.Object.FindObjectsOfType<PlayerDisplay>().First(p => !p.locked);
		Console.WriteLine("decks: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<DeckDisplay>().Select(d => d.deckNameLabel.text)));
		Console.WriteLine("opponents: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<PlayerDisplay>().Select(p => p.playerNameLabel.text + (p.locked ? " (locked)" : ""))));
		Console.WriteLine("choose " + deck.deckDef.Name + " against " + opponent.playerDef.Name);
		Scenes.Click(deck.gameObject);
		Scenes.Click(opponent.gameObject);
		EngineHost.RunUntil(() => EngineHost.ActiveScene != "PlaySelection", 10f);
		PlayMatch(EngineHost.ActiveScene);
		EngineHost.RunFrames(2);
		// After the match, every label with non-empty text is printed by name.
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.text.Length > 0)) Console.WriteLine(label.name + ": " + label.text);
		return 0;
	}

	/// <summary>Follows each tutorial step with the move it asks for, as a new player would.</summary>
	static void PlayTutorial()
	{
		EngineHost.RunFrames(3);
		HandsOnTutorialLoader tutorial = UnityEngine.Object.FindObjectsOfType<HandsOnTutorialLoader>().First();
		PlayFab.Json.JsonArray steps = (PlayFab.Json.JsonArray)((PlayFab.Json.JsonObject)GameManager.TUTORIAL_DATA["handsOn"])["steps"];
		while (EngineHost.ActiveScene == "Tutorial Hands-On") {
			// The step is read at the tutorial's own index, so it follows whatever step the
			// tutorial is on. A move value that is null or not listed reaches default, which
			// continues.
			PlayFab.Json.JsonObject step = (PlayFab.Json.JsonObject)steps[tutorial.index];
			Console.WriteLine("tutorial: " + tutorial.messageLabel.text);
			Player me = Scenes.Side(1);
			switch ((string)step["move"]) {
				case "play": Scenes.Drag(Scenes.Hand(me).First(c => c.name == (string)step["card"]), Scenes.Lanes().First(l => l.name == (string)step["lane"])); break;
				case "redraw": me.HandleCardRedraw(me.redrawButton.gameObject); break;
				// detail double-clicks the first hand card. close clicks the first
				// DestroyObjectOnClick found.
				case "detail": Scenes.Hand(me)[0].gameObject.SendMessage("OnDoubleClick"); break;
				case "close": UnityEngine.Object.FindObjectsOfType<DestroyObjectOnClick>().First().gameObject.SendMessage("OnClick"); break;
				default: tutorial.OnContinue(); break;
			}
			// Ten frames run after each move before the scene and the step index are checked
			// again.
			EngineHost.RunFrames(10);
		}
		Console.WriteLine("scene: " + EngineHost.ActiveScene);
	}

	/// <summary>A press on the menu button that carries the message.</summary>
	static void Press(string message)
	{
		// First throws InvalidOperationException when no MenuButton carries the message.
		UnityEngine.Object.FindObjectsOfType<MenuButton>().First(b => b.message == message).gameObject.SendMessage("OnPress", true);
		EngineHost.RunFrames(2);
		Console.WriteLine("scene: " + EngineHost.ActiveScene);
	}

	/// <summary>Plays the match scene: each few seconds the player drags an affordable card onto a lane with room.</summary>
	static void PlayMatch(string scene)
	{
		EngineHost.RunFrames(2);
		Console.WriteLine("scene: " + EngineHost.ActiveScene + ", " + GameManager.SCREENNAME + " against " + GameManager.OPPONENT.Name);
		// The board prints every 15 seconds of game time. Starting at 5, boards print at the first
		// check past 20, then 35, and so on. The loop stops when the scene changes or Time.time
		// reaches 900.
		float nextBoard = Time.time + 15f;
		while (EngineHost.ActiveScene == scene && Time.time < 900f) {
			PlayerCard played = Scenes.PlayACard(Scenes.Side(1));
			if (played != null) Console.WriteLine("play " + played.GetCardDefinition().GetName());
			// Each round waits up to 3 for the scene to change, so a card is tried about every 3
			// seconds.
			EngineHost.RunUntil(() => EngineHost.ActiveScene != scene, 3f);
			if (Time.time >= nextBoard && EngineHost.ActiveScene == scene) {
				Console.WriteLine(Scenes.Board());
				nextBoard += 15f;
			}
		}
		Console.WriteLine("result: " + GameManager.PLAY_RESULT + ", scene: " + EngineHost.ActiveScene);
	}

	static void Print()
	{
		foreach (string line in Scenes.Screen()) Console.WriteLine(line);
	}
}
