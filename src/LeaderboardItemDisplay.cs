/*
 * Fills one leaderboard row from a PlayFab entry, showing the zero-based Position plus one, so
 * position 0 reads as rank 1.
 */
using UnityEngine;
using PlayFab.ClientModels;

public class LeaderboardItemDisplay : MonoBehaviour {

	public UILabel rank;
	public UILabel playername;
	public UILabel value;

	public PlayerLeaderboardEntry item;

	public void Initialize(PlayerLeaderboardEntry item){
		this.item = item;
		rank.text = (item.Position + 1).ToString();
		playername.text = item.DisplayName;
		value.text = item.StatValue.ToString();
	}
}
