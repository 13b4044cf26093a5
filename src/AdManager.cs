/*
 * Shows full-screen interstitial ads through the admob plugin, but only when Config enables ads.
 * Start makes the first enabled instance the shared Instance, initialises the plugin, hooks the
 * event handler and preloads an ad. ShowInterstitial either shows a ready ad or starts a load and
 * sets hasRequested, so the onAdLoaded event can show the ad when it arrives. Closing an ad resets
 * the play-load counter and clears the request.
 */
using admob;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    private admob.Admob ad;

    /// <summary>
    /// Set when a caller wants an ad shown now, so an ad that finishes loading later is still
    /// shown; cleared when an ad closes or by NoShowInterstitial.
    /// </summary>
    private bool hasRequested;

    public static AdManager Instance { get; set; }

    private void Start()
    {
        if (Config.ADS_ENABLED && Instance == null)
        {
            Instance = this;
            ad = admob.Admob.Instance();
            ad.initAdmob(null, Config.ADID_INT_ANDROID);
            ad.interstitialEventHandler += onInterstitialEvent;
            Helper.Log("admob inited -------------");
            
            ad.loadInterstitial();
        }
    }

    public void ShowInterstitial()
    {
        if (ad != null && Config.ADS_ENABLED)
        {
            hasRequested = true;

            if (ad.isInterstitialReady())
            {
                ad.showInterstitial();
            }
            else
            {
                ad.loadInterstitial();
            }
        }
    }

    void OnEnable()
    {
        // Preloads only when the play-load count is one short of the configured minimum; e.g. with
        // MIN_NUM_PLAY_LOADS 3 it loads when NUM_OF_PLAY_LOADS is 2.
        if (ad != null && Config.ADS_ENABLED && GameManager.NUM_OF_PLAY_LOADS + 1 == Config.MIN_NUM_PLAY_LOADS)
        {
            ad.loadInterstitial();
        }
    }

    private void onInterstitialEvent(string eventName, string msg)
    {
        if (ad != null && Config.ADS_ENABLED)
        {
            Helper.Log("handler onAdmobEvent---" + eventName + "   " + msg);
            // An ad loaded by the preload in Start or OnEnable stays hidden unless
            // ShowInterstitial asked for one.
            if (eventName == AdmobEvent.onAdLoaded && hasRequested)
            {
                ad.showInterstitial();
            }
            else if (eventName == AdmobEvent.onAdClosed)
            {
                GameManager.NUM_OF_PLAY_LOADS = 0;
                hasRequested = false;
            }
        }
    }

    public void NoShowInterstitial()
    {
        hasRequested = false;
    }
}
