/*
 * Shows one news entry. Initialize puts the title and the JSON "content" field into labels. The
 * GetImageFile coroutine waits until imageUrl is set, then shows the texture from the
 * ResourceManager cache or downloads and caches it.
 */
using UnityEngine;
using System.Collections;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;

public class NewsItemDisplay : MonoBehaviour {

    public UILabel title;
    public UILabel desc;
    public string imageUrl;
    public UITexture image;
    private string imageKey;

    public void Initialize(TitleNewsItem news, JsonObject newsData)
    {
        title.text = news.Title;
        desc.text = (string)newsData["content"];
    }


    IEnumerator GetImageFile()
    {
 // Stops at once if a texture is already shown, so a repeated run does not reload it.
 if(image.mainTexture != null)
             yield break;
        // Checks once per frame and never ends while imageUrl stays empty.
        while (string.IsNullOrEmpty(imageUrl))
        {
            yield return null;
        }

        Helper.Log(imageUrl);
        // The URL itself is the cache key, so entries with the same URL share one texture.
        imageKey = imageUrl;
        image.mainTexture = ResourceManager.GetCachedTexture(imageKey);
        if (image.mainTexture == null)
        {
            WWW imageRequest = new WWW(imageUrl);
            yield return imageRequest;
            Helper.Log(imageRequest.bytesDownloaded);
            // A failed download leaves the texture empty and caches nothing.
            if (string.IsNullOrEmpty(imageRequest.error))
            {
                Texture2D tempPic = new Texture2D(250, 250);
                imageRequest.LoadImageIntoTexture(tempPic);
                image.mainTexture = tempPic;
                ResourceManager.CacheTexture(imageKey, tempPic);
            }
            imageRequest.Dispose();
        }
    }
}
