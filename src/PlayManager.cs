/*
 * Drives a single-device match against an AI opponent and holds the tick resolution that the other
 * play modes reuse. Start builds both decks, the card atlas, the two players and three lanes, then
 * starts the timer. DoTickResolution trades lane attacks between the players and checks for a
 * winner. It then waits on OnGUI, which ties resumeGame to the resolution sound, before play
 * restarts. CheckIfGameOver records the result and hands a data dictionary to SendAnalyticsData,
 * which subclasses override.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayManager : MonoBehaviour {
	
	public Timer gameTimer;
	public BattleChannel battleChannel;
	public StrategyChannel strategyChannel;

	public GameObject channelPrefab;
	public UIGrid channels;
	public GameObject playerPrefab;
	public GameObject aiPrefab;
	public AudioSource battleSound;
	public AudioSource tickResolutionSound;
	public UISprite tickIndicatorOverlay;
	public GameObject bTransition;
	public GameObject dTransition;

	protected List<Player> playerList;
	protected Player player1;
	protected Player player2;

	/// <summary>
	/// These two flags mark a resolution's phase. Both are cleared at its start, the first is set
	/// once damage is settled, and OnGUI sets the second once the resolution sound has stopped.
	/// </summary>
	protected bool isTickCalculationDone = true;
	protected bool gameOver;

	protected bool resumeGame = true;
	protected float ticks;
	protected string modeToSendAnalytics = "Game:Realtime";

	protected bool showAdvancedDetails;

	protected GameObject newGameObject; 
	protected Player player;
	protected List<Channel> channelList;

	public MsgWindow msgWindow;
	bool usedCombo, usedPowerup;
	public WalletUtils walletUtils;
	public GameObject quitter;

	protected virtual void Start () {
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
		UnityEngine.Analytics.Experimental.AnalyticsEvent.GameStart();
		
		UnityEngine.Analytics.Analytics.CustomEvent (modeToSendAnalytics+":Deck:Combo:"+ GameManager.PLAYERDECKDEFINITION.Name+":"+GameManager.OPPONENT.PlayerDeckDefinition.Name);

		gameTimer.interval = 15f;
		gameTimer.allowWarning = true;
		gameTimer.warningTime = 15f;
		applyIndicatorOverlay (0);

		CardDeck playerDeck = new CardDeck( GameManager.PLAYERDECKDEFINITION );
		CardDeck opponentDeck = new CardDeck( GameManager.OPPONENT.PlayerDeckDefinition );

		// One atlas covers both decks' card images, and its sprites are refreshed only after both
		// players exist.
		AtlasCache atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();
		IEnumerable<string> allCards = playerDeck.CardImageNames().Concat( opponentDeck.CardImageNames() );
		atlasCache.GenerateAtlas (allCards, true, false);

		playerList = new List<Player> (2);

		int idx = 0;
		newGameObject = NGUITools.AddChild( this.gameObject, playerPrefab );
		player = newGameObject.GetComponent<Player>();
		// channelList is still null at this point, because the lanes are created later; both
		// players get the list once the lanes exist.
		player.channelList = this.channelList;
		player.userName=GameManager.SCREENNAME;
		newGameObject.name = "Player-" + (idx + 1);
		player.deck = playerDeck;
		player.Setup ();
		playerList.Add( player );
		player1 = player;

		strategyChannel.ShowStrategies( player);

		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Deck:Player:"+GameManager.PLAYERDECKDEFINITION.Name);

		idx = 1;
		newGameObject = NGUITools.AddChild( this.gameObject,aiPrefab );
	    // The AI prefab's PlayerAI component is stored in the Player-typed field, so PlayerAI is a
	    // kind of Player.
	    player = newGameObject.GetComponent<PlayerAI>();
		if (GameManager.IS_ROBOT){
			UnityEngine.Analytics.Analytics.CustomEvent("Game:PVP:Robot");
		}
		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Deck:AI:"+GameManager.OPPONENT.PlayerDeckDefinition.Name);

		player.deck = opponentDeck;
		player.isOpponent = true;
		player.channelList = this.channelList;
		player.userName=GameManager.OPPONENT.Name;
		newGameObject.name = "Player-" + (idx + 1);
		player.Setup ();
		playerList.Add( player );
		player2 = player;

		atlasCache.RefreshSprites ();

		strategyChannel.ShowStrategies( player);
		
		channelList = new List<Channel> (3);
		idx = 0;
		for (; idx < 3; idx++) {
			newGameObject = NGUITools.AddChild( channels.gameObject, channelPrefab );
			// Lanes here get zero-based suffixes, -0 to -2, and each lane is told about both
			// players before it is listed.
			newGameObject.name = channelPrefab.name + "-"+ idx;
			Channel channel = newGameObject.GetComponent<Channel>();
            channel.InitializeChannelPlayer(player1);
            channel.InitializeChannelPlayer(player2);
			channelList.Add( channel );
		}
		channels.Reposition ();


        // With the reference cleared, the block below never runs, and DoTickResolution skips its
        // battle-channel steps too.
        battleChannel = null;

		if (!( battleChannel == null )){
            battleChannel.InitializeChannelPlayer(player1);
            battleChannel.InitializeChannelPlayer(player2);
			channelList.Add( battleChannel );	
		}
		player1.channelList = channelList;
		player2.channelList = channelList;
		// showAdvancedDetails starts false, so this first call switches the numbers on.
		ToggleAdvancedDetails ();
		AudioUtils.Play( battleSound );
		// The timer starts only once the lanes and players exist.
		gameTimer.Start();
		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Ready");

	}

	public void UsedCombo() {
		usedCombo = true;
	}

	public void UsedPowerup() {
		usedPowerup = true;
	}


	public virtual IEnumerator DoTickResolution () {
		ticks++;
		PlayEvents.OnStartTR();

		// The battle music fades over 2 seconds and the zoom transition plays before any damage is
		// worked out.
		yield return StartCoroutine(AudioUtils.Fade( battleSound,FadeType.Out, 2f ));
		bTransition.SetActive(true);
		yield return StartCoroutine ( ParticleEffects.ZoomIn( bTransition, 1.5f, 0.7f ) );
		bTransition.SetActive (false);
		
		applyIndicatorOverlay (2);
		AudioUtils.Play( tickResolutionSound );
		// Clearing both flags makes OnGUI loop the resolution sound until the calculations finish.
		resumeGame = false;
		isTickCalculationDone = false;

		if( GameManager.PLAY_MODE == GameMode.TUTORIAL) {
			yield return new WaitForSeconds (1f);
		} else {
			yield return new WaitForSeconds (3f);
		}

		foreach(Channel channel in channelList){
			if(channel.GetContentType() == ContentType.Card){
				// Both lane attacks are read before either side is hit. channel.Attack may change
				// the incoming value through the callback before it lands: if 9 comes back as 4,
				// player1.Attack receives 4.
				var p1Attack = channel.GetChannelAttack(player1, true);
				var p2Attack = channel.GetChannelAttack(player2, true);

				yield return StartCoroutine( channel.Attack( player1, p2Attack, 
				                                            ( int value ) => p2Attack = value) );

				if (!( battleChannel == null )) p2Attack = battleChannel.Attack( player1, p2Attack);
				yield return StartCoroutine( player1.Attack( p2Attack ) );

				yield return StartCoroutine( channel.Attack( player2, p1Attack, 
				                                            ( int value ) => p1Attack = value ) );

				if (!( battleChannel == null )) p1Attack = battleChannel.Attack( player2, p1Attack);
				yield return StartCoroutine( player2.Attack( p1Attack ) );
				yield return new WaitForSeconds (0.5f);
			}
		}
		if(!(battleChannel==null)){
			yield return StartCoroutine( battleChannel.UpdateCards() );
		}

		PlayEvents.OnEndTR();
		yield return new WaitForSeconds (1);
		yield return StartCoroutine( CheckIfGameOver() );
		// When no result is reached, setting the flag lets OnGUI set resumeGame once the sound
		// stops. The loop below waits for that before play and the timer restart.
		if (!gameOver){	
			isTickCalculationDone = true;
			Helper.Log ("calcs done with resumeGame:"+ resumeGame +" and sound "+tickResolutionSound.isPlaying );
			while(!resumeGame){
				yield return null;
			}
			applyIndicatorOverlay (0);
			AudioUtils.Play( battleSound );
			dTransition.SetActive(true);
			yield return StartCoroutine(ParticleEffects.ZoomIn(dTransition,1.5f,0.7f ));
			dTransition.SetActive(false);
			Helper.Log( "unfreeze game");
			PlayEvents.OnRestartPlay();
			if(gameTimer ) gameTimer.Start();
		}
		else {
			// In tutorial mode a finished game does not leave the scene here.
			if(GameManager.PLAY_MODE != GameMode.TUTORIAL) {
				PlayEvents.ResetEvents();
				yield return StartCoroutine(AudioUtils.Fade( tickResolutionSound,FadeType.Out,2f ));
				Application.LoadLevel("GameOver");
			}
		}
	}

	/// <summary>
	/// Runs on every GUI event to sequence the resolution sound. While calculating, it restarts the
	/// sound whenever it stops. After calculating, it holds resumeGame false while the sound plays
	/// and sets it true once the sound has stopped, which releases the wait in DoTickResolution.
	/// </summary>
	void OnGUI() {
		if(!tickResolutionSound.isPlaying && !resumeGame && !isTickCalculationDone){
			tickResolutionSound.Play();
		}else if(tickResolutionSound.isPlaying && isTickCalculationDone){
			resumeGame = false;
		}else if(!tickResolutionSound.isPlaying && !resumeGame && isTickCalculationDone ){
			resumeGame = true;
		}
	}

	/// <summary>
	/// A side must be at or below zero to lose, and the lower health loses. For example, 0 against
	/// 0 is a draw, -3 against 5 is a loss with scoreGap 8, and -2 against -5 is a win with
	/// scoreGap 3. 3 against 5 leaves the game running. The winner and loser entries hold health
	/// values, not names.
	/// </summary>
	protected virtual IEnumerator CheckIfGameOver () {
		int p1health = player1.GetHealth();
		int p2health = player2.GetHealth();
        Dictionary<string, object> resultData = new Dictionary<string, object> { { "ticks", ticks } };
		if (p1health == p2health && p1health <= 0) {
			gameOver = true;
			GameManager.PLAY_RESULT = PlayResult.DRAW;
			resultData.Add("winner",p1health);
			resultData.Add("loser",p2health);
			resultData.Add("winnerDeck",GameManager.PLAYERDECKDEFINITION.Name);
			resultData.Add("loserDeck",GameManager.OPPONENT.PlayerDeckDefinition.Name);
		} else if (p1health < p2health && p1health <= 0) {
			gameOver = true;
			GameManager.PLAY_RESULT = PlayResult.LOSS;
			resultData.Add("winner",p2health);
			resultData.Add("loser",p1health);
			resultData.Add("scoreGap",(p2health-p1health));
			resultData.Add("loserDeck",GameManager.PLAYERDECKDEFINITION.Name);
			resultData.Add("winnerDeck",GameManager.OPPONENT.PlayerDeckDefinition.Name);
		} else if (p1health > p2health && p2health <= 0) {
			gameOver = true;
			GameManager.PLAY_RESULT = PlayResult.WIN;
			resultData.Add("winner",p1health);
			resultData.Add("loser",p2health);
			resultData.Add("scoreGap",(p1health-p2health));
			resultData.Add("winnerDeck",GameManager.PLAYERDECKDEFINITION.Name);
			resultData.Add("loserDeck",GameManager.OPPONENT.PlayerDeckDefinition.Name);
			// A win against an opponent level above the stored one saves that level, except
			// against a robot or in random PVP.
			if(!GameManager.IS_ROBOT && GameManager.PLAY_MODE != GameMode.PVP_RANDOM && GameManager.OPPONENT.Level > GameManager.LAST_OPPONENT_LEVEL){
				Helper.SetPreference(GameManager.PREFKEY_LAST_WINNING_LEVEL,GameManager.OPPONENT.Level);
			}
		}
		if (gameOver) {
			SendAnalyticsData(resultData);
		}
        yield break;
	}

	protected virtual void SendAnalyticsData( Dictionary<string,object> resultData) {
		UnityEngine.Analytics.Experimental.AnalyticsEvent.GameOver(modeToSendAnalytics, resultData);
	}

	public virtual void DoTickWarning () {
		applyIndicatorOverlay(1);
		PlayEvents.OnTimeWarning();
	}

	public void ToggleAdvancedDetails(){
		if (showAdvancedDetails) {
			Helper.Log ("hide the numbers");
			showAdvancedDetails = false;
		} 
		else {
			Helper.Log ("show the numbers" );
			showAdvancedDetails = true;
		}

		// Needs channelList and player1 already set; only the local player's details are toggled.
		foreach(Channel channel in channelList){
			channel.ToggleAdvancedDetails(showAdvancedDetails);
		}
		
		player1.ToggleAdvancedDetails(showAdvancedDetails);
	}
		                     

	protected void applyIndicatorOverlay( int state) {
	}
	public void Quit(){
		quitter.SetActive(true);
		msgWindow.ShowMessage("Are you sure you want to quit this exciting game?\nPS: We always shed a tear when players quit. :)");
	}
	public void QuitCancel(){
		quitter.SetActive(false);
	}
	/// <summary>
	/// The single-device quit goes straight to the menu; the PVP subclass replaces this with room
	/// handling.
	/// </summary>
	public virtual void QuitOK(){
		PVPMultiplayer.Instance.ResetFlags();
		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Quit", new Dictionary<string,object> {{"ticks",ticks}});
        PlayEvents.ResetEvents();
		Application.LoadLevel("MainMenu");
		PVPMultiplayer.Instance.GameEnd();
	}
}
