/*
 * Static helpers shared across the game. They instantiate card and window prefabs under NGUI
 * parents, wrap PlayerPrefs, and load the bundled config into static Config and GameManager fields
 * once. They also turn PlayFab catalog JSON into card definitions, show friendly PlayFab error
 * text, shuffle lists and send debug-only log output. Card rendering names each instance by its
 * one-based position, and DeserializeCard picks the definition type from the item's content type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

using Object = UnityEngine.Object;

public class Helper {
  /// <summary>
  /// Pads positions to eight digits so that text order matches numeric order, e.g. 3 becomes
  /// "00000003" and sorts before 12 ("00000012").
  /// </summary>
  private const string CARD_POSITION_FORMAT = "00000000";

	/// <summary>
	/// Result of DeserializeCard. Exactly one of standardCard or strategyCard is set, and the Is*
	/// properties tell which by checking for null.
	/// </summary>
	public struct StrategyOrStrandardCard {
		public string Id;
		public int Count;
		public CardDefinition standardCard;
		public StrategyCardDefinition strategyCard;

		public bool IsStrategyCard {
			get { return strategyCard != null; }
		}
		public bool IsStandardCard {
			get { return standardCard != null; }
		}
	}

	/// <summary>
	/// Sets z to -0.01 per position on the card and on every TextMesh below it, leaving x and y
	/// alone; e.g. position 5 gives z = -0.05 for all of them.
	/// </summary>
	public static void RaiseCard( CardBase card, int atPosition ) {
    Vector3 pos = card.transform.position;
    pos.z = atPosition * -0.01f;
    card.transform.position = pos;

    object[] childLabels = card.GetComponentsInChildren(typeof(TextMesh));
    foreach (object o in childLabels) {
      TextMesh mesh = o as TextMesh;
      pos = mesh.transform.position;
      pos.z = atPosition * -0.01f;
      mesh.transform.position = pos;
    }
  }

  /// <summary>
  /// Passing true includes inactive children, so details hidden by an earlier call can be found and
  /// shown again.
  /// </summary>
  public static void ToggleAdvancedDetails( GameObject parent, bool show ) {
    AdvancedDetail[] details = parent.GetComponentsInChildren<AdvancedDetail>(true);
    foreach (AdvancedDetail ad in details) {
      ad.gameObject.SetActive(show);
    }
  }

	/// <summary>
	/// E.g. ("abc", 3) returns "00000003-Card-abc".
	/// </summary>
	public static string GetCardName( string cardId, int position ) {
    string formatPosition = position.ToString(CARD_POSITION_FORMAT);
    return formatPosition + "-Card-" + cardId;
  }

	/// <summary>
	/// Outside the tutorial, cards are created in the given order. In tutorial mode, cards whose
	/// IDs appear in the quest's fixCardPositions come first in that array's order, and the rest
	/// follow sorted by name. Names use positions starting at 1, and standard cards use cardPrefab
	/// while every other content type uses specialCardPrefab.
	/// </summary>
	public static List<PlayerCard> RenderCards( GameObject parent, GameObject cardPrefab, GameObject specialCardPrefab, IEnumerable<CardDefinition> handCardDefs ) {
		List<PlayerCard> cards = new List<PlayerCard>();
		int position = 0;		

		if( GameManager.PLAY_MODE == GameMode.TUTORIAL ) {
			List<CardDefinition> list = handCardDefs.ToList();
			List<CardDefinition> fixList = new List<CardDefinition>();
			 
			// Sorting touches only the copied list, so the loop below still walks the caller's
			// original sequence.
			list.Sort((x, y) => {
        return string.Compare(x.GetName(), y.GetName());
      });

			JsonArray fixArray = (JsonArray)GameManager.TUT_QUEST_DATA["fixCardPositions"];

			int fixCount = 0;
			// Takes the first hand card matching each fixed ID and moves it from the sorted copy
			// into fixList.
			foreach( string v in fixArray ) {
				foreach( CardDefinition c in handCardDefs ) {
					if( c.GetID() == v ) {
						fixList.Add( c );
						list.Remove( c );
						fixCount++; break;
					}
				}
			}

			// The shared loop below then renders only the remaining sorted cards, and position
			// carries on from the fixed ones.
			handCardDefs = list;
		
			foreach( CardDefinition cardDef in fixList ) {
				GameObject prefab = cardDef.GetContentType() == ContentType.Standard ? cardPrefab : specialCardPrefab;

				GameObject child = NGUITools.AddChild( parent, prefab );
				child.name = GetCardName(cardDef.GetID(), ( position+1 ) );

				PlayerCard c = child.GetComponent<PlayerCard>();
				c.Initialize( cardDef, null );

				cards.Add( c );
				position++;
			}
		}

		foreach( CardDefinition cardDef in handCardDefs ) {
			GameObject prefab = cardDef.GetContentType() == ContentType.Standard ? cardPrefab : specialCardPrefab;

			GameObject child = NGUITools.AddChild( parent, prefab );
      child.name = GetCardName(cardDef.GetID(), ( position+1 ) );

			PlayerCard c = child.GetComponent<PlayerCard>();
			c.Initialize( cardDef, null );

			cards.Add( c );
			position++;
		}
		return cards;
	}

	/// <summary>
	/// Creates one strategy card per definition, in the given order, named by the definition's Name
	/// with no position prefix.
	/// </summary>
	public static List<StrategyCardBase> RenderStrategyCards( GameObject parent, GameObject strategyCardPrefab, IEnumerable<StrategyCardDefinition> handCardDefs ) {
		List<StrategyCardBase> cards = new List<StrategyCardBase>();
		
 		foreach( StrategyCardDefinition cardDef in handCardDefs ) {
			GameObject child = NGUITools.AddChild( parent, strategyCardPrefab );
			child.name = cardDef.Name;

			StrategyCardBase c = child.GetComponent<StrategyCardBase>();
			c.Initialize(cardDef);

			cards.Add( c );
		}
		return cards;
	}

	// NGUI messages
	public static void ShowMessage( GameObject mainRoot, GameObject msgWindowPrefab, string msg ) {
		GameObject window = NGUITools.AddChild( mainRoot, msgWindowPrefab );
		MsgWindow msgWindow = window.GetComponentInChildren<MsgWindow>();
		msgWindow.ShowMessage( msg );
	}

	/// <summary>
	/// The callbacks are kept by PromptWindow and run from its Ok or Cancel before the window
	/// destroys itself.
	/// </summary>
	public static void ShowPrompt( GameObject mainRoot, GameObject promptWindow, string msg, Action onOk, Action onCancel, string okLabel = "OK", string cancelLabel = "CANCEL") {
		GameObject window = NGUITools.AddChild( mainRoot, promptWindow );
		PromptWindow prompt = window.GetComponentInChildren<PromptWindow>();
		prompt.ShowPrompt( msg, onOk, onCancel, okLabel, cancelLabel );
	}

	// Loading bar
	public static Loading GetLoadingAnimation( GameObject parent, GameObject prefab) {
		GameObject child = NGUITools.AddChild( parent, prefab );
		Loading loader = child.GetComponent<Loading>();

		loader.showText = false;
		loader.showBackground = false;
		loader.showSprite = true;
		loader.showLoadingBar = false;
		loader.loadingText = "Loading";
		return loader;
	}

  // full loader
  public static GameObject GetFullLoader( GameObject parent, GameObject prefab) {
    return NGUITools.AddChild( parent, prefab );
  }

	public static string GetPaddedNumber( int number, string format ) {
		return number.ToString( format );
	}

	/// <summary>
	/// Returns the first two characters in upper case, e.g. "spades" gives "SP"; a string shorter
	/// than two characters throws ArgumentOutOfRangeException.
	/// </summary>
	public static string GetDoubleCharDisplay( string value ) {
		return value.Substring(0, 2).ToUpper();
	}

	/// <summary>
	/// Returns 0 when the key has never been saved.
	/// </summary>
	public static int GetLastOpponentLevel() {
		return PlayerPrefs.GetInt( GameManager.PREFKEY_LAST_WINNING_LEVEL, 0 );
	}

	/// <summary>
	/// Save writes the value to disk at once instead of waiting for quit.
	/// </summary>
	public static void SetPreference( string key, int value ) {
		PlayerPrefs.SetInt( key, value );
		PlayerPrefs.Save();
	}

  public static void SetPreference( string key, string value ) {
		PlayerPrefs.SetString( key, value );
		PlayerPrefs.Save();
	}

	// loads configuration from the bundled config file and sets it up inside app
	public static void LoadConfig() {
	  // The flag makes repeated calls no-ops, which matters because the dictionary Add calls and
	  // list appends below would otherwise add entries a second time. Unboxing needs the exact
	  // boxed type, so integer fields are read as ulong and fractional ones as double; any other
	  // type throws InvalidCastException.
	  if( !GameManager.CONFIG_LOADED ) {
	    TextAsset asset = (TextAsset)Resources.Load( "config", typeof( TextAsset ) );
	    JsonObject obj = (JsonObject)JsonWrapper.DeserializeObject( asset.text );

	    Config.IS_DEV_MODE = (bool)obj["dev_env"];
	    Config.APP_NAME = (string)obj["name"];
	    Config.NEW_USER_WELCOME_MSG = (string)obj["welcome_msg"];
	    // The dev_env flag picks both the PlayFab title ID and the admin ID from either the dev or
	    // the live pair.
	    if( Config.IS_DEV_MODE ) {
	      Config.APP_ID = (string)((JsonObject)obj["playfab"])["dev_id"];
        Config.PLAYFAB_GAME_ADMIN_ID = (string)((JsonObject)obj["playfab"])["dev_admin_id"];
      } else {
				Config.APP_ID = (string)((JsonObject)obj["playfab"])["live_id"];
        Config.PLAYFAB_GAME_ADMIN_ID = (string)((JsonObject)obj["playfab"])["live_admin_id"];
      }
			// load playfab
			PlayFabSettings.TitleId = Config.APP_ID;


			// ADs
			JsonObject ads = (JsonObject)obj["ads"];
			// Ad settings; min_num_play_loads is narrowed from ulong to int.
			Config.ADS_ENABLED = (bool)ads["enabled"];
			Config.ADID_INT_ANDROID = (string)ads["int_android_id"];
			Config.ADID_INT_IOS = (string)ads["int_ios_id"];
			Config.MIN_NUM_PLAY_LOADS = (int)((ulong)ads["min_num_play_loads"]);

			// app configs
			JsonObject configObj = (JsonObject)obj["config"];
			// General game settings from the "config" section.
			Config.COST_FRESH_DRAW = (int)((ulong)configObj["costFreshRedraw"]);
			Config.WEALTH_TYPE = (string)configObj["wealthType"];
			Config.HOVER_INTERVAL = (float)((double)configObj["hoverInterval"]);
			Config.INVITE_ONLY_SIGNUP = (bool)configObj["inviteOnlySignup"];
			Config.VALIDATOR_EMAIL = (string)configObj["validatorEmail"];
			Config.VALIDATOR_PASSWORD = (string)configObj["validatorPassword"];
			Config.PVP_OPPONENT_TIMEOUT = (float)((double)configObj["pvpOpponentTimeout"]);
			Config.AI_MOVE_PROBABILITY = (int)((ulong)configObj["aiMoveProbability"]);

			// load deck rules
			JsonObject deckRulesObj = (JsonObject)obj["deck_rules"];
			// Deck-building limits from "deck_rules".
			Config.DECK_MAX_DUPLICATE_COUNT = (int)((ulong)deckRulesObj["max_duplicate_count"]);
			Config.MAX_DECK_COUNT = (int)((ulong)deckRulesObj["max_deck_count"]);

			JsonObject categoryNames = (JsonObject)deckRulesObj["category_names"];
			// Keys are numeric strings parsed to ints, e.g. "2" becomes category 2; a non-numeric
			// key makes int.Parse throw.
			foreach( string key in categoryNames.Keys ) {
				object catName = categoryNames[key];
				Config.CARD_CATEGORY_NAMES.Add( int.Parse( key ), (string)catName );
			}

			// The node is written back to JSON text and parsed again as a typed list; the default
			// decks and opponents below use the same round trip.
			Config.DECK_UNIQUE_STRATEGY_CARDS = JsonWrapper.DeserializeObject<List<string>>( deckRulesObj["unique_strategy_cards"].ToString() );

			JsonObject categoryCount = (JsonObject)deckRulesObj["category_count"];
			foreach( string key in categoryCount.Keys ) {
				object catCount = categoryCount[key];
				Config.DECK_CATEGORY_COUNT.Add( int.Parse( key ), (int)((ulong)catCount) );
			}

			// set some default decks
			JsonArray defaultDecks = (JsonArray)obj["default_decks"];
			int count = defaultDecks.Count;

      DeckDefinition deck;
      for( int i = 0 ; i < count ; i++ ) {
        deck = JsonWrapper.DeserializeObject<DeckDefinition>( defaultDecks[i].ToString() );
        GameManager.AddToDeckList( deck );
      }

			// bots
      PlayerDef opponent;
      JsonArray opponents = (JsonArray)obj["opponents"];
      count = opponents.Count;
      for( int i = 0 ; i < count ; i++ ) {
				opponent = JsonWrapper.DeserializeObject<PlayerDef>( opponents[i].ToString() );
        GameManager.AddToOpponentList( opponent );
      }

			JsonArray robotOpponents = (JsonArray)obj["robot_opponents"];
      count = robotOpponents.Count;
			// Robot opponents replace GameManager.ROBOT_OPPONENTS as a whole, while regular
			// opponents are appended one by one.
			List<PlayerDef> robots = new List<PlayerDef>();
      for( int i = 0 ; i < count ; i++ ) {
				opponent = JsonWrapper.DeserializeObject<PlayerDef>( robotOpponents[i].ToString() );
				robots.Add( opponent );
      }
			GameManager.ROBOT_OPPONENTS = robots;


			// Tutorials
			GameManager.TUTORIAL_DATA = (JsonObject)obj["tutorial"];

			// Set only after every section has loaded, so an exception part-way leaves the flag
			// false.
			GameManager.CONFIG_LOADED = true;
	  }
	}

	/// <summary>
	/// The contentType byte picks the parser. Combo goes to the strategy parser, Standard to the
	/// standard parser, and any other value to the booster parser. The result carries the id and
	/// count with only the matching definition set.
	/// </summary>
	public static StrategyOrStrandardCard DeserializeCard( string id, string description, JsonObject itemData, int count = 1 ) {
		ContentType contentType = (ContentType)((byte)((ulong)itemData["contentType"]));

		if( contentType == ContentType.Combo ) {
			StrategyCardDefinition def = DeserializeStrategyCard( itemData, id, description );

			return new StrategyOrStrandardCard {
				Id = id,
				Count = count,
				strategyCard = def
			};
		} else {
			CardDefinition def = null;
			if( contentType == ContentType.Standard ) {
				def = DeserializeStandardCard( itemData, id, description );
			} else {
				def = DeserializeBoosterCard( itemData, id, description );
			}

			return new StrategyOrStrandardCard {
				Id = id,
				Count = count,
				standardCard = def
			};
		}
  }

	private static StrategyCardDefinition DeserializeStrategyCard( JsonObject itemData, string id, string description ) {
    int attack = (int)((ulong)itemData["attack"]);
    // Always joins with " - ", e.g. baseName "Rush" and subTitle "Alpha" give "Rush - Alpha".
    string name = (string)itemData["baseName"] + " - " + (string)itemData["subTitle"];
    // Health defaults to 0, and image and series stay null when their keys are missing.
    int health = 0;
    if( itemData.ContainsKey( "health" ) ) {
      health = (int)((ulong)itemData["health"]);
    }

    object image = null;
    itemData.TryGetValue( "imageName", out image );

		List<Dictionary<CardType, int>> combinations = new List<Dictionary<CardType, int>>();
		// Each combination maps a card-type number, as a string key, to a required count; e.g.
		// {"2": 3} becomes CardType 2 → 3.
		if( itemData.ContainsKey( "cardCombinations" ) ) {
			List<object> combos = (List<object>)itemData["cardCombinations"];
			foreach( JsonObject combo in combos ) {
				Dictionary<CardType, int> newCombo = new Dictionary<CardType, int>();
				foreach( KeyValuePair<string, object> pair in combo ) {
					// The parsed int is cast to byte, which keeps only its low eight bits.
					newCombo.Add( (CardType)(byte)int.Parse(pair.Key), (int)((ulong)pair.Value) );
				}
				combinations.Add( newCombo );
			}
		}

		Rarity rarity = (Rarity)(int)((ulong)itemData["rarity"]);

		object series = null;
		itemData.TryGetValue( "series", out series );

		return new StrategyCardDefinition( id, name, (string)image, description, 
                    combinations, attack, health, rarity, (string)series );
	}

	/// <summary>
	/// def lets DeserializeBoosterCard fill a subclass instance; when it is null, a plain
	/// CardDefinition is created.
	/// </summary>
	private static CardDefinition DeserializeStandardCard( JsonObject itemData, string id, string description, CardDefinition def = null ) {
    def = def ?? new CardDefinition();

    string bName = (string)itemData["baseName"];
    string subtitle = (string)itemData["subTitle"];

    // The subtitle is added only when it is non-empty, so "Rush" with no subtitle stays "Rush".
    if( !string.IsNullOrEmpty(subtitle) ) {
      bName += " - " + (string)itemData["subTitle"];
    }

    if( itemData.ContainsKey( "lifespan" ) ) {
      def.SetLifespan( (int)((ulong)itemData["lifespan"]) );
    }
    if( itemData.ContainsKey( "dPen" ) ) {
      def.SetDPen( (int)((ulong)itemData["dPen"]) );
    }

    // Abilities are stored as a JSON string inside the item data. It is parsed again here, the
    // entries sit under "___contents", and each entry's kind is read from "___i".
    if( itemData.ContainsKey( "abilities" ) ) {
      JsonObject obj = (JsonObject)JsonWrapper.DeserializeObject( (string)itemData["abilities"] );
      JsonArray array = (JsonArray)obj["___contents"];
      // The capacity is only a hint; skipped kinds leave the list shorter than the array.
      def.abilities = new List<Ability>( array.Count );
      Ability a = null;
      foreach( JsonObject v in array ) {
        // Names not listed here are skipped.
        switch( (string)v["___i"] ) {
          // JSON kind names do not always match class names: "Immediacy" creates ShrinkHealth and
          // "DirectAttack" creates DelayedShrinkHealth.
          case "Immediacy":
            a = new ShrinkHealth();
            break;
          case "ChannelBoost":
            a = new ChannelBoost();
            break;
          case "ChannelBust":
            a = new ChannelBust();
            break;
          case "DirectAttack":
            a = new DelayedShrinkHealth();
            break;
          case "DelayedShrinkWealth":
            a = new DelayedShrinkWealth();
            break;
          case "DelayedAmplifyHealth":
            a = new DelayedAmplifyHealth();
            break;
          case "DelayedAmplifyWealth":
            a = new DelayedAmplifyWealth();
            break;
          case "DowngradeChannel":
            a = new DowngradeChannel();
            break;
					case "AmplifyHealth":
						a = new AmplifyHealth();
						break;
					case "AmplifyWealth":
            a = new AmplifyWealth();
            break;
          case "ShrinkWealth":
            a = new ShrinkWealth();
            break;
          case "WipeOut":
            a = new WipeOut();
            break;
          case "Mobility":
            a = new Mobility();
            break;
          case "Discard":
            a = new Discard();
            break;
          default:
            continue;
        }

        // Optional fields override the ability's defaults. Convert.ToInt16 accepts any boxed
        // number or numeric string and throws OverflowException outside -32768 to 32767.
        if( v.ContainsKey( "name" ) ) {
          a.name = (string)v["name"];
        }
        if( v.ContainsKey( "attack" ) ) {
          a.attack = System.Convert.ToInt16( v["attack"] );
        }
        if( v.ContainsKey( "health" ) ) {
          a.health = System.Convert.ToInt16( v["health"] );
        }
        if( v.ContainsKey( "cost" ) ) {
          a.cost = System.Convert.ToInt16( v["cost"] );
        }
        if( v.ContainsKey( "numCards" ) ) {
          a.numCards = System.Convert.ToInt16( v["numCards"] );
        }
        def.abilities.Add( a );
      }
    } 

    // Required fields; a missing key or a differently boxed value stops the parse with an
    // exception.
    def.SetContentType( (ContentType)((byte)((ulong)itemData["contentType"])) );
    def.SetAttack( (int)((ulong)itemData["attack"]) );
    def.SetName( bName );
    def.SetID( id );
    def.SetCardType( (CardType)((byte)((ulong)itemData["cardType"])) );
    def.SetCost( (int)((ulong)itemData["cost"]) );
    def.SetHealth( (int)((ulong)itemData["health"]) );
    def.SetImage( (string)itemData["imageName"] );
    // Turns each escaped quote (backslash then quote) back into a plain quote; a null description
    // leaves the field unset.
    if( description != null ) {
      def.SetDescription( description.Replace("\\\"", "\"") );
    }

    if( itemData.ContainsKey( "series" ) ) {
      def.SetSeries( (string)itemData["series"] );
    }
    def.SetRarity( (Rarity)((int)((ulong)itemData["rarity"])) );

    return def;
  }

	/// <summary>
	/// Fills the shared card fields through DeserializeStandardCard on a booster instance, then
	/// adds the booster-only boost amount and type through chained setters.
	/// </summary>
	private static BoosterCardDefinition DeserializeBoosterCard( JsonObject itemData, string id, string description ) {
    BoosterCardDefinition card = new BoosterCardDefinition();
    DeserializeStandardCard( itemData, id, description, card );
    card.SetBoost( (int)((ulong)itemData["boost"]) )
    .SetBoosterType( (BoosterCardDefinition.BoostType)((byte)((ulong)itemData["boosterType"])) );
    return card;
  }

	/// <summary>
	/// After reparenting, the child's scale is reset to one and its local position to the parent's
	/// origin.
	/// </summary>
	public static void SetParent( Transform child, Transform parent) {
    child.parent = parent;
    child.localScale = Vector3.one;
    child.localPosition = Vector3.zero;
  }


	/// <summary>
	/// Logs the error, then picks a friendly message by error code. Connection and internal server
	/// errors share one text, and unknown codes fall back to a generic text followed by the error
	/// itself.
	/// </summary>
	public static void ShowPlayFabError( PlayFabError playFabError, GameObject mainRoot, GameObject msgWindowPrefab ) {
    Log(playFabError);
    string message = "I do not have the foggiest idea what just happened. Please try again.\n" + playFabError;
    switch( playFabError.Error ) {
      case PlayFabErrorCode.UnableToConnectToDatabase:
        message = "Oh, snap!  Internet is down. Please check your connection and try again.";
        break;
      case PlayFabErrorCode.EmailAddressNotAvailable: 
        message = "You son-of-a-gun, you! That email address is already registered. Please use a different email address.";
        break;
      case PlayFabErrorCode.AccountNotFound:
      case PlayFabErrorCode.InvalidEmailOrPassword:
        message = "Bummer! You entered wrong Email/Password. Please try again.";
        break;
      case PlayFabErrorCode.InternalServerError: 
        message = "Oh, snap!  Internet is down. Please check your connection and try again.";
        break;
    }

    ShowMessage( mainRoot, msgWindowPrefab, message );
  }

	/// <summary>
	/// Shuffles the list in place; an empty or one-item list is left as it is.
	/// </summary>
	public static void Shuffle<T>( List<T> objectList ) {
		// Swaps each slot with a random index from itself to the end of the list; Range with int
		// bounds leaves out the upper value.
		for( int i = 0 ; i < objectList.Count ; i++ ) {
			int r = UnityEngine.Random.Range( i, objectList.Count );
			// When r equals i, the swap would change nothing, so it is skipped.
			if( r == i ) continue;

			T tempA = objectList[ i ];
			objectList[ i ] = objectList[ r ];
			objectList[ r ] = tempA;
		}
	}

	/// <summary>
	/// Logs each card's GameObject name, which for rendered cards is the position-based name from
	/// GetCardName.
	/// </summary>
	public static void printList(List<PlayerCard> list) {
		foreach(PlayerCard card in list){
			Log(card.name);
		}
	}

	/// <summary>
	/// Output appears only in debug builds, so release builds print nothing through this helper.
	/// </summary>
	public static void Log( object msg ) {
		if (UnityEngine.Debug.isDebugBuild) {
			UnityEngine.Debug.Log (msg);
		}
	}
}
