/*
 * Runs a two-device match over Photon on top of the shared play flow. Each device treats its own
 * player as player1 and the remote one as player2. Start builds three lanes and network-spawns the
 * local player. SetupPlayer wires each arriving player into the lanes, and the opponent's arrival
 * builds the card atlas and starts the game. The master client drives the timer and health and
 * pushes them to the other client through OnPhotonSerializeView, while midGameMishap decides how
 * QuitOK and OnLeftRoom leave the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PVPRealtimePlayManager : PlayManager {

	public GameObject quitCancelObject;
	/// <summary>
	/// Set only by OnConnectionFail; when true, QuitOK loads the menu itself and OnLeftRoom only
	/// logs.
	/// </summary>
	bool midGameMishap;

	/// <summary>
	/// The local player must come through here before the opponent, because the opponent branch
	/// reads player1.deck to build the atlas.
	/// </summary>
	public void SetupPlayer( Player player ) {
        playerList.Add(player);
		Helper.Log ( "setup for "+player.name +": opp? "+player.isOpponent);
		if (!player.isOpponent) {
			player.name = "Player-1";
			player.deck = new CardDeck( GameManager.PLAYERDECKDEFINITION );
			if(PhotonNetwork.isMasterClient) {
				UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Deck:Player:"+GameManager.PLAYERDECKDEFINITION.Name);
			}
			Helper.SetParent( player.transform, transform );
			player.userName = GameManager.SCREENNAME;
			player.Setup();
            player1 = player;
		} else {
			player.name = "Player-2";
			player2 = player;

			AtlasCache atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();
			IEnumerable<string> allCards = player1.deck.CardImageNames().Concat( player2.deck.CardImageNames() );
			atlasCache.GenerateAtlas (allCards, true, false);
			
			atlasCache.RefreshSprites ();
            StartGame();
		}
	   // In the opponent branch this runs after StartGame, so it disables only player2. A local
	   // player arriving alone stays disabled until the opponent arrives and StartGame enables it.
	   player.CanPlay( false );
	   strategyChannel.ShowStrategies( player);
       player.channelList = channelList;

       foreach (Channel channel in channelList)
       {
           channel.InitializeChannelPlayer(player);
       }

       if (!( battleChannel == null ))
       {
           battleChannel.InitializeChannelPlayer(player);
       }
	}
    private void StartGame()
    {
        
        // Only the master unpauses here; the other client is unpaused, and its timer overwritten,
        // by each value it receives in OnPhotonSerializeView.
        if (PhotonNetwork.isMasterClient)
        {
            gameTimer.pause = false;
        }
        player1.CanPlay(true);
    }

    void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
    {
        // The master writes the timer, then its player1 health, then its player2 health, and
        // health only outside a resolution. The reader assigns the values in mirrored order
        // because the master's player1 is the reader's player2. With master health 12 and 7, the
        // client sets its player2 to 12 and its player1 to 7.
        if ( stream.isWriting )
        {
            if(PhotonNetwork.isMasterClient)
            {
                stream.SendNext( gameTimer.theTimer);
                if(isTickCalculationDone)
                {
                    stream.SendNext(player1.playerHealth);
                    if(player2!=null)
                    {
                        stream.SendNext(player2.playerHealth);
                    }
                }
            }
        }
        else
        {
            if(!PhotonNetwork.isMasterClient)
            {
                float remoteTime= (float) stream.ReceiveNext();
                gameTimer.pause = false;
                gameTimer.theTimer = remoteTime;

                if(isTickCalculationDone)
                {
                    if(player2!=null)
                    {
                        player2.playerHealth = (int)stream.ReceiveNext();
                    }
                    player1.playerHealth = (int)stream.ReceiveNext();
                }
            }
        }
    }

    protected override void Start() {
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
        Helper.Log ("ismaster: "+ PhotonNetwork.isMasterClient );
        PhotonNetwork.isMessageQueueRunning = true;

        modeToSendAnalytics = "Game:PVP";
        if (PhotonNetwork.isMasterClient) {
            UnityEngine.Analytics.Experimental.AnalyticsEvent.GameStart();
        }
        gameTimer.interval = 15f;
        gameTimer.allowWarning = true;
        gameTimer.warningTime = 15f;
        gameTimer.Start();
        gameTimer.pause = true;

        applyIndicatorOverlay (0);
        

		channelList = new List<Channel> (3);
		int idx = 0;
		for (; idx < 3; idx++) {
			newGameObject = NGUITools.AddChild( channels.gameObject, channelPrefab );
			newGameObject.name = channelPrefab.name + "-"+ (idx + 1);
			Channel channel = newGameObject.GetComponent<Channel>();
			channel.SetID( idx + 1 );
			channelList.Add( channel );
		}
		channels.Reposition ();

        // idx is 3 after the loop, so the battle lane gets ID 4. The reference is then cleared, so
        // the block below never adds it and the inherited tick resolution skips its battle-channel
        // steps.
        battleChannel.SetID(idx + 1);

        battleChannel = null;

		if (!( battleChannel == null )){
			channelList.Add( battleChannel );	
		}
		
		playerList = new List<Player> (2);
		
		// Photon instantiation spawns the NetworkPlayer resource for everyone in the room, in
		// group 0.
		newGameObject = PhotonNetwork.Instantiate( "NetworkPlayer", Vector3.zero, Quaternion.identity, 0 );
		player = newGameObject.GetComponent<Player>();
        SetupPlayer(player);

		
		ToggleAdvancedDetails ();
		AudioUtils.Play( battleSound );

		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":Ready");
	}

	/// <summary>
	/// Only the master reports the result, but both sides leave the room. OnLeftRoom then loads
	/// GameOver, since gameOver is already set when this is called.
	/// </summary>
	protected override void SendAnalyticsData( Dictionary<string,object> resultData) {
		if(PhotonNetwork.isMasterClient) {
			UnityEngine.Analytics.Experimental.AnalyticsEvent.GameOver(modeToSendAnalytics, resultData);
		}
		PhotonNetwork.LeaveRoom();
	}


    public override void QuitOK()
    {
        if (PhotonNetwork.isMasterClient)
        {
            Helper.Log("Opening Room....." + PhotonNetwork.room.Name); 
            PhotonNetwork.room.IsOpen = true;
        }
        PVPMultiplayer.Instance.ResetFlags();
        PVPMultiplayer.Instance.LeaveCurrentRoom(null);
        Helper.Log("quitting.." );
        PlayEvents.ResetEvents();
        // With a working connection, leaving the room triggers OnLeftRoom, which loads the menu.
        // After a connection failure the menu is loaded directly here instead.
        if (!midGameMishap){
            UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics + ":Quit", new Dictionary<string, object> { { "ticks", ticks } });
            SendAnalytics("Quit");
            PhotonNetwork.LeaveRoom();
        }
        else{
            Application.LoadLevel("MainMenu");
        }
        PVPMultiplayer.Instance.GameEnd();
    }
    
	void OnLeftRoom() {
		if (gameOver){
			Application.LoadLevel("GameOver");
		}
		else if (!midGameMishap){
			Application.LoadLevel ("MainMenu");
		}
		else {
			Helper.Log("mid game mishap");
		}
	}

	void OnPhotonPlayerDisconnected( PhotonPlayer otherPlayer ) {
		if ( gameOver ) return;
		Helper.Log ("remote player disconnected");
		SendAnalytics("Quit:Opponent");
        PlayEvents.ResetEvents();
		// Hides quitCancelObject, shows the quit panel and pauses the clock.
		quitCancelObject.SetActive (false);
		quitter.SetActive(true );
		gameTimer.pause = true;
		msgWindow.ShowMessage("Take a bow!! You just won the game. Your opponent quit, rather than keep fighting. :) #winning" );
	}

	void OnConnectionFail( DisconnectCause cause ) {
		Helper.Log("OnConnectionFail Cause: "+ cause );
		quitter.SetActive(true );
		gameTimer.pause = true;
		midGameMishap = true;
		SendAnalytics("Quit:Mishap");
		msgWindow.ShowMessage("Rotten luck.  We lost internet connection. Please check your connection and play another game.");

	}

	void SendAnalytics( string userEvent) {
		// Builds names such as Game:PVP:Quit:Opponent:Master.
		var role = PhotonNetwork.isMasterClient ? "Master" : "Client";
		UnityEngine.Analytics.Analytics.CustomEvent(modeToSendAnalytics+":"+userEvent+":"+ role);
	}

	
}
