/*
 * Plays the AI match in alternating turns instead of on a running clock, and Start does not start
 * the timer. Start builds the same decks, players and three lanes as the base, marks both players
 * turn-based, keeps and lists the battle lane and tosses for the first turn. EndTurn runs
 * EndOfTurn. On every turn after the first, EndOfTurn resolves attacks through this class's
 * DoTickResolution. It then hands control and 15 wealth to the other player.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class TurnPlayManager : PlayManager {

	public UIButton endTurnButton;
	public UILabel turnLabel;

	private bool isFirstTurn = true;

	protected override void Start(){
		modeToSendAnalytics = "Game:TurnPlay";

		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Launch");



		applyIndicatorOverlay (0);		
		
		CardDeck playerDeck = new CardDeck( GameManager.PLAYERDECKDEFINITION );
		CardDeck opponentDeck = new CardDeck( GameManager.OPPONENT.PlayerDeckDefinition );
		
		AtlasCache atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();
		IEnumerable<string> allCards = playerDeck.CardImageNames().Concat( opponentDeck.CardImageNames() );
		atlasCache.GenerateAtlas (allCards, true, false);

		playerList = new List<Player> (2);
		
		int idx = 0;
		newGameObject = NGUITools.AddChild( this.gameObject, playerPrefab );
		player = newGameObject.GetComponent<Player>();
		// channelList is still null here; both players get the real list once the lanes exist.
		player.channelList = this.channelList;
		player.userName=GameManager.SCREENNAME;
		newGameObject.name = "Player-" + (idx + 1);
		player.turnbased = true;
		player.deck = playerDeck;
		player.Setup ();
		playerList.Add( player );
		player1 = player;
		
		strategyChannel.ShowStrategies( player);

        UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics + ":Deck:Player:" + GameManager.PLAYERDECKDEFINITION.Name);
		
		idx = 1;
		newGameObject = NGUITools.AddChild( this.gameObject,aiPrefab );
		player = newGameObject.GetComponent<PlayerAI>();
        UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics + ":Deck:AI:" + GameManager.OPPONENT.PlayerDeckDefinition.Name);
		player.turnbased = true;
		player.deck = opponentDeck;
		player.isOpponent = true;
		player.channelList = this.channelList;
		player.userName=GameManager.OPPONENT.Name;
		newGameObject.name = "Player-" + (idx + 1);
		player.Setup ();
		playerList.Add( player );
		player2 = player;
		
		
		strategyChannel.ShowStrategies( player);

        // The toss runs before the lanes exist; it only sets who moves, the button state and the
        // first wealth grant.
        SetupTurn();
		
		channelList = new List<Channel> (3);
		idx = 0;
		for (; idx < 3; idx++) {
			newGameObject = NGUITools.AddChild( channels.gameObject, channelPrefab );
			newGameObject.name = channelPrefab.name + "-"+ idx;
			Channel channel = newGameObject.GetComponent<Channel>();
			channel.InitializeChannelPlayer( player1 );
			channel.InitializeChannelPlayer( player2 );
			channelList.Add( channel );
		}
		channels.Reposition ();
		
		
		battleChannel.InitializeChannelPlayer( player1 );
		battleChannel.InitializeChannelPlayer( player2 );

		// Unlike the base, the battle lane stays set and is listed with the three card lanes, and
		// DoTickResolution uses it without null checks.
		channelList.Add( battleChannel );	
		
		player1.channelList = channelList;
		player2.channelList = channelList;
		ToggleAdvancedDetails ();
		AudioUtils.Play( battleSound );

		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Ready");
	}

	public override IEnumerator DoTickResolution () {
		// The button stays disabled through the resolution; a later turn change re-enables it only
		// when player1 becomes current.
		endTurnButton.enabled = false;
		ticks++;
		PlayEvents.OnStartTR();
		resumeGame = false;
		isTickCalculationDone = false;
		
		applyIndicatorOverlay (2);
		// The battle music stops outright instead of fading, and there is no zoom transition or
		// tutorial-length wait.
		battleSound.Stop ();
		AudioUtils.Play( tickResolutionSound );
		yield return new WaitForSeconds (2f);
		
		foreach(Channel channel in channelList){
			if(channel.GetContentType() == ContentType.Card){
				var p1Attack = channel.GetChannelAttack(player1, true);
				var p2Attack = channel.GetChannelAttack(player2, true);
				yield return StartCoroutine( channel.Attack( player1, p2Attack, 
				                                            ( int value ) => p2Attack = value) );
				p2Attack = battleChannel.Attack( player1, p2Attack);
				yield return StartCoroutine( player1.Attack( p2Attack ) );
				yield return StartCoroutine( channel.Attack( player2, p1Attack, 
				                                            ( int value ) => p1Attack = value ) );
				
				p1Attack = battleChannel.Attack( player2, p1Attack);
				yield return StartCoroutine( player2.Attack( p1Attack ) );
				yield return new WaitForSeconds (0.5f);
			}
		}
		yield return StartCoroutine( battleChannel.UpdateCards() );

		PlayEvents.OnEndTR();
		yield return new WaitForSeconds (1);
		yield return StartCoroutine( CheckIfGameOver() );
		
		// With no result, this waits on OnGUI as the base does but restarts no timer. With a
		// result, it always leaves for GameOver, tutorial or not.
		if (!gameOver){
			isTickCalculationDone = true;
			Helper.Log ("calcs done with resumeGame:"+ resumeGame +" and sound "+tickResolutionSound.isPlaying );
			while(!resumeGame){
				yield return null;
			}
			Helper.Log( "unfreeze game");
			applyIndicatorOverlay (0);
			AudioUtils.Play( battleSound );
		}
		else {
			PlayEvents.ResetEvents();
			yield return StartCoroutine(AudioUtils.Fade( tickResolutionSound,FadeType.Out,2f ));
			Application.LoadLevel("GameOver");
		}
	}

	public void EndTurn(){
		StartCoroutine (EndOfTurn ());
	}

	private void SetupTurn(){
		// Random.Range with integer bounds excludes the upper one, so the toss is 0 or 1. A 0
		// gives player1 the first turn and the End Turn button; a 1 gives the first turn to the
		// opponent.
		int tossResult = UnityEngine.Random.Range (0,2);
		Helper.Log("Toss: "+ tossResult);
		if (tossResult == 0){
			GameManager.CURRENT_PLAYER = player1;
			player2.CanPlay(false );
			endTurnButton.enabled = true;
			turnLabel.text ="End Turn";
			applyIndicatorOverlay(0);
		}
		if (tossResult == 1){
			GameManager.CURRENT_PLAYER = player2;
			player1.CanPlay(false );
			endTurnButton.enabled = false;
			turnLabel.text ="Opponent's Turn";
			applyIndicatorOverlay(1);
		}
		
		GameManager.CURRENT_PLAYER.AddToWealth(15);
	}

	private IEnumerator EndOfTurn(){
		// The first end of turn skips resolution and only updates the battle lane's cards. With
		// toss 0, player1 ends the turn, nothing resolves, player1 draws and player2 gets 15
		// wealth. When player2 then ends its turn, attacks resolve and play returns to player1.
		if(!isFirstTurn){
			yield return StartCoroutine( DoTickResolution());
		}
		else{
			endTurnButton.enabled = false;
			yield return StartCoroutine( battleChannel.UpdateCards() );
		}
		isFirstTurn = false;
		// The player whose turn just ended draws before the current player switches.
		GameManager.CURRENT_PLAYER.DrawCards();

		Helper.Log ("changing player from:" + GameManager.CURRENT_PLAYER.name);
		if (GameManager.CURRENT_PLAYER == player1) {
			GameManager.CURRENT_PLAYER = player2;
			player1.CanPlay(false );

			endTurnButton.enabled = false;
			turnLabel.text ="Opponent's Turn";
			applyIndicatorOverlay(1);
		} else if (GameManager.CURRENT_PLAYER == player2) {
			GameManager.CURRENT_PLAYER = player1;
			player2.CanPlay(false );

			endTurnButton.enabled = true;
			turnLabel.text ="End Turn";
			applyIndicatorOverlay(0);
		}

		Helper.Log("to:"+GameManager.CURRENT_PLAYER.name);
		// Only the new current player is enabled, and it gains 15 wealth at the start of each of
		// its turns.
		GameManager.CURRENT_PLAYER.CanPlay(true );
		GameManager.CURRENT_PLAYER.AddToWealth(15);
	}
}
