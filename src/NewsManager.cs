/*
 * Fetches title news through the getNews CloudScript and shows it newest first in a table. At
 * start, the latest news is fetched only while the PREFKEY_NEWS_SHOWN preference is unset, and a
 * successful fetch sets it. ShowItems saves the newest item's releasedAt, and the next latest-news
 * request sends it as initReleaseDate. Each list is fetched once and then reused from its field.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Analytics.Experimental;
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;

public class NewsManager : MonoBehaviour {
	
	public GameObject msgWindowPrefab;
	public GameObject loaderPrefab;
	public GameObject newsBrowser;
	public GameObject newsItemPrefab;
	public UITable itemTable;
	
	private GameObject mainRoot;
	private IEnumerable<TitleNewsItem> allNewsItemList;
	private IEnumerable<TitleNewsItem> latestNewsItemList;
	
	void Awake() {
		mainRoot = GameObject.Find("Main");
	}
	// Use this for initialization
	void Start () {
		if( PlayerPrefs.GetInt( GameManager.PREFKEY_NEWS_SHOWN, 0 ) != 1 ) {
			FetchLatestNews();
		}
	}

	public void FetchAllNews() {
		Analytics.CustomEvent("News:Fetch");
		if( allNewsItemList == null ) {
			newsBrowser.SetActive( false );
			Loading loader = Helper.GetLoadingAnimation( mainRoot, loaderPrefab );
			loader.StartLoading();
			ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() {
				FunctionName = "getNews"
			};
			PlayFabClientAPI.ExecuteCloudScript(request, newsResponse => {
				loader.StopLoading();
				// The result arrives as a list of untyped objects, and each one is serialized back
				// to JSON and read as a TitleNewsItem. The Select is deferred, so this conversion
				// runs again each time the stored list is enumerated.
				allNewsItemList = ((List<System.Object>)newsResponse.FunctionResult).Select( newsItemData => {
					var serializedItem = JsonWrapper.SerializeObject(newsItemData);
	                return JsonWrapper.DeserializeObject<TitleNewsItem>(serializedItem);
				});
				ShowItems(allNewsItemList);
			}, err => {
				loader.StopLoading();
				Helper.ShowPlayFabError( err, mainRoot, msgWindowPrefab );
			});
		} else {
			ShowItems(allNewsItemList);
		}
	}
	
	/// <summary>
	/// Unlike FetchAllNews, this shows no loader. On error the news flag stays unset, so the next
	/// start tries again.
	/// </summary>
	void FetchLatestNews() {
		if( latestNewsItemList == null ) {
			newsBrowser.SetActive( false );
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() {
				FunctionName = "getNews"
			};
			string lastReleaseDateString = PlayerPrefs.GetString( GameManager.PREFKEY_NEWS_LAST_RELEASED );
			if( !string.IsNullOrEmpty( lastReleaseDateString ) ) {
				// The saved date string is parsed with Convert.ToDateTime and sent back as a UTC
				// round-trip ("o") string.
				DateTime lastReleaseDate = Convert.ToDateTime(lastReleaseDateString);
				Helper.Log(lastReleaseDateString + " ---- " + lastReleaseDate.ToUniversalTime().ToString("o") );
				request.FunctionParameter = new { initReleaseDate=lastReleaseDate.ToUniversalTime().ToString("o") };
			}
			PlayFabClientAPI.ExecuteCloudScript(request, newsResponse => {
				Helper.SetPreference( GameManager.PREFKEY_NEWS_SHOWN, 1 );
				latestNewsItemList = ((List<System.Object>)newsResponse.FunctionResult).Select( newsItemData => {
					var serializedItem = JsonWrapper.SerializeObject(newsItemData);
	                return JsonWrapper.DeserializeObject<TitleNewsItem>(serializedItem);
				});
				ShowItems(latestNewsItemList);
			}, err => {
				Helper.ShowPlayFabError( err, mainRoot, msgWindowPrefab );
			});
		} else {
			ShowItems(latestNewsItemList);
		}
	}
	
	void ShowItems( IEnumerable<TitleNewsItem> newsItemList ) {
		// Sorting by Timestamp in descending order makes the first row the newest, and that row's
		// releasedAt is saved below.
		newsItemList = newsItemList.OrderByDescending( ni => ni.Timestamp );
		NGUITools.DestroyChildren( itemTable.transform );
		int count = 0;
		foreach( TitleNewsItem newsItem in newsItemList ) {
			// Each Body is JSON text for an object that must hold a releasedAt string.
			JsonObject jsonResult = (JsonObject)PlayFab.Json.JsonWrapper.DeserializeObject(newsItem.Body);
			Helper.Log( newsItem.Title + " - " + jsonResult["releasedAt"] );
			if( count == 0 ) {
				string lastReleaseDate = (string)jsonResult["releasedAt"];
				Helper.SetPreference( GameManager.PREFKEY_NEWS_LAST_RELEASED, lastReleaseDate );
				print( "Saving this date to prefs: " + lastReleaseDate);
			}
			// Earlier rows were cleared above, so showing a list twice lists its items once.
			GameObject newsItemObj = NGUITools.AddChild( itemTable.gameObject, newsItemPrefab );
			NewsItemDisplay display = newsItemObj.GetComponent<NewsItemDisplay>();
			display.Initialize( newsItem, jsonResult );
			count ++;
		}
		// With no items, the browser stays hidden and no screen visit is logged.
		if( count > 0 ) {
			AnalyticsEvent.ScreenVisit( "news" );
			newsBrowser.SetActive( true );
			itemTable.Reposition();
		}
	}
}
