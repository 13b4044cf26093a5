/*
 * Static hub of play-event delegates. Game code assigns the handler fields, and each On method
 * calls its handler unless it is null. ResetEvents clears every handler field except
 * enterFieldHandler.
 */
using UnityEngine;

public class PlayEvents {

	public delegate void EnterFieldHandler(ChannelCard card,Channel ch, Player player);
	public delegate void TimeWarningHandler();
	public delegate void StartTRHandler();
	public delegate void StartTROnChannelHandler(Channel ch);
	public delegate void StartTROnChannelPlayerHandler(Channel ch,Player player);
	public delegate void EndTRHandler();
	public delegate void EndTROnChannelHandler(Channel ch);
	public delegate void EndTROnChannelPlayerHandler(Channel ch, Player player);
	public delegate void RestartPlayHandler();

	public static EnterFieldHandler enterFieldHandler;
	public static TimeWarningHandler timeWarningHandler;
	public static StartTRHandler startTRHandler;
	public static EndTRHandler endTRHandler;
	public static RestartPlayHandler restartPlayHandler;


	/// <summary>
	/// This handler is one-shot: it is cleared after each call, so it must be assigned again before
	/// the next card enters the field.
	/// </summary>
	public static void OnEnterField(ChannelCard card,Channel ch,Player p){
		if(enterFieldHandler!=null)
			enterFieldHandler(card,ch, p);
		enterFieldHandler = null;
	}
	public static void OnStartTR(){
		if(startTRHandler!=null)
			startTRHandler();
	}
	public static void OnTimeWarning(){
		if(timeWarningHandler!=null)
			timeWarningHandler();
	}
	public static void OnEndTR(){
		if(endTRHandler!=null)
			endTRHandler();
	}
	public static void OnRestartPlay(){
		if(restartPlayHandler!=null){
			restartPlayHandler();
		}
	}

	public static void ResetEvents(){
		timeWarningHandler = null;
		startTRHandler = null;
		endTRHandler = null;
		restartPlayHandler = null;
	}
}
