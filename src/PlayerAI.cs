/*
 * Computer opponent built on Player. Outside the tutorial, each frame it starts a move coroutine
 * when none is running and moves are allowed. Each attempt waits three seconds, picks a random
 * affordable card with a legal channel and animates it there. In turn mode, finding none ends the
 * turn. In real-time mode a move is tried only by chance, and a failed try buys a redraw when the
 * AI has ten coins, forcing the next try.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAI : Player {
   /// <summary>
   /// Set before the three-second wait, so only one move coroutine runs at a time.
   /// </summary>
   bool moving;
   PlayerCard cardToPlay;
   Channel channelToPlay;
   bool forceMove;

   public override void Setup () {
      base.Setup ();
   }

   /// <summary>
   /// Calls base.Update so labels and redraw pricing still refresh.
   /// </summary>
   void Update () {
      base.Update ();
      if (GameManager.PLAY_MODE != GameMode.TUTORIAL) {
         if (!moving && canMakeAMove) {
            if (turnbased) {
               StartCoroutine ("MakeATurnMove");
            } else {
               StartCoroutine ("MakeAMove");
            }
         }
      }
   }

   IEnumerator MakeATurnMove () {
      moving = true;
      yield return new WaitForSeconds (3);
      // Checked again because moves may have been blocked during the wait.
      if (canMakeAMove) {
         CheckMoves ();
         if (cardToPlay != null && channelToPlay != null) {
            // The animation is not awaited; the next attempt's three-second wait outlasts its half
            // second.
            StartCoroutine (MoveAndPlayCard (cardToPlay, channelToPlay));
         } else {
            SendMessageUpwards ("EndTurn");
         }
      }
      moving = false;
   }

   IEnumerator MakeAMove () {
      moving = true;
      yield return new WaitForSeconds (3);
      if (canMakeAMove) {
         // The roll is 0 to 99 and moves when it is at most the probability, so a value of 30
         // gives 31 chances in 100.
         int coinFlip = Random.Range (0, 100);
         Helper.Log ("AI moving at " + Time.time + "? " + coinFlip + " at " + Config.AI_MOVE_PROBABILITY);
         if (forceMove || (coinFlip <= Config.AI_MOVE_PROBABILITY)) {
            CheckMoves ();
            if (cardToPlay != null && channelToPlay != null) {
               StartCoroutine (MoveAndPlayCard (cardToPlay, channelToPlay));
               // After a redraw, forceMove skips the roll on the next try and is cleared once a
               // card is played.
               forceMove = false;
            } else {
               if (playerWealth >= 10) {
                  HandleCardRedraw (redrawButton.gameObject);
                  forceMove = true;
               }
            }
         }
      }
      moving = false;
   }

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
      // The card plays itself on the channel once the half-second animation ends.
      card.PlayCardOnChannel (channel);
      // A scripted tutorial play opened this lane; it is closed again for the player's steps.
      channel.isPlayableForTutorial = false;
   }
   /// <summary>
   /// Prefers channels of the card's content type where the opponent already has cards and this AI
   /// has fewer than three. Otherwise it uses any matching channel under that limit, and returns
   /// null if none qualify. Example: matching channels A (opponent 1, own 2) and B (opponent 0, own
   /// 0) give A.
   /// </summary>
   Channel PickChannelForCard (PlayerCard cardToPlay) {
      CardDefinition cardDefinition = cardToPlay.GetCardDefinition ();
      List<Channel> onChannelList = new List<Channel> ();
      List<Channel> otherChannelList = new List<Channel> ();
      foreach (Channel ch in channelList) {
         if (cardDefinition.GetContentType () == ch.GetContentType ()) {
            int opponentCardCount = ch.GetCardCount (this, false);
            int count = ch.GetCardCount (this, true);
            // Channels where the opponent already has cards come first, as long as the three-card
            // limit is not reached.
            if (opponentCardCount > 0 && count < 3) {
               onChannelList.Add (ch);
            }
            if (count < 3) {
               otherChannelList.Add (ch);
            }
         }
      }

      if (onChannelList.Count > 0) {
         int channelIndex = Random.Range (0, onChannelList.Count);
         return onChannelList[channelIndex];
      } else if (otherChannelList.Count > 0) {
         int channelIndex = Random.Range (0, otherChannelList.Count);
         return otherChannelList[channelIndex];
      }
      return null;
   }

   /// <summary>
   /// Clears the previous choice first. Affordable cards are shuffled, so the first one with a
   /// channel is random, and both fields stay null if none fits.
   /// </summary>
   void CheckMoves () {
      cardToPlay = null;
      channelToPlay = null;
      List<PlayerCard> playersAffordableCardList = new List<PlayerCard> ();
      foreach (PlayerCard pc in handCards) {
         if (pc.GetCardDefinition ().GetCost () <= playerWealth) {
            playersAffordableCardList.Add (pc);
         }
      }
      if (playersAffordableCardList.Count > 0) {
         Helper.Shuffle (playersAffordableCardList);
         foreach (PlayerCard pc in playersAffordableCardList) {
            channelToPlay = PickChannelForCard (pc);
            if (channelToPlay != null) {
               cardToPlay = pc;
               break;
            }
         }
      }
   }

   /// <summary>
   /// Tutorial override: flags the named card and channel, then animates and plays the card itself
   /// instead of faking a drag-over.
   /// </summary>
   public override void PlayCardOnChannel (string cardName, string channelName) {
      PlayerCard theCard = null;
      foreach (PlayerCard pc in handCards) {
         if (pc.name == cardName) {
            pc.isPlayableForTutorial = true;
            theCard = pc;
            break;
         }
      }


      Channel theChannel = null;
      foreach (Channel c in channelList) {
         if (c.name == channelName) {
            c.isPlayableForTutorial = true;
            theChannel = c;
            break;
         }
      }
      StartCoroutine (MoveAndPlayCard (theCard, theChannel));
   }
}
