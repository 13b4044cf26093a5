/*
 * Runs a networked player over Photon. The local instance sets up its display and sends its deck
 * and id to other clients with a buffered RPC; remote copies build an opponent display and deck
 * from it in SetupOpponent and register as GameManager.OPPONENT. Card plays stamp
 * PhotonNetwork.time, run the base logic, then send MakeOpponentMove, which rebuilds the card from
 * the opponent's deck, animates it and updates the channel. Strategies travel the same way, wealth
 * is synced through OnPhotonSerializeView, and wealth gains and restarts apply only on the owning
 * view.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using PlayFab.ClientModels;
using PlayFab.Json;

public class PVPPlayer : Player {
   public PhotonView photonView;
   public GameObject playerDisplayPrefab;
   public GameObject opponentDisplayPrefab;
   public GameObject opponentMovePositionObject;

   public override void Setup () {
      SetUpPlayer (playerDisplayPrefab);
      redrawButton.gameObject.SetActive (true);
      UIEventListener.Get(redrawButton.gameObject).onClick += HandleCardRedraw;
      base.Setup ();
      // OthersBuffered keeps the call buffered so later joiners still get it. The argument order
      // must match SetupOpponent's deck file, card JSON and user id.
      photonView.RPC ("SetupOpponent", PhotonTargets.OthersBuffered, new object[] {GameManager.PLAYERDECKDEFINITION.DeckFile, JsonWrapper.SerializeObject(GameManager.PLAYERDECKDEFINITION.Cards), GameManager.PLAYFAB_USER.PlayFabId});
   }

   /// <summary>
   /// Each path below must exist in both the player and the opponent prefab. Otherwise
   /// transform.Find returns null and the chained GetComponent throws.
   /// </summary>
   void SetUpPlayer (GameObject prefabObject) {
      GameObject go = NGUITools.AddChild (this.gameObject, prefabObject);
      go.name = "PlayerDisplay";
      handGrid = go.transform.Find ("HandCardsGrid").GetComponent<UIGrid> ();
      powerText = go.transform.Find ("Display/Sprite/Power").GetComponent<UILabel> ();
      coinText = go.transform.Find ("Display/Sprite/Coins").GetComponent<UILabel> ();
      screenName = go.transform.Find ("Display/Sprite/Name").GetComponent<UILabel> ();
      healthOverlay = go.transform.Find ("Display/Sprite/Progress").GetComponent<UISprite> ();
      // The attack text point reuses the Coins label object.
      attackEffectPoint = go.transform.Find ("Display/Sprite/Coins").gameObject;
      redrawButton = go.transform.Find ("Display/Sprite/Redraw").GetComponent<UIButton> ();
      redrawCostLabel = go.transform.Find ("Display/Sprite/Redraw/Label").GetComponent<UILabel> ();
   }

   /// <summary>
   /// Runs on other clients for the sender's copy, with Photon appending the PhotonMessageInfo. The
   /// copy is marked as opponent and its coin timer is paused, since its wealth arrives through
   /// serialization.
   /// </summary>
   [PunRPC]
   void SetupOpponent (string jsonFile, string jsonCardData, string userId, PhotonMessageInfo info) {
      SetUpPlayer (opponentDisplayPrefab);
      redrawButton.gameObject.SetActive (false);
      isOpponent = true;
      coinTimer.pause = true;
      userName = info.sender.name;
      // A non-master client in friends mode shows the name held by PVPMultiplayer instead of the
      // Photon sender name.
      if(!PhotonNetwork.isMasterClient && GameManager.PLAY_MODE == GameMode.PVP_FRIENDS) {
         Helper.Log("OpponentName...." + PVPMultiplayer.Instance.opponentName);
         screenName.text = PVPMultiplayer.Instance.opponentName;
      } else {
         screenName.text = userName;
      }

      // Same starting values as Player.Setup: turn-based gives 250 health and 10 coins, real-time
      // gives 200 and 15.
      playerHealth = (turnbased) ? 250 : 200;
      playerWealth = (turnbased) ? 10 : 15;
      PlayEvents.startTRHandler += StartTRHandler;
      PlayEvents.restartPlayHandler += RestartPlayHandler;

      DeckDefinition deckDef;
      // Card data sent as JSON takes priority; a deck-file deck has no card list, which arrives
      // as the JSON text "null", and its deck file is used then.
      if (jsonCardData != null && jsonCardData != "null")
         deckDef = new DeckDefinition (null, null, (JsonArray) JsonWrapper.DeserializeObject (jsonCardData), null);
      else
         deckDef = new DeckDefinition (null, null, null, null, jsonFile);

      // The whole deck becomes handCardDefs. MakeOpponentMove later looks cards up in this deck by
      // ID, so it must match the sender's deck.
      deck = new CardDeck (deckDef);
      handCardDefs = deck.GetDeck ();

      // Level and reward multiplier are 0 and there is no picture.
      GameManager.OPPONENT = new PlayerDef (
         userId, 
         userName, 
         0, 
         0, 
         null, 
         deckDef
      );

      // Photon has exactly one master client, so each match's deck analytics are sent from one
      // side.
      if (PhotonNetwork.isMasterClient) {
		Analytics.CustomEvent("Game:PVP:Deck:Combo:"+GameManager.PLAYERDECKDEFINITION.Name+":"+GameManager.OPPONENT.PlayerDeckDefinition.Name);
        Analytics.CustomEvent("Game:PVP:Deck:Opponent:"+GameManager.OPPONENT.PlayerDeckDefinition.Name);
      }

      GameObject main = GameObject.Find ("Main");
      // Reparenting under Main comes first, so the SetupPlayer message sent upwards reaches Main's
      // handlers.
      Helper.SetParent (this.transform, main.transform);

      SendMessageUpwards ("SetupPlayer", this);
   }

   /// <summary>
   /// The owner writes its wealth and the others read it. The read order must match the write
   /// order, and the value must box an int for the cast.
   /// </summary>
   void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
      if (stream.isWriting) {
         stream.SendNext (playerWealth);
      } else {
         playerWealth = (int) stream.ReceiveNext ();
      }
   }

   /// <summary>
   /// A remote copy never redraws or gains coins on restart; its wealth comes only from the stream.
   /// </summary>
   protected override void RestartPlayHandler () {
      if (photonView.isMine) {
         base.RestartPlayHandler ();
      }
   }

   public override void AddToWealth (int coins) {
      Helper.Log ("pvp AddToWealth: " + photonView.isMine);
      if (photonView.isMine) {
         base.AddToWealth (coins);
      }
   }

   /// <summary>
   /// The time is stamped before the base play, so the channel and the RPC both see it.
   /// </summary>
   public override void PlayCard (PlayerCard card, PlayedCardDefinition playedCard) {
      Helper.Log (PhotonNetwork.time + ": will play " + card.name);
      playedCard.SetPlayedTime (PhotonNetwork.time);
      base.PlayCard (card, playedCard);
      Helper.Log (PhotonNetwork.time + ": played " + card.name + " at " + playedCard.GetPlayedTime ());
      photonView.RPC ("MakeOpponentMove", PhotonTargets.OthersBuffered, new object[] {playedCard.GetCardDefinition ().GetID (), playedCard.GetChannel ().GetID (), playedCard.GetPlayedTime ()});
   }

   public override void PlayCard (ChannelCard playingCard, PlayedCardDefinition playedCard) {
      StartCoroutine (PlayCard (playingCard, playedCard, 0));
   }

   /// <summary>
   /// Waits for the base channel refresh to finish before telling the other clients.
   /// </summary>
   public override IEnumerator PlayCard (ChannelCard card, PlayedCardDefinition playedCard, int dummy) {
      playedCard.SetPlayedTime (PhotonNetwork.time);
      yield return StartCoroutine (base.PlayCard (card, playedCard, 0));
      photonView.RPC ("MakeOpponentMove", PhotonTargets.OthersBuffered, new object[] {playedCard.GetCardDefinition ().GetID (), playedCard.GetChannel ().GetID (), playedCard.GetPlayedTime ()});
   }

   /// <summary>
   /// Finds the card by ID in this opponent's deck and the channel by ID in channelList. If either
   /// is missing, it logs and stops.
   /// </summary>
   [PunRPC]
   IEnumerator MakeOpponentMove (string cardID, int channelID, double playedTime, PhotonMessageInfo info) {
      Helper.Log (info.timestamp + " move card: " + cardID + " to channel: " + channelID + " played at " + playedTime);
      CardDefinition playCardDef = null;
      Channel playChannel = null;
      playCardDef = deck.FindOne (cardID);
      foreach (Channel c in channelList) {
         if (c.GetID () == channelID) {
            playChannel = c;
            break;
         }
      }

      if (playCardDef == null || playChannel == null) {
         Helper.Log ("unknown card: " + cardID + " or channel: " + channelID);
         yield break;
      }

      // WORK cards use cardPrefab and all others use specialCardPrefab, the same choice as
      // RenderCards.
      GameObject cardTemplate = (playCardDef.GetContentType () == ContentType.WORK) ? cardPrefab : specialCardPrefab;

      GameObject newCardObj = NGUITools.AddChild (opponentMovePositionObject, cardTemplate);
      newCardObj.name = Helper.GetCardName (playCardDef.GetID (), 1);
      PlayerCard newCard = newCardObj.GetComponent<PlayerCard> ();
      newCard.Initialize (playCardDef, this);
      Helper.ToggleAdvancedDetails (newCardObj, showAdvancedDetails);
      PlayedCardDefinition pCard = new PlayedCardDefinition ().SetCardDefinition (playCardDef).SetPlayer (this).SetChannel (playChannel).SetPlayedTime (playedTime);

      // After the animation the channel is updated with false, unlike the local path's true.
      yield return StartCoroutine (MoveAndPlayCard (newCard, playChannel));
      Helper.Log ("hand control to channel");
      playChannel.UpdateChannel (pCard, false);
   }

   /// <summary>
   /// Each frame the card lerps from its current position by the elapsed seconds. At 0.25 s it
   /// covers a quarter of the remaining distance, so it eases in rather than moving linearly. After
   /// about half a second the card is killed. The channel needs a child named like this player.
   /// </summary>
   IEnumerator MoveAndPlayCard (PlayerCard card, Channel channel) {
      float startTime = Time.time;
      Transform playerZone = channel.transform.Find (this.name);
      Vector3 toPos = playerZone.position;
      card.gameObject.SetActive (true);
      while (Time.time - startTime <= 0.5) {
         Vector3 fromPos = card.transform.position;
         card.transform.position = Vector3.Lerp (fromPos, toPos, Time.time - startTime);
         yield return 1;
      }
      card.Kill ();
   }

   public override void ShowStrategy (Channel channel, StrategyCardDefinition sCardDef,bool removeHelpers){
      base.ShowStrategy (channel, sCardDef, removeHelpers);
      Helper.Log(this.name+" show strategy: "+sCardDef+" on "+channel);
      // A missing strategy is sent as an empty string, because the RPC carries a string ID.
      string cardID = (sCardDef == null) ? string.Empty : sCardDef.ID;
      photonView.RPC ("ShowOpponentStrategy", PhotonTargets.OthersBuffered, new object[] {channel.GetID (), cardID, removeHelpers});
      Helper.Log(this.name+" after calling rpc:"+cardID);
   }

   [PunRPC]
   void  ShowOpponentStrategy(int channelID, string cardID, bool removeHelpers,PhotonMessageInfo info){
      Helper.Log(this.name+" starting strategy rpc");
      Helper.Log (info.timestamp + " move card: " + cardID + " to channel: " + channelID);
      StrategyCardDefinition strategyCardDef = null;
      Channel playChannel = null;
      strategyCardDef = deck.FindOneStrategy (cardID);
      foreach (Channel c in channelList) {
         if (c.GetID () == channelID) {
            playChannel = c;
            break;
         }
      }
      // Only the channel must be found; a strategy lookup that returns null is still passed on.
      if(playChannel!= null){
         Helper.Log(this.name+" enabling "+strategyCardDef+" on channel: "+playChannel.name);
         playChannel.ShowStrategy(this,strategyCardDef,removeHelpers);
      }
   }
}
