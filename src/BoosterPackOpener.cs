/*
 * Reads the player's inventory from PlayFab at start, keeps the booster pack items that match the
 * current play mode, and adds their remaining uses into a count that drives the open button and
 * its label. Opening runs a cloud script on the pack at the current index, and a coroutine waits
 * for its callback. It then reloads the collection so each card from the pack can be found as a
 * BrowsedCard, moved into the opener's grid and revealed one by one. Closing moves those cards
 * back into the collection grid and empties the set. The pack list, its index and the count are
 * shared between the inventory callbacks and the opening coroutine.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

public class BoosterPackOpener : MonoBehaviour
{
    public GameObject openButton;
    public GameObject closePackOpenerButton;
    public UILabel packCountLabel;
    public GameObject msgWindowPrefab;
    public GameObject packOpener;
    public GameObject loaderPrefab;
    public CollectionBrowser collectionBrowser;
    public UIGrid cardGrid;
    
    //tutorial
    public string tutorialBoosterPack; 
    private GameObject mainRoot;

    //loader
    private Loading loader;
    public GameObject msgWindow;
    public GameObject focus;

    /// <summary>
    /// Sum of remaining uses over all read packs, not the number of items: one pack with 3 uses
    /// plus one with no use count gives 4.
    /// </summary>
    private int totalBoosterPackCount;
    private HashSet<BrowsedCard> packCards;
    private List<ItemInstance> boosterPacks;
    /// <summary>
    /// Position in boosterPacks of the pack that the next non-tutorial open uses; it advances only
    /// when that pack's uses reach zero.
    /// </summary>
    private int boosterPackIndex;

    /// <summary>
    /// Stays null while the cloud script is pending; the success callback fills it and the opening
    /// coroutine polls it.
    /// </summary>
    private List<CatalogItem> newCards;

    void Start()
    {
        mainRoot = GameObject.Find("Main");

        packCards = new HashSet<BrowsedCard>();
        boosterPacks = new List<ItemInstance>();

        //init loader
        loader = Helper.GetLoadingAnimation(mainRoot, loaderPrefab);
        // The loader stays hidden until an open request starts.
        loader.StopLoading();

		var getUserInventoryRequest = new GetUserInventoryRequest();
		PlayFabClientAPI.GetUserInventory(getUserInventoryRequest, response =>
        {
			if (response.Inventory != null) {
				bool shouldWiggle = false;
				foreach (ItemInstance item in response.Inventory) {
					if (GameManager.PLAY_MODE == GameMode.TUTORIAL) {
						if (item.ItemClass == "TutorialBoosterPack")
						{
							boosterPacks.Add(item);
							// A null RemainingUses counts as one pack.
							UpdatePackCount((int)(item.RemainingUses != null ? item.RemainingUses : 1));
							shouldWiggle = true;
						}
					} else {
						if (item.ItemClass == "BoosterPack" || item.ItemClass == "RewardBoosterPack") {
							boosterPacks.Add(item);
							UpdatePackCount((int)(item.RemainingUses != null ? item.RemainingUses : 1));
							shouldWiggle = true;
						}
					}
				}
				// The wiggle coroutine is started once after the whole inventory is scanned, not
				// once per pack.
				if (shouldWiggle) {
					StartCoroutine(WiggleButton());
				}
			}
		},
            err =>
            {
                Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
            }
        );
    }

	/// <summary>
	/// Wiggles the open button every 3.2 seconds. As a do-while it wiggles at least once, and it
	/// stops after the wait during which the count reaches zero.
	/// </summary>
	private IEnumerator WiggleButton()
	{
        do {
			StartCoroutine(ParticleEffects.WiggleNotUpsideDown(openButton, 0.6f));
			yield return new WaitForSeconds (3.2f);
		} while (totalBoosterPackCount != 0);
	}
    public bool ButtonVisible
    {
    	get { return totalBoosterPackCount > 0; }
    }

    public void AddBoosterPackCount(int amount)
    {
		UpdatePackCount(amount);
		// The added packs are not in the list read at start, so the packs are read again.
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), response => {
			// Replaces the list with only the non-tutorial pack classes and restarts at the first
			// one; the count is not recomputed here, only raised by the amount passed.
			boosterPacks = response.Inventory.Where(item => item.ItemClass == "BoosterPack" || item.ItemClass == "RewardBoosterPack").ToList();
			boosterPackIndex = 0;
		}, err => Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab));
    }

    /// <summary>
    /// Adds amount to the count, so a negative value lowers it, and shows the button only while the
    /// count is non-zero; the label reads "A new pack!" for 1 and "3 new packs!" for 3.
    /// </summary>
    void UpdatePackCount(int amount) 
    {
		totalBoosterPackCount += amount;
        
		if (totalBoosterPackCount == 0) {
			openButton.SetActive(false);
		} else {
			openButton.SetActive(true);
		}

        packCountLabel.text = ((totalBoosterPackCount == 1) ? "A new pack!" : (totalBoosterPackCount + " new packs!"));
    }

    public void SetTutorialBoosterPack(string boosterPack)
    {
        tutorialBoosterPack = boosterPack;
    }

    public void OnOpenPacks()
    {
        StartCoroutine(OpenPacks());
    }

    private IEnumerator OpenPacks()
    {
		if (GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            msgWindow.SetActive(false);
            focus.SetActive(false);
        }

        loader.StartLoading();

        //request pack open
        var openPacksReq = new ExecuteCloudScriptRequest();
        if (GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            openPacksReq.FunctionName = "openTutorialBoosterPack"; 
            // In tutorial mode the pack comes from the id set through SetTutorialBoosterPack, not
            // from an inventory instance.
            openPacksReq.FunctionParameter = new { PackID = tutorialBoosterPack };
        }
        else
        {
            openPacksReq.FunctionName = "openBoosterPack"; 
            openPacksReq.FunctionParameter = new { packInstanceId = boosterPacks[boosterPackIndex].ItemInstanceId };
        }

        // Both callbacks capture failed and newCards; the loop below checks them each frame until
        // one of them changes.
        var failed = false;

        // Cleared so that cards from an earlier open cannot end the wait at once.
        newCards = null;
        PlayFabClientAPI.ExecuteCloudScript(openPacksReq, (response) =>
		{
            JsonObject jsonResult = (JsonObject)response.FunctionResult;
            if (jsonResult == null) {
                Debug.LogError(PlayFab.Json.JsonWrapper.SerializeObject(response));
                loader.StopLoading();
                failed = true;
                return;
            }

			// The script reports its own failure inside a successful call, with succeeded false
			// and an error message, apart from the PlayFab error callback.
			if (!(bool)jsonResult["succeeded"]) {
                loader.StopLoading();
                
				Helper.ShowMessage(mainRoot, msgWindowPrefab, (string) ((JsonObject) jsonResult["error"])["message"]);
				failed = true;
				return;
			}

            // The loosely typed contents are serialized and read back to turn them into a list of
            // CatalogItem.
            string jsonBoosterContents = PlayFab.Json.JsonWrapper.SerializeObject(jsonResult["boosterContents"]);
            newCards = PlayFab.Json.JsonWrapper.DeserializeObject<List<CatalogItem>>(jsonBoosterContents);
        },
            err =>
            {
                loader.StopLoading();

                Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
                failed = true;
            }
        );

        while (!failed && newCards == null)
        {
            yield return null;
        }
        
        if (failed)
        {
            yield break;
        }
        //end of pack open request

        //update collection (because I need the browsedcard version of the collection
        yield return StartCoroutine(collectionBrowser.LoadCardCollection());
        // Redraws the collection page once the reload has finished.
        collectionBrowser.DisplayPage();

        loader.StopLoading();

        //update booster pack count while not adding anything new to the collection
        UpdatePackCount(-1);

        // A pack with no RemainingUses counts as one use, as at start.
        boosterPacks[boosterPackIndex].RemainingUses = (boosterPacks[boosterPackIndex].RemainingUses ?? 1) - 1;
        // When the current pack has no uses left, the next open targets the next item in the list.
        if (boosterPacks[boosterPackIndex].RemainingUses == 0)
        {
            boosterPackIndex++;
        }

        foreach (CatalogItem newCard in newCards)
        {
            // Counts how often this card id appears in the pack; a pack with two copies of one
            // card gives 2 on both visits, and the HashSet keeps that card only once.
            int count = newCards.Where(packCard => packCard.ItemId.Equals(newCard.ItemId)).Count();
            BrowsedCard foundPackCard = collectionBrowser.FindById(newCard.ItemId);
            
            foundPackCard.UpdateCount(false, count);
            foundPackCard.SetRarityVisible(true);
            
            // Moves the collection's card object into the opener grid for the reveal.
            foundPackCard.ChangeParentAndDepth(cardGrid.transform);

            packCards.Add(foundPackCard);
        }

        packOpener.SetActive(true);

        //tutorial hack
        if (GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            // Tutorial mode passes no completion callback, so the close button is not shown after
            // the reveal.
            yield return StartCoroutine(ParticleEffects.RevealSequentially(packCards.Select(packCard => packCard.gameObject), cardGrid, 0.5f, null));
        }
        else
        {
            yield return StartCoroutine(ParticleEffects.RevealSequentially(packCards.Select(packCard => packCard.gameObject), cardGrid, 0.5f, () =>
                {
					closePackOpenerButton.SetActive(true);
                }));
        }

        
    }

    public void OnClosePackOpener()
    {
        StartCoroutine(ClosePackOpener());
    }

    private IEnumerator ClosePackOpener()
    {
        packOpener.SetActive(false);

        yield return null; //HACK: wait a frame for pack contents to be destroyed

        //cleanup pack contents
        foreach (BrowsedCard foundPackCard in packCards)
        {
            // Returns each card to the collection grid, shows its counter again, hides rarity and
            // sets its scale back to one.
            foundPackCard.ChangeParentAndDepth(collectionBrowser.cardGrid.transform);

            foundPackCard.SetCounterVisible(true);
        	foundPackCard.SetRarityVisible(false);

            foundPackCard.transform.localScale = Vector3.one;
        }

        collectionBrowser.DisplayPage();
        // Emptied so the next open starts with only its own cards.
        packCards.Clear();
    }
}
