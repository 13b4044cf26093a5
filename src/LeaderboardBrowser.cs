/*
 * Shows one of two ranked lists in an NGUI table: the points leaderboard, top 50, or the
 * tournament leaderboard, top 25, with two taglines read from PlayFab title data. The enabled
 * flags of the two tab buttons double as the tab state: the active tab's button is disabled, and
 * each response callback draws rows only if its tab's button is still disabled. Rows are prefab
 * children ordered by RankSort whenever the table repositions.
 */
using UnityEngine;
using System.Collections;
using PlayFab.ClientModels;
using PlayFab;
using System.Collections.Generic;
using PlayFab.Json;

public class LeaderboardBrowser : MonoBehaviour {
	public GameObject msgWindowPrefab;
	public GameObject loaderPrefab;
	public GameObject pointsLBListItemPrefab;
	public UITable listTable;

	public UIButton leaderboardButton;
	public UIButton tournamentButton;

	public UILabel firstTourneyTagline;
	public UILabel secondTourneyTagline;

	private GameObject mainRoot;
	private Loading loader;
	// Use this for initialization
	void Start () {
		// Custom sorting makes Reposition order rows by leaderboard position instead of the
		// table's default ordering.
		listTable.sorting = UITable.Sorting.Custom;
		listTable.onCustomSort = RankSort;

		mainRoot = GameObject.Find ("Main");
		loader = Helper.GetLoadingAnimation(mainRoot, loaderPrefab);
		loader.StopLoading();
		// Opens on the points tab without the loader animation.
		ShowLeaderboard(false);
	}

	public void ShowTournament(){
		// Old rows are removed before the request so the two lists never mix.
		NGUITools.DestroyChildren (listTable.transform);

		leaderboardButton.enabled = true;
		tournamentButton.enabled = false;
		tournamentButton.SetState(UIButtonColor.State.Pressed, true);
		firstTourneyTagline.gameObject.SetActive (true);
		secondTourneyTagline.gameObject.SetActive (true);

		loader.StartLoading ();
		PlayFabClientAPI.GetTitleData(
			new GetTitleDataRequest{ Keys = new List<string> { "TOURNAMENT" } },
			
			(GetTitleDataResult response) => {
				// A missing TOURNAMENT key leaves the object null, which ShowTournamentDetails
				// treats as nothing to change.
				JsonObject tournament = null;
				string result = null;
				response.Data.TryGetValue ("TOURNAMENT", out result);
				if (result != null) {
					tournament = JsonWrapper.DeserializeObject<JsonObject> (result);
				}
				ShowTournamentDetails(tournament);
				
				PlayFabClientAPI.GetLeaderboard(
					new GetLeaderboardRequest{
						StartPosition = 0,
						MaxResultsCount = 25,
						StatisticName = "tournament"
					}, (GetLeaderboardResult res) => {
						// A late answer after a switch to the other tab is dropped.
						if (!tournamentButton.enabled) ShowItems(res.Leaderboard);
					},
					(PlayFabError error) => {
						Helper.ShowPlayFabError(error, mainRoot, msgWindowPrefab);
					}
				);
				// The loader stops once title data arrives, before the leaderboard reply comes
				// back.
				loader.StopLoading();
			},
			(PlayFabError err )=>{
				loader.StopLoading();
				Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
			}
		);
	}
	
	public void ShowLeaderboard(bool showLoader = true){
		NGUITools.DestroyChildren (listTable.transform);

		leaderboardButton.enabled = false;
		tournamentButton.enabled = true;
		leaderboardButton.SetState(UIButtonColor.State.Pressed, true);
		firstTourneyTagline.gameObject.SetActive (false);
		secondTourneyTagline.gameObject.SetActive (false);

		if (showLoader) loader.StartLoading ();
		PlayFabClientAPI.GetLeaderboard(
			new GetLeaderboardRequest{
				StartPosition = 0,
				MaxResultsCount = 50,
				StatisticName = "points"
			}, (GetLeaderboardResult response) => {
				loader.StopLoading ();
				if (!leaderboardButton.enabled) ShowItems(response.Leaderboard);
			},
			(PlayFabError error) => {
				loader.StopLoading ();
				Helper.ShowPlayFabError(error, mainRoot, msgWindowPrefab);
			}
		);
	}

	private void ShowItems(IEnumerable<PlayerLeaderboardEntry> lbItemList){
		GameObject itemObj;
		LeaderboardItemDisplay item;

		foreach(PlayerLeaderboardEntry lbItem in lbItemList){
			itemObj = NGUITools.AddChild(listTable.gameObject, pointsLBListItemPrefab);
			item = itemObj.GetComponent<LeaderboardItemDisplay>();
			item.Initialize(lbItem);
		}
		listTable.Reposition ();
	}

	/// <summary>
	/// Ascending by zero-based Position, so position 0 is placed first; every row must carry a
	/// LeaderboardItemDisplay whose item was set by Initialize.
	/// </summary>
	public static int RankSort(Transform a, Transform b) {
		LeaderboardItemDisplay aItemDis = a.GetComponent<LeaderboardItemDisplay>();
		LeaderboardItemDisplay bItemDis = b.GetComponent<LeaderboardItemDisplay>();
		return aItemDis.item.Position.CompareTo(bItemDis.item.Position);
	}

	private void ShowTournamentDetails(JsonObject tourney){
		Debug.Log (tourney);
		if (tourney == null) {
			return;
		}
		object tagline1;
		tourney.TryGetValue ("tagline1", out tagline1);
		
		object tagline2;
		tourney.TryGetValue ("tagline2", out tagline2);
		
		// A missing tagline key shows empty text, while a null tourney, returned above, leaves the
		// previous text in place.
		firstTourneyTagline.text = tagline1 != null ? tagline1.ToString() : string.Empty;
		secondTourneyTagline.text = tagline2 != null ? tagline2.ToString() : string.Empty;
	}
}
