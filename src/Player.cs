/*
 * Base card-game player. It holds the deck, the hand as both definitions and spawned PlayerCard
 * objects, health, wealth and the channels cards go to. Setup shuffles outside the tutorial, deals
 * five, renders them, starts a paused one-second coin timer in real-time mode, sets starting
 * stats, and hooks turn events: StartTRHandler blocks moves and RestartPlayHandler refills the
 * hand and adds eight coins. Update refreshes labels each frame and, for the local side, marks
 * playable cards and prices a redraw. Subclasses override play, wealth and strategy methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {
   public PlayerType playerType;
   protected bool canMakeAMove = true;
   public GameObject cardPrefab;
   public GameObject specialCardPrefab;
   public UIGrid handGrid;
   public UILabel powerText;
   public UILabel coinText;
   public UILabel screenName;
   public UISprite healthOverlay;
   /// <summary>
   /// handCardDefs holds only the latest dealt batch that RenderCards spawns, because DrawCards
   /// clears it first; handCards holds every card object on screen.
   /// </summary>
   protected List<CardDefinition> handCardDefs = new List<CardDefinition>();
   protected List<PlayerCard> handCards = new List<PlayerCard>();
   public List<Channel> channelList;
   public bool isOpponent;
   public GameObject attackEffect;
   public GameObject attackEffectPoint;
   public Timer coinTimer;
   /// <summary>
   /// Grows with each rendered card so card names stay distinct.
   /// </summary>
   private int cardNameCount;
   public UIButton redrawButton;
   public UILabel redrawCostLabel;
   public string userName;
   protected bool showAdvancedDetails;
   public int playerHealth;
   public int playerWealth;
   public bool turnbased;
   /// <summary>
   /// Recomputed each Update and charged by HandleCardRedraw.
   /// </summary>
   private int costToFreshDraw;
   public CardDeck deck;

   public virtual void Setup () {
      Helper.Log ("player set up called");
      if(GameManager.PLAY_MODE != GameMode.TUTORIAL){
          deck.Shuffle();
      }
      handCardDefs.AddRange (deck.DealHand (5));
      RenderCards ();
      // The timer is started but left paused; unpausing is left to other code.
      if(!turnbased){
        coinTimer.interval = 1.0f;
        coinTimer.Start ();
        coinTimer.pause = true;
      }
    playerHealth = (turnbased) ? 250 : 200;
    playerWealth = (turnbased) ? 10 : 15;
      screenName.text = userName;

      PlayEvents.startTRHandler += StartTRHandler;
      PlayEvents.restartPlayHandler += RestartPlayHandler;
   }

   protected void Update () {
      if (powerText != null) {
         powerText.text = playerHealth.ToString ();
      }

      if (coinText != null) {
         coinText.text = playerWealth.ToString ();
      }
      if (!isOpponent) {
         // While moves are blocked, cards are checked as if the player had no coins.
         int coinEval = (canMakeAMove) ? playerWealth : 0;
         // The price is the base cost plus each card's discard cost. Example: base C with cards
         // discarding 1, 2 and 2 costs C+5.
         costToFreshDraw = Config.COST_FRESH_DRAW;
         foreach (PlayerCard pc in handCards) {
            pc.CheckIfPlayable (coinEval);
            costToFreshDraw += pc.GetCardDefinition ().GetCostToDiscard ();
         }

         // In the tutorial, Update leaves the redraw button to the tutorial.
         if (GameManager.PLAY_MODE != GameMode.TUTORIAL) {
            if (costToFreshDraw <= playerWealth) {
               ToggleRedrawButton (true);
            } else {
               ToggleRedrawButton (false);
            }
         }

         if (redrawCostLabel != null)
            redrawCostLabel.text = costToFreshDraw.ToString ();
      }
   }
   /// <summary>
   /// Outside the tutorial the component stays enabled and isEnabled greys it out, with the label
   /// taking the disabled color. In the tutorial the component itself is switched and the label
   /// stays white.
   /// </summary>
   public void ToggleRedrawButton(bool toggle){
     if (redrawButton != null && redrawCostLabel != null) {
            if(GameManager.PLAY_MODE != GameMode.TUTORIAL){
               redrawButton.enabled = true;
               redrawButton.isEnabled = toggle;
               redrawCostLabel.color = (toggle) ? Color.white : redrawButton.disabledColor;
            }else{
               redrawCostLabel.color = Color.white;
               redrawButton.enabled  = toggle;
            }
         }
   }
   private void printHand () {
      Helper.Log ("for player:" + this.name);
      foreach (CardDefinition cd in handCardDefs) {
         Helper.Log (cd.GetName ());
      }
   }

   public void DrawCards () {
      // Tops the hand back up to five; with two cards left it deals three. The kept cards stay in
      // handCards and only the new batch is spawned.
      int cardsToDraw = 5 - handCards.Count;
      handCardDefs.Clear ();
      handCardDefs.AddRange (deck.DealHand (cardsToDraw));
      RenderCards ();
   }

   private void RenderCards () {
      for (int i = 0; i < handCardDefs.Count; i++) {
         CardDefinition cd = handCardDefs[i];
         GameObject cardTemplate = (cd.GetContentType () == ContentType.WORK) ? cardPrefab : specialCardPrefab;
         GameObject go = NGUITools.AddChild (handGrid.gameObject, cardTemplate);
         if (isOpponent) {
            go.SetActive (false);
         }
         // Pre-increment, so the first card gets number 1.
         go.name = Helper.GetCardName (cd.GetID (), ++cardNameCount);
         PlayerCard pc = go.GetComponent <PlayerCard> ();
         pc.Initialize (cd, this);
         Helper.ToggleAdvancedDetails (go, showAdvancedDetails);
         handCards.Add (pc);
      }
      if (handGrid != null)
         handGrid.Reposition ();
   }

   public void HandleCardRedraw (GameObject buttonObject) {
      // Outside the tutorial a redraw needs canMakeAMove; in the tutorial it is always allowed.
      if ((GameManager.PLAY_MODE != GameMode.TUTORIAL && canMakeAMove) || GameManager.PLAY_MODE == GameMode.TUTORIAL) {
         Helper.Log ("handle redraw: " + this.isOpponent);

         //clear old cards
         foreach (PlayerCard pc in handCards) {
            pc.Kill ();
         }

         handCardDefs.Clear ();
         handCards.Clear ();
         handCardDefs.AddRange (deck.DealHand (5));
         RenderCards ();
         // Charges the price from the latest Update, which was based on the old hand.
         playerWealth -= costToFreshDraw;

         if (GameManager.PLAY_MODE == GameMode.TUTORIAL) {
            SendMessageUpwards ("ValidateRedrawClick", SendMessageOptions.DontRequireReceiver);
         }
      }
   }

   /// <summary>
   /// Cost is subtracted without a floor, the card leaves both lists and is destroyed, and the
   /// channel is updated as a local play.
   /// </summary>
   public virtual void PlayCard (PlayerCard card, PlayedCardDefinition playedCard) {
      CardDefinition cd = playedCard.GetCardDefinition ();
      playerWealth -= cd.GetCost ();
      handCardDefs.Remove (cd);
      handCards.Remove (card);
      card.Kill ();
      playedCard.GetChannel ().UpdateChannel (playedCard, true);
   }

   public virtual void PlayCard (ChannelCard playingCard, PlayedCardDefinition playedCard) {
      StartCoroutine (PlayCard (playingCard, playedCard, 0));
   }

   /// <summary>
   /// The unused int separates this coroutine overload from the void one with the same first two
   /// parameters.
   /// </summary>
   public virtual IEnumerator PlayCard (ChannelCard playingCard, PlayedCardDefinition playedCard, int dummy) {
      Channel ch = playingCard.playedChannel;
      Player ownerPlayer = playingCard.player;
      List<ChannelCard> cardList = new List<ChannelCard> ();
      cardList.Add (playingCard);
      yield return StartCoroutine (ch.RefreshChannelPlayer (ownerPlayer, cardList));
      playedCard.GetChannel ().UpdateChannel (playedCard, true);
   }

   /// <summary>
   /// A channel accepts the card when content types match and this player has fewer than three
   /// cards there.
   /// </summary>
   public bool CheckIfOnOkChannel (CardDefinition cardDefinition, Channel ch) {
      int count = ch.GetCardCount (this, true);
      if (cardDefinition.GetContentType () == ch.GetContentType () && count < 3) {
         return true;
      } else {
         return false;
      }
   }

   /// <summary>
   /// Attacks of zero or less do nothing. Health drops only after the one-second floating text. The
   /// overlay divides by 200, so 150 health fills 0.75, and turn-based health above 200 fills past
   /// 1.
   /// </summary>
   public IEnumerator Attack (int attack) {
      if (attack > 0) {
         GameObject newEffect = Instantiate (attackEffect, attackEffectPoint.transform.position, Quaternion.identity) as GameObject;
         float yAngle = (isOpponent) ? 45 : -45;
         Quaternion rotation = Quaternion.Euler (20f, yAngle, 0f);
         newEffect.transform.rotation = rotation;
         float textDuration = 1f;
         yield return StartCoroutine (ParticleEffects.TimedText (attackEffectPoint, textDuration, "-" + attack.ToString ()));
         ReduceHealth (attack);
         if (healthOverlay != null) {
            healthOverlay.fillAmount = playerHealth / 200f;
         }
      }
   }

   public virtual void ReduceHealth (int attack) {
      playerHealth -= attack;
   }

   public virtual void AddToWealth (int coins) {
      // Wealth never goes below zero: 5 coins plus -8 gives 0.
      playerWealth = (playerWealth + coins <= 0) ? 0 : (playerWealth + coins);
   }

   /// <summary>
   /// In real-time mode it adds 8 coins only when moves are allowed, but restarts the timer either
   /// way.
   /// </summary>
   private void DoCoinCheck () {
      if (!turnbased) {
         if (canMakeAMove) {
            AddToWealth (8);
         }
         coinTimer.Start ();
      }
   }

   public int GetHealth () {
      return playerHealth;
   }

   public int GetWealth () {
      return playerWealth;
   }

   public void CanPlay (bool canPlay) {
      canMakeAMove = canPlay;
   }

   public void ToggleAdvancedDetails (bool toggleAdvancedDetails) {
      showAdvancedDetails = toggleAdvancedDetails;
      Helper.ToggleAdvancedDetails (this.gameObject, showAdvancedDetails);
   }

   protected void StartTRHandler () {
      CanPlay (false);
   }

   protected virtual void RestartPlayHandler () {
      CanPlay (true);
      DrawCards ();
      AddToWealth (8);
   }



   /// <summary>
   /// For tutorials, flags the first card and channel with matching names and fakes a drag-over on
   /// this player's zone in that channel.
   /// </summary>
   public virtual void PlayCardOnChannel (string cardName, string channelName) {
      foreach (PlayerCard pc in handCards) {
         if (pc.name == cardName) {
            pc.isPlayableForTutorial = true;
            break;
         }
      }
      foreach (Channel c in channelList) {
         if (c.name == channelName) {
            c.isPlayableForTutorial = true;
            Transform zone = c.transform.Find (this.name);
            zone.gameObject.GetComponent<ChannelZone> ().OnDragOver ();
            break;
         }
      }
   }

   /// <summary>
   /// Clears the flags only; no zone state is reset.
   /// </summary>
   public void ClearCardAndChannel (string cardName, string channelName) {
      foreach (PlayerCard pc in handCards) {
         if (pc.name == cardName) {
            pc.isPlayableForTutorial = false;
            break;
         }
      }
      foreach (Channel c in channelList) {
         if (c.name == channelName) {
            c.isPlayableForTutorial = false;
            break;
         }
      }
   }

   public virtual void ShowStrategy(Channel channel, StrategyCardDefinition sDef,bool removeHelpers){
      channel.ShowStrategy(this,sDef,removeHelpers);
   }
}
