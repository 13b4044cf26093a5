/*
 * Keeps this object alive across scene loads. On first start it loads the config, tries to resume
 * the saved PlayFab session, and fills GameManager's CardType display table from each member's
 * Description attribute. On quit it flushes analytics and saves per-user launch preferences.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using System.Reflection;
using PlayFab;
using UnityEngine.Analytics;
using PlayFab.Json;
using UnityEngine.SceneManagement;



public class AppManager : MonoBehaviour {

    public string APP_VERSION = "1.0";

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        GameManager.PHOTON_GAME_VERSION = APP_VERSION;
        if (!GameManager.CONFIG_LOADED)
        {
            Helper.LoadConfig();
            Helper.Log("APP ID:" + PlayFabSettings.TitleId);
            Helper.Log("Attempting to load the last session ticket");
            GameManager.AttemptToLoadSessionTicket();

            Array array = Enum.GetValues(typeof(CardType));
            foreach (CardType value in array){
                Type type = typeof(CardType);
                MemberInfo[] memberInfos = type.GetMember(value.ToString());
                // Each CardType member must carry a Description holding an integer, such as "3"
                // mapping to 3. A missing attribute or non-numeric text throws.
                object[] attributes = memberInfos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                string desc = ((DescriptionAttribute)attributes[0]).Description;
                GameManager.CARDTYPE_DISPLAY_MAPPING.Add(value, Convert.ToInt32(desc));
            }
        }


    }

    void OnApplicationQuit()
    {
        Analytics.FlushEvents();
        // The quit time is saved as DateTime's binary form written as a string, and the news-shown
        // flag goes back to 0.
        PlayerPrefs.SetString(GameManager.PREFKEY_APP_OPENED, DateTime.Now.ToBinary().ToString());
        PlayerPrefs.SetInt(GameManager.PREFKEY_NEWS_SHOWN, 0);
        Helper.Log("saving on quit");
    }
}
