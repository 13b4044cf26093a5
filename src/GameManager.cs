/*
 * Holds the game's shared static state: session and player data, per-user preference keys, and the
 * deck and opponent registries. It also runs the PlayFab login flow. A stored session ticket is
 * tried first, and device login is the fallback when that ticket is rejected. Either path ends in
 * FetchAndSetPlayFabUser, which stores the account and statistics and then derives the preference
 * keys from the screen name. IS_LOGGING_IN is true while an attempt is in flight and is cleared on
 * success or by HandleLoginError.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;


public class GameManager
{
    public static string FACEBOOK_ACCESS_TOKEN;
    public static string PREFKEY_APP_OPENED;
    public static string PREFKEY_NEWS_SHOWN;
    public static string PREFKEY_NEWS_LAST_RELEASED;
    public static string PREFKEY_LAST_DOWNLOADED;
    public static string PREFKEY_TUT_COMPLETED;
    public static string PREFKEY_LAST_WINNING_LEVEL;
    public static string PREFKEY_TUT_LAST_Q_LEVEL;
    public static string PREFKEY_TUT_LAST_Q_WIN;
    public static string PREFKEY_CLAIMED_STARTER_BUNDLE;
    public static string PREFKEY_FIRST_TIME_DECK_BUILDER;
    public static string PREFKEY_TUT1_DECK_BUILDER_COMPLETED;
    public static string PREFKEY_STEAM_AUTH_TICKET;
    public static bool IS_LOGGING_IN;
    /// <summary>
    /// Built once at type initialisation from Config.APP_ID and not from the screen name, so the
    /// ticket can be found before any user is known.
    /// </summary>
    public static string PREFKEY_LAST_SESSION_TICKET = Config.APP_ID + ":LastSessionTicket";

    public static string PHOTON_GAME_VERSION = "1.0";


    public static UserAccountInfo PLAYFAB_USER;
    public static List<StatisticValue> PLAYFAB_USER_STATS;
    public static int PLAYFAB_USER_POINTS;
    public static string SCREENNAME;
    public static PlayResult PLAY_RESULT;
    public static PlayerDef OPPONENT;
    public static bool IS_ROBOT;
    public static bool WAIT_TO_PLAY;
    public static DeckDefinition PLAYERDECKDEFINITION;
    public static OpponentType OPPONENT_TYPE;
    public static Dictionary<string, int> USERWALLET;
    public static short NUM_OF_PLAY_LOADS;
    public static bool IS_NEW_USER;
    public static int LAST_OPPONENT_LEVEL;
    public static bool ALL_OPPONENTS_DEFEATED;
    public static GameMode PLAY_MODE;
    public static bool IS_PLAYING_RANDOM = false;
    public static bool CONFIG_LOADED = false;
    public static Player CURRENT_PLAYER;
    public static Dictionary<CardType, int> CARDTYPE_DISPLAY_MAPPING = new Dictionary<CardType, int>();

    public static PlayFab.Json.JsonObject TUTORIAL_DATA;
    public static PlayFab.Json.JsonObject TUT_QUEST_DATA;

    /// <summary>
    /// Keyed by DeckDefinition.ID.
    /// </summary>
    private static Dictionary<int, DeckDefinition> decks = new Dictionary<int, DeckDefinition>();
    public static List<PlayerDef> ROBOT_OPPONENTS;

    private static List<PlayerDef> opponents = new List<PlayerDef>();

    /// <summary>
    /// Returns a new list, so callers can change it without touching the registry.
    /// </summary>
    public static List<DeckDefinition> GetDecks()
    {
        List<DeckDefinition> dlist = new List<DeckDefinition>();
        dlist.AddRange(decks.Values);
        return dlist;
    }

    public static DeckDefinition GetDeck(int deckID)
    {
        // An unknown id throws KeyNotFoundException.
        return decks[deckID];
    }

    public static void AddToDeckList(DeckDefinition newDeck)
    {
        // A second deck with an ID already registered throws ArgumentException.
        decks.Add(newDeck.ID, newDeck);
    }

    public static List<PlayerDef> GetOpponents()
    {
        // Returns the live shared list, so changes by callers affect every other reader.
        return opponents;
    }

    public static void AddToOpponentList(PlayerDef newPlayer)
    {
        opponents.Add(newPlayer);
    }

    

    /// <summary>
    /// Does nothing when no ticket is stored, and IS_LOGGING_IN is then left unchanged.
    /// </summary>
    public static void AttemptToLoadSessionTicket()
    {
        if (PlayerPrefs.HasKey(PREFKEY_LAST_SESSION_TICKET))
        {
            string lastTicket = PlayerPrefs.GetString(PREFKEY_LAST_SESSION_TICKET);
            Helper.Log("Last session ticket found");
            // HTTP is set up and the stored ticket installed as the auth key, so the following
            // fetch runs under the old session without a new login.
            PlayFab.Internal.PlayFabHttp.InitializeHttp();
            PlayFab.Internal.PlayFabHttp.SetAuthKey(lastTicket);
            IS_LOGGING_IN = true;
            FetchAndSetPlayFabUser(()=> {
                IS_LOGGING_IN = false;
            }, (err) => {
                Helper.Log(err);
                switch (err.Error)
                {
                    // A rejected ticket falls back to device login. IS_LOGGING_IN stays true until
                    // that login's own callbacks clear it.
                    case PlayFabErrorCode.NotAuthenticated:
                        LoginWithDeviceId();
                        break;
                    default:
                        HandleLoginError(err);
                        break;
                }

            });
        }
    }

    /// <summary>
    /// Requests account info and player statistics in one call. On success it stores them through
    /// SetPlayerInfo before calling the optional callback. Errors go straight to onError.
    /// </summary>
    public static void FetchAndSetPlayFabUser(Action callback, Action<PlayFabError> onError)
    {
        GetPlayerCombinedInfoRequestParams infoParams = new GetPlayerCombinedInfoRequestParams();
        infoParams.GetUserAccountInfo = true;
        infoParams.GetPlayerStatistics = true;
        GetPlayerCombinedInfoRequest playerInfoReq = new GetPlayerCombinedInfoRequest();
        playerInfoReq.InfoRequestParameters = infoParams;

        PlayFabClientAPI.GetPlayerCombinedInfo(playerInfoReq, (info) =>
        {
            GameManager.SetPlayerInfo(info.InfoResultPayload);

            if (callback != null)
            {
                callback();
            }
        }, onError);
    }

    /// <summary>
    /// If several statistics match "points", the last one wins. For example, statistics [Wins=4,
    /// Points=120] give PLAYFAB_USER_POINTS = 120.
    /// </summary>
    public static void SetPlayerInfo(GetPlayerCombinedInfoResultPayload info)
    {
        SetPlayFabUser(info.AccountInfo);
        PLAYFAB_USER_STATS = info.PlayerStatistics;
        PLAYFAB_USER_POINTS = 0;
        foreach (PlayFab.ClientModels.StatisticValue stat in PLAYFAB_USER_STATS)
        {
            // Matched case-insensitively. If no "points" stat exists, the points stay at zero.
            if (stat.StatisticName.ToLower().Equals("points"))
            {
                PLAYFAB_USER_POINTS = stat.Value;
            }
        }
    }

    public static void StoreSession(string ticket)
    {
        // Lets AttemptToLoadSessionTicket resume this session on the next launch.
        Helper.SetPreference(PREFKEY_LAST_SESSION_TICKET, ticket);
    }

    public static void SetPlayFabUser(UserAccountInfo user)
    {
        PLAYFAB_USER = user;
        // An account with no email address is tracked with a null id.
        SetUserTracking(PLAYFAB_USER.PrivateInfo?.Email?.ToLower());
    }

    /// <summary>
    /// Builds the preference keys as APP_ID:SCREENNAME:suffix. For example, APP_ID "X" and screen
    /// name "Ann" give "X:Ann:LastOpened". The keys stay null until a user is set. Nothing changes
    /// when PLAYFAB_USER is null.
    /// </summary>
    public static void SetUserTracking(string gaUserId)
    {
        if (PLAYFAB_USER != null)
        {
            SCREENNAME = PLAYFAB_USER.TitleInfo.DisplayName;
            Helper.Log(SCREENNAME);
            PREFKEY_APP_OPENED = Config.APP_ID + ":"+ SCREENNAME + ":LastOpened";
            PREFKEY_NEWS_SHOWN = Config.APP_ID + ":" + SCREENNAME + ":UpdatesShown";
            PREFKEY_NEWS_LAST_RELEASED = Config.APP_ID + ":" + SCREENNAME + ":LastReleased";
            // This key leaves out the screen name, so it is shared by every user on the device.
            PREFKEY_LAST_DOWNLOADED = Config.APP_ID + ":LastDownloaded";
            PREFKEY_TUT_COMPLETED = Config.APP_ID + ":" + SCREENNAME + ":COMPLETEDTUT";
            PREFKEY_LAST_WINNING_LEVEL = Config.APP_ID + ":" + SCREENNAME + ":LASTWINNINGLEVEL";
            PREFKEY_TUT_LAST_Q_LEVEL = Config.APP_ID + ":" + SCREENNAME + ":LASTTUTQLEVEL";
            PREFKEY_TUT_LAST_Q_WIN = Config.APP_ID + ":" + SCREENNAME + ":LASTTUTQWIN";
            PREFKEY_CLAIMED_STARTER_BUNDLE = Config.APP_ID + ":" + SCREENNAME + ":CLAIMEDSTARTERBUNDLE";
            PREFKEY_FIRST_TIME_DECK_BUILDER = Config.APP_ID + ":" + SCREENNAME + ":FIRSTTIMEDECKBUILDER";
            PREFKEY_STEAM_AUTH_TICKET = Config.APP_ID + ":" + SCREENNAME + ":STEAMAUTHTICKET";
            // Like the other fields here, this one holds a preference key name and not a token.
            FACEBOOK_ACCESS_TOKEN = Config.APP_ID + ":" + SCREENNAME + ":FACEBOOKACCESSTOKEN";
        }
    }

    /// <summary>
    /// Resets the user-bound session fields. The preference keys, statistics and points from the
    /// last user are left as they were.
    /// </summary>
    public static void ClearCurrentUser()
    {
        SCREENNAME = null;
        IS_LOGGING_IN = false;
        PLAYFAB_USER = null;
        USERWALLET = null;
        IS_NEW_USER = true;
        LAST_OPPONENT_LEVEL = 0;
        ALL_OPPONENTS_DEFEATED = false;
    }




    public static void LinkDeviceToPlayfabAccount()
    {
        LinkAndroidDeviceIDRequest linkDeviceReq = new LinkAndroidDeviceIDRequest();
        linkDeviceReq.AndroidDeviceId = SystemInfo.deviceUniqueIdentifier;
        linkDeviceReq.AndroidDevice = SystemInfo.deviceModel;
        linkDeviceReq.OS = SystemInfo.operatingSystem;
        // With ForceLink set, PlayFab moves the device id to this account even when another
        // account has already linked it.
        linkDeviceReq.ForceLink = true;

        PlayFabClientAPI.LinkAndroidDeviceID(linkDeviceReq, (result) => {
            Helper.Log("linked device successfully");
        }, (err) => {
            Helper.Log(err);
        });
    }

    public static void LoginWithDeviceId()
    {
        Debug.Log("device id: " + SystemInfo.deviceUniqueIdentifier);
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
        request.AndroidDeviceId = SystemInfo.deviceUniqueIdentifier;
        request.AndroidDevice = SystemInfo.deviceModel;
        request.OS = SystemInfo.operatingSystem;
        // With CreateAccount false, a device not yet linked to an account fails into
        // HandleLoginError instead of creating a new account.
        request.CreateAccount = false;
        request.TitleId = PlayFabSettings.TitleId;

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, (result) =>
        {

            Helper.Log("login with device successful");

            // The new ticket is saved before the user fetch, so it is kept even if that fetch
            // fails.
            GameManager.StoreSession(result.SessionTicket);
            FetchAndSetPlayFabUser(() =>
            {
                IS_LOGGING_IN = false;
            }, (err) =>
            {
                HandleLoginError(err);
            });
        }, (error) =>
        {

            HandleLoginError(error);

        });
    }

    

    /// <summary>
    /// Logs the error and clears IS_LOGGING_IN, so code that polls the flag sees that the attempt
    /// has ended.
    /// </summary>
    private static void HandleLoginError(PlayFabError error)
    {
        Helper.Log(error);
        IS_LOGGING_IN = false;
    }

}
