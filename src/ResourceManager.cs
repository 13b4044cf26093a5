/*
 * Persistent downloader that runs before a scene load. It asks the PlayFab CloudScript "newCards"
 * for card keys newer than the last saved date and downloads each card image plus its "_Detail"
 * image into persistentDataPath/Cards. It saves the newest date only if no file failed, then fades
 * the audio and loads the requested level. Static helpers load card textures from disk or from
 * bundled Resources and keep a shared name-to-texture cache; the static paths are set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;

public class ResourceManager : MonoBehaviour {

  public GameObject loaderPrefab;
  public GameObject msgWindowPrefab;

  /// <summary>
  /// Static, so cached textures are shared across scenes; entries are overwritten by name and never
  /// removed.
  /// </summary>
  private static Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

  private static string RESOURCE_ROOT;
  private static string SETTINGS_FILE;
  private static string CARD_DIRECTORY;

  private GameObject mainRoot;
  private GameObject loader;
  private Loading loading;

  private string nextLevel;
  private string latestDate;
  private bool downloadFailed;

	/// <summary>
	/// DontDestroyOnLoad keeps this object and its coroutines alive through the level load it
	/// triggers.
	/// </summary>
	void Awake () {
    RESOURCE_ROOT = Application.persistentDataPath;
    SETTINGS_FILE = RESOURCE_ROOT + "/Resources.settings";
    CARD_DIRECTORY = RESOURCE_ROOT + "/Cards";
    mainRoot = GameObject.Find("Main");

		DontDestroyOnLoad( gameObject );

    if (!Directory.Exists (CARD_DIRECTORY)) {
      Directory.CreateDirectory (CARD_DIRECTORY);
    }
	}

  /// <summary>
  /// nextLevel is read by LoadLevel once the downloads finish.
  /// </summary>
  public void UpdateAndLoadNextLevel( string level ) {
    nextLevel = level;

    DownloadNewCards();
  }

  public void DownloadNewCards() {
    loader = NGUITools.AddChild( mainRoot, loaderPrefab );
    loading = loader.GetComponent<Loading>();
    loading.showSprite = true;

    DateTime? lastUpdateDate = null;
    // The saved date uses round-trip "o" format; when no date is saved, the request goes without a
    // FunctionParameter.
    string lastDateStr = PlayerPrefs.GetString(GameManager.PREFKEY_LAST_DOWNLOADED);
    if (!string.IsNullOrEmpty(lastDateStr)) {
      lastUpdateDate = Convert.ToDateTime( lastDateStr );
    }

    var request = new ExecuteCloudScriptRequest
    {
      FunctionName = "newCards"
    };
    if (lastUpdateDate != null) {
      string lastUpdateDateStr = ((DateTime)lastUpdateDate).ToString("o");
      Helper.Log(lastUpdateDateStr);
      request.FunctionParameter = new {to = lastUpdateDateStr};
    }

    PlayFabClientAPI.ExecuteCloudScript(request, result => {
      JsonObject jsonResult = (JsonObject)result.FunctionResult;
      List<object> cards = new List<object>();
      // When nothing is new, the empty list goes on and DownloadAndStoreFiles loads the level
      // right away; downloadFailed is reset only here.
      if( (bool)jsonResult["anyNewCards"] ) {
        // The newest date is saved only once every file has arrived, so a failed download is asked
        // for again next time.
        latestDate = (string)jsonResult["latestDate"];
        downloadFailed = false;
        cards = (List<object>)jsonResult["cardKeys"];
      }
      StartCoroutine(DownloadAndStoreFiles(cards));
    }, err => {
      // On error, no level load starts and the loader stays on screen.
      Helper.ShowPlayFabError( err, mainRoot, msgWindowPrefab );
    });
  }

	IEnumerator DownloadAndStoreFiles( List<object> imageNames ) {
    if (imageNames.Count == 0) {
      StartCoroutine(LoadLevel());
      yield break;
    }
    
    loading.showSprite = false;
    loading.showLoadingBar = true;
    loading.loadingBarPercent = 0;
    loading.showText = true;
    loading.loadingText = "Downloading new cards";
    
    // Each key means two files. E.g. with 3 keys the total is 6, and after the fourth file the bar
    // shows (int)(100 * 4 / 6) = 66.
    float total = imageNames.Count * 2;
    float current = 0;

    foreach (string imageName in imageNames) {
      yield return StartCoroutine( FetchImageURLAndDownload(imageName, "Cards") );
      current++;
      loading.loadingBarPercent = (int)(100 * (current / total));

      yield return StartCoroutine( FetchImageURLAndDownload(imageName + "_Detail", "Cards") );
      current++;
      loading.loadingBarPercent = (int)(100 * (current / total));
    }

    if (!downloadFailed) {
      Helper.SetPreference( GameManager.PREFKEY_LAST_DOWNLOADED, latestDate );
    }
    StartCoroutine(LoadLevel());
	}

  IEnumerator FetchImageURLAndDownload( string imageName, string directory ) {
    // The success and error callbacks set local flags that the loop below polls; an error also
    // marks the whole batch as failed.
    var urlRequest = new GetContentDownloadUrlRequest{ Key = "Cards/" + imageName };
    string url = null;
    bool failed = false;
    PlayFabClientAPI.GetContentDownloadUrl(urlRequest, response => {
      url = response.URL;
    }, err => {
      failed = true;
      downloadFailed = true;
      Helper.ShowPlayFabError( err, mainRoot, msgWindowPrefab );
    });

    // Polls until the URL arrives; a failed request skips this file and the others carry on.
    while( url == null && !failed ) {
      yield return null;
    }
    if (failed) {
      yield break;
    }

    yield return StartCoroutine(DownloadAndStore(url, directory + "/" + imageName));
  }

	/// <summary>
	/// nextLevel is cleared before loading, so a later download run with no level set only
	/// downloads. The fade runs for 1.5 seconds on this object's AudioSource.
	/// </summary>
	IEnumerator LoadLevel () {
    if (!string.IsNullOrEmpty(nextLevel)) {
      yield return StartCoroutine( AudioUtils.Fade(GetComponent<AudioSource>(), FadeType.Out, 1.5f) );	  
      string level = nextLevel;
      nextLevel = null;
      Application.LoadLevel(level);
    }
	}

  /// <summary>
  /// name already includes the "Cards/" folder, so files land at
  /// RESOURCE_ROOT/Cards/&lt;key&gt;.png. A WWW error is logged and marks the batch failed, and
  /// nothing is written.
  /// </summary>
  IEnumerator DownloadAndStore (string uri, string name) {
    Helper.Log("Downloading: " + uri);

    WWW www = new WWW(uri);
    while (!www.isDone) {
      yield return null;
    }

    if (!string.IsNullOrEmpty(www.error)) {
      Debug.LogError (www.error);
      downloadFailed = true;
      yield break;
    }

    string destination = RESOURCE_ROOT + "/" + name + ".png";
    File.WriteAllBytes (destination, www.bytes);
    Helper.Log("Stored: " + destination);
  }

  /// <summary>
  /// A downloaded file under persistentDataPath takes precedence over a bundled Resources asset
  /// with the same name. Both missing gives null, which is logged.
  /// </summary>
  public static Texture2D LoadCardTexture( string textureName ) {
    Texture2D texture = null;

    bool isHardcodedImage = false;
    string cardFile = RESOURCE_ROOT + "/" + textureName + ".png";
    if (isHardcodedImage || File.Exists (cardFile)) {

      WWW www = new WWW("file://" + cardFile);
      while( !www.isDone ) {  }    
			texture = www.texture;
    } 
    else {
      // would be downloading main deck, which is embedded into the apk
			texture = Resources.Load(textureName) as Texture2D;
    }

		if( texture == null ) {
			Debug.LogError("Failed to load texture: " + textureName);
		}

    return texture;
  }

  public static void CacheTexture( string name, Texture2D texture ) {
		cache[name] = texture;
	}

	/// <summary>
	/// Returns null when the name has not been cached.
	/// </summary>
	public static Texture2D GetCachedTexture( string textureName ) {
		Texture2D texture = null;

		cache.TryGetValue(textureName, out texture);

		return texture;
	}

}
