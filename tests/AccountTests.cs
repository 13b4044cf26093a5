/*
 * Runs the account flows end to end against PlayFabBackend: sign-up, log-in, launching from a
 * stored session, log-out and card image downloads. Tests load the AppStart scene, fill the
 * LoginManager's signup or login form and call Submit. They then wait with Until or Frames and
 * check the active scene, GameManager's static user fields, PlayerPrefs and the backend's
 * accounts. Messages shown to the player are read through Messages(). Account() with no arguments
 * gives the account the assertions treat as Ann's, which logs in with secret123.
 */
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
	/// <summary>
	/// Runs one frame after loading AppStart so the scene has started before the LoginManager is
	/// looked up.
	/// </summary>
	static LoginManager AppStart()
	{
		EngineHost.LoadScene("AppStart");
		EngineHost.RunFrame();
		return Find<LoginManager>();
	}

	/// <summary>
	/// Opens the sign-up form, runs a frame and then fills every field. The defaults make a valid
	/// sign-up, and the theory cases swap out one field each.
	/// </summary>
	static Signup FilledSignup(string email = "new@example.com", string password = "secret123", string name = "Newbie", bool terms = true)
	{
		LoginManager loginManager = AppStart();
		loginManager.ShowSignUp();
		EngineHost.RunFrame();
		Signup signup = loginManager.signup;
		signup.email.text = email;
		signup.passwordInput.value = password;
		signup.screenName.text = name;
		signup.termsOfA.value = terms;
		return signup;
	}

	[Fact]
	public void ANewPlayerSignsUpAndGoesToTheTutorial()
	{
		FilledSignup().Submit();
		Until(() => EngineHost.ActiveScene != "AppStart");

		PlayFabAccount account = PlayFabBackend.Accounts.Single(a => a.Email == "new@example.com");
		Assert.Equal("Tutorial Hands-On", EngineHost.ActiveScene);
		Assert.Equal("Newbie", GameManager.SCREENNAME);
		Assert.True(account.StarterBundleClaimed);
		Assert.Equal("deck_fire", account.Inventory.Single(i => i.ItemClass == "Deck").ItemId);
		Assert.Contains(SystemInfo.deviceUniqueIdentifier, account.DeviceIds);
		// The stored session ticket is expected to begin with the player's PlayFab id.
		Assert.StartsWith(account.PlayFabId, PlayerPrefs.GetString(GameManager.PREFKEY_LAST_SESSION_TICKET));
		Assert.True(PVPMultiplayer.Instance.gameObject.activeSelf);
	}

	[Fact]
	public void AWelcomeMessageShowsBeforeTheTutorial()
	{
		FilledSignup().Submit();
		Frames(2f);

		Assert.Equal("AppStart", EngineHost.ActiveScene);
		Assert.Contains(Config.NEW_USER_WELCOME_MSG, Messages());
	}

	[Theory]
	[InlineData("not-an-email", "secret123", "Newbie", true, "Email Error")]
	[InlineData("new@example.com", "short", "Newbie", true, "Password Error")]
	[InlineData("new@example.com", "secret123", "", true, "Screen Name Error")]
	public void ABadFieldTurnsItsIndicatorRedAndSendsNothing(string email, string password, string name, bool terms, string indicator)
	{
		Signup signup = FilledSignup(email, password, name, terms);

		signup.Submit();
		EngineHost.RunFrame();

		Assert.Equal(Color.red, signup.transform.Find(indicator).GetComponent<UILabel>().color);
		// One account exists before sign-up, so a count of 1 shows the bad form sent nothing to
		// the backend.
		Assert.Equal(1, PlayFabBackend.Accounts.Count);
	}

	[Fact]
	public void UnacceptedTermsTurnTheirIndicatorRed()
	{
		Signup signup = FilledSignup(terms: false);

		// No frame is run after Submit here, so the terms indicator must turn red during Submit
		// itself.
		signup.Submit();

		Assert.Equal(Color.red, signup.termsOfAErrorIndicator.color);
		Assert.Equal(1, PlayFabBackend.Accounts.Count);
	}

	[Fact]
	public void InviteOnlySignupChecksTheCodeWithTheValidatorAccount()
	{
		Config.INVITE_ONLY_SIGNUP = true;
		try {
			Signup signup = FilledSignup();
			signup.inviteCode.text = "WRONG";
			signup.Submit();
			Frames(1f);
			Assert.Contains("That invite code is not valid.", Messages());
			Assert.Equal(1, PlayFabBackend.Accounts.Count);

			signup.inviteCode.text = "WELCOME2026";
			signup.Submit();
			Until(() => EngineHost.ActiveScene == "Tutorial Hands-On");
			Assert.Equal(2, PlayFabBackend.Accounts.Count);
		} finally {
			// INVITE_ONLY_SIGNUP is static, so it is reset in finally to keep it from leaking into
			// other tests.
			Config.INVITE_ONLY_SIGNUP = false;
		}
	}

	static void LogIn(string email, string password)
	{
		LoginManager loginManager = AppStart();
		loginManager.ShowLogin();
		EngineHost.RunFrame();
		loginManager.login.email.text = email;
		loginManager.login.passwordInput.value = password;
		loginManager.login.Submit();
	}

	[Fact]
	public void APlayerLogsInAndGoesToTheMenu()
	{
		PlayFabAccount account = Account();

		// The address is typed in upper case, so the login is expected to match the stored address
		// regardless of case.
		LogIn("ANN@example.com", "secret123");
		Until(() => EngineHost.ActiveScene == "MainMenu");

		Assert.Equal(account.PlayFabId, GameManager.PLAYFAB_USER.PlayFabId);
		Assert.StartsWith(account.PlayFabId, PlayerPrefs.GetString(GameManager.PREFKEY_LAST_SESSION_TICKET));
		Assert.NotNull(PVPMultiplayer.Instance);
	}

	[Theory]
	[InlineData("ann@example.com", "wrong-password")]
	[InlineData("nobody@example.com", "secret123")]
	public void AFailedLoginShowsTheErrorAndStays(string email, string password)
	{
		Account();

		LogIn(email, password);
		Frames(1f);

		Assert.Contains("Bummer! You entered wrong Email/Password. Please try again.", Messages());
		Assert.Equal("AppStart", EngineHost.ActiveScene);
		Assert.Null(GameManager.PLAYFAB_USER);
	}

	[Theory]
	[InlineData(PlayFabErrorCode.UnableToConnectToDatabase, "Oh, snap!  Internet is down. Please check your connection and try again.")]
	[InlineData(PlayFabErrorCode.InternalServerError, "Oh, snap!  Internet is down. Please check your connection and try again.")]
	[InlineData(PlayFabErrorCode.EmailAddressNotAvailable, "You son-of-a-gun, you! That email address is already registered. Please use a different email address.")]
	[InlineData(PlayFabErrorCode.AccountNotFound, "Bummer! You entered wrong Email/Password. Please try again.")]
	[InlineData(PlayFabErrorCode.InvalidEmailOrPassword, "Bummer! You entered wrong Email/Password. Please try again.")]
	[InlineData(PlayFabErrorCode.ItemNotFound, "I do not have the foggiest idea what just happened. Please try again.\nItemNotFound: lost")]
	public void ShowPlayFabErrorPicksTheMessageForTheCode(PlayFabErrorCode code, string message)
	{
		GameObject main = new GameObject("Main");

		// The last case shows the fallback for codes with no message of their own: a general line,
		// then the code name and the error text, as in ItemNotFound: lost.
		Helper.ShowPlayFabError(new PlayFabError(code, "lost"), main, Scenes.MsgWindowPrefab);

		Assert.Equal(message, main.GetComponentInChildren<MsgWindow>().msgText);
	}

	/// <summary>A launch with the account's session stored, as AppManager starts it.</summary>
	static PlayFabAccount Launch(PlayFabAccount account, string ticket = null)
	{
		// Stores a ticket from a fresh email login unless one is given, then clears the backend's
		// current ticket so the launch has to sign in from the stored one.
		GameManager.StoreSession(ticket ?? PlayFabBackend.LoginWithEmailAddress(new LoginWithEmailAddressRequest { Email = account.Email, Password = "secret123" }).SessionTicket);
		PlayFabBackend.SessionTicket = null;
		GameManager.AttemptToLoadSessionTicket();
		AppStart();
		Until(() => EngineHost.ActiveScene == "MainMenu");
		return account;
	}

	[Fact]
	public void AReturningPlayerIsSignedInFromTheStoredSession()
	{
		Launch(Account());

		Assert.Equal("Ann", GameManager.SCREENNAME);
		Assert.True(PVPMultiplayer.Instance.gameObject.activeSelf);
	}

	[Fact]
	public void ARejectedSessionFallsBackToTheDeviceLinkedAtTheLastLogIn()
	{
		PlayFabAccount account = Account();
		Account("bob@example.com", "Bob").DeviceIds.Add(SystemInfo.deviceUniqueIdentifier); // Bob signed up on this device after Ann
		LogIn("ann@example.com", "secret123");
		Until(() => EngineHost.ActiveScene == "MainMenu");

		// expired-ticket was never issued, so the stored session is rejected. Sign-in must then
		// fall back to Ann, the last account logged in on this device, and not to Bob, who also
		// lists it.
		Launch(account, "expired-ticket");

		Assert.Equal(account.PlayFabId, GameManager.PLAYFAB_USER.PlayFabId);
		Assert.StartsWith(account.PlayFabId, PlayerPrefs.GetString(GameManager.PREFKEY_LAST_SESSION_TICKET));
	}

	[Fact]
	public void AnAccountWithNoEmailAddressIsSignedInFromTheStoredSession()
	{
		PlayFabAccount account = Account();
		string ticket = PlayFabBackend.LoginWithEmailAddress(new LoginWithEmailAddressRequest { Email = account.Email, Password = "secret123" }).SessionTicket;
		// The address is removed after the ticket is taken, so the launch must succeed from the
		// ticket alone.
		account.Email = null;

		Launch(account, ticket);

		Assert.Equal("Ann", GameManager.SCREENNAME);
	}

	[Fact]
	public void APlayerLogsOutBackToTheStart()
	{
		PlayFabAccount account = Launch(Account());
		EngineHost.RunFrame();
		// Set to 1 after the menu has run a frame, so the check below shows that Logout set it
		// back to 0.
		account.Online = 1;

		Find<UserUtils>().Logout();
		Until(() => EngineHost.ActiveScene == "AppStart");

		Assert.Equal(0, account.Online);
		Assert.Null(GameManager.PLAYFAB_USER);
		Assert.False(PlayerPrefs.HasKey(GameManager.PREFKEY_LAST_SESSION_TICKET));
		Assert.Null(GameObject.FindGameObjectWithTag("PhotonManager"));
	}

	[Fact]
	public void EnteringTheMenuDownloadsNewlyPublishedCardImagesOnce()
	{
		Launch(Account());
		string cards = Path.Combine(Application.persistentDataPath, "Cards");

		// Each newly published card brings two files, its image and its _Detail image; ordinal
		// sorting keeps the expected order fixed.
		Assert.Equal(new[] { "gale_witch.png", "gale_witch_Detail.png", "storm_hawk.png", "storm_hawk_Detail.png" }, Directory.GetFiles(cards).Select(Path.GetFileName).OrderBy(f => f, System.StringComparer.Ordinal));
		Assert.StartsWith("2026-11-20", PlayerPrefs.GetString(GameManager.PREFKEY_LAST_DOWNLOADED));
		Assert.NotNull(ResourceManager.LoadCardTexture("Cards/storm_hawk"));

		// With the last-downloaded marker stored, a second visit does not fetch the deleted image
		// again.
		File.Delete(Path.Combine(cards, "storm_hawk.png"));
		Find<ResourceManager>().UpdateAndLoadNextLevel("AppStart");
		Until(() => EngineHost.ActiveScene == "AppStart");
		Assert.False(File.Exists(Path.Combine(cards, "storm_hawk.png")));
	}

	[Fact]
	public void ACardImageThatFailsToDownloadIsAskedForAgainNextTime()
	{
		((PlayFab.Json.JsonArray)PlayFabBackend.Title["newCards"]).Add(new PlayFab.Json.JsonObject { { "key", "mist_wraith" }, { "date", "2026-12-01T00:00:00.0000000Z" } });
		// The card added above has an image the test expects to fail, so the launch stores no
		// last-downloaded marker. The next visit then fetches every new image again and restores
		// the deleted file.
		Launch(Account());
		string cards = Path.Combine(Application.persistentDataPath, "Cards");
		Assert.Equal("", PlayerPrefs.GetString(GameManager.PREFKEY_LAST_DOWNLOADED));

		File.Delete(Path.Combine(cards, "storm_hawk.png"));
		Find<ResourceManager>().UpdateAndLoadNextLevel("AppStart");
		Until(() => EngineHost.ActiveScene == "AppStart");
		Assert.True(File.Exists(Path.Combine(cards, "storm_hawk.png")));
	}
}
