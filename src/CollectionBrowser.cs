/*
 * Loads the player's card collection from PlayFab and shows it as a paged, filterable grid used
 * for deck building and crafting. Start runs as a coroutine through five steps: it shows a loader,
 * reads the series list, claims a starter bundle once, reads saved decks into decks and
 * cardsInDeck, and then runs LoadCardCollection. Each PlayFab step sets a flag in its callback,
 * and Start polls that flag once per frame; failed is shared between the steps. The Switch methods
 * toggle the deck list, deck editor and crafting views, while SetDeck and DeleteDeck keep decks
 * matching the rows in deckList.
 */
#pragma warning disable 0612
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Json = PlayFab.Json;

public class CollectionBrowser : MonoBehaviour
{
	public UIGrid cardGrid;
	public GameObject cardPrefab;
	public GameObject specialCardPrefab;
	public GameObject strategyCardPrefab;
	public GameObject cardCounterPrefab;
	public GameObject welcomePanel;
	public GameObject loaderPrefab;
	public GameObject msgWindowPrefab;
	public GameObject welcome;
	public bool allowCrafting;
	
	/// <summary>
	/// Saved decks keyed by deck id. SetDeck, DeleteDeck and the loading in Start change this map
	/// together with deckList.
	/// </summary>
	public Dictionary<string, NamedDeck> decks = new Dictionary<string, NamedDeck>();
	/// <summary>
	/// Every card entry from the saved decks. LoadCardCollection sums the entries per card id, so a
	/// card used in several decks counts once for each deck.
	/// </summary>
	List<NamedDeckItem> cardsInDeck = new List<NamedDeckItem>();
	
	public int pageSize = 18;
	GameObject mainRoot;
	public GameObject seriesRoot;
	public UILabel seriesSelected;
	public UIPopupList seriesSelector;
	public UILabel typeSelected;
	public UIPopupList typeSelector;
	public UILabel raritySelected;
	public UIPopupList raritySelector;
	public GameObject nextButton;
	public GameObject prevButton;
	public GameObject beginCraftingButton;
	public GameObject openPacksButton;
	public BoosterPackOpener packMenu;
	public DeckCardList cardList;
	public DeckList deckList;

	/// <summary>
	/// Holds one BrowsedCard per rendered card. It stays null until Start reaches the deck step,
	/// which is why DisplayPage checks for null.
	/// </summary>
	List<BrowsedCard> fullCollection;
	/// <summary>
	/// Start sets this true before its claim check, and ClaimStarterBundles sets it false, so the
	/// wait loop only blocks while a claim is running.
	/// </summary>
	bool doneGettingBundle = false;
	bool hasSeries = false;
	/// <summary>
	/// Set by the error callbacks so that the polling loops end. Start clears it after the series
	/// step.
	/// </summary>
	bool failed;
	bool alreadyCrafted = false;

	Loading loader;


	int currentPage;

	/// <summary>
	/// Static, so the series list is fetched only while it is still null and is then kept for later
	/// instances.
	/// </summary>
	static List<string> SERIES;
	
	private System.Collections.IEnumerator Start()
	{
		mainRoot = GameObject.Find("Main");

		// A missing key or a nonzero value counts as a first visit. The flag is cleared outside
		// the tutorial only, so tutorial runs keep showing the welcome panel.
		if(!PlayerPrefs.HasKey(GameManager.PREFKEY_FIRST_TIME_DECK_BUILDER) || PlayerPrefs.GetInt(GameManager.PREFKEY_FIRST_TIME_DECK_BUILDER) != 0)
		{
			if(GameManager.PLAY_MODE != GameMode.TUTORIAL)
			{
				Helper.SetPreference(GameManager.PREFKEY_FIRST_TIME_DECK_BUILDER, 0);
			}
			//Welcome panel and such.
			welcomePanel.SetActive(true);
		}

		if(GameManager.PLAY_MODE == GameMode.TUTORIAL)
		{
			welcome.SetActive(false);
		}

		loader = Helper.GetFullLoader(mainRoot, loaderPrefab).GetComponent<Loading>();
		loader.StartLoading();
		
		if(SERIES == null){
			LoadSeries();
		}
		// On error, LoadSeries stores an empty list, so SERIES is never null after this loop and
		// the Count check below works.
		while(!failed && SERIES == null){
			yield return null;
		}
		failed = false;

		// The series filter appears only when there are two or more series. Otherwise
		// ShouldBeShown skips the series test.
		hasSeries = SERIES.Count > 1;
		seriesRoot.SetActive(hasSeries);

		if(hasSeries){
			seriesSelector.items.AddRange(SERIES);
		}

		typeSelector.gameObject.SetActive(true);
		raritySelector.gameObject.SetActive(true);

		// Sorts the grid by ascending rarity. Equal rarities return 0.
		cardGrid.onCustomSort = (a, b) => {
			var availableA = a.gameObject.GetComponent<BrowsedCard>();
			var availableB = b.gameObject.GetComponent<BrowsedCard>();

			if (availableA.GetRarity() > availableB.GetRarity()) {
				return 1;
			}
			
			if (availableA.GetRarity() < availableB.GetRarity()) {
				return -1;
			}

			return 0;
		};

		// Set true first, so the wait below passes at once when the bundle was already claimed.
		doneGettingBundle = true;
		if(PlayerPrefs.GetInt(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE, 0) == 0)
		{
			ClaimStarterBundles();
		}

		while(!doneGettingBundle)
		{
			yield return null;
		}


		fullCollection = new List<BrowsedCard>();

		var decksReq = new GetUserDataRequest{Keys = new List<string>{"decks"}};
		// LoadCardCollection starts only once this request has answered, so cardsInDeck is filled
		// before owned counts are reduced by deck usage.
		var doneGettingDecks = false;
		// The decks value is a JSON array of objects holding id, name and cards, where cards is a
		// list of {card, count}. The flag is set before the key check, so a player with no saved
		// decks still ends the wait.
		PlayFabClientAPI.GetUserReadOnlyData(decksReq, response => {
				doneGettingDecks = true;
				if(!response.Data.ContainsKey("decks")) return;
			
				var savedDecks = (Json.JsonArray)Json.JsonWrapper.DeserializeObject(response.Data["decks"].Value);
				foreach(Json.JsonObject deck in savedDecks)
				{
					var deckId = (string)deck["id"];
					var newDeck = new NamedDeck
					{
						Id = deckId,
						Name = (string)deck["name"],
						Cards = ((Json.JsonArray)deck["cards"]).Select(x =>
						{
							var obj = (Json.JsonObject)x;
							var card = (string)obj["card"];
							return new NamedDeckItem
							{
								Count = (int)(ulong)obj["count"],
								Id = card
							};
				}).ToList()
							};

					cardsInDeck.AddRange(newDeck.Cards);

					// A repeated id replaces the earlier map entry. Its cards are still added to
					// cardsInDeck, and another row is added to deckList.
					decks[deckId] = newDeck;
					deckList.AddDeck(newDeck.Name, deckId);
				}
			},
			err => {
				doneGettingDecks = true;
				loader.StopLoading();
				failed = true;
				Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
			});

		while(!doneGettingDecks)
		{
			yield return null;
		}

		// Waiting on the nested coroutine keeps the loader visible until every card object exists.
		yield return StartCoroutine(LoadCardCollection());

		Destroy(loader.gameObject);
		DisplayPage();
	}

	public void LoadSeries(){

		// The SERIES title data holds a JSON string array. A missing key leaves an empty list.
		var seriesReq = new GetTitleDataRequest{Keys = new List<string>{"SERIES"}};
		PlayFabClientAPI.GetTitleData(seriesReq, response => {
			
			var series = new List<string>();
			string res;
			response.Data.TryGetValue("SERIES", out res);
			if(res != null){
				series = Json.JsonWrapper.DeserializeObject<List<string>>(res);
			}
			
			SERIES = series;
		}, err => {
			failed = true;
			SERIES = new List<string>();
			Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
		});

	}

	/// <summary>
	/// Fetches the owned cards through the getOwnedCards cloud script. It subtracts cards used in
	/// decks while crafting, then rebuilds fullCollection from the result.
	/// </summary>
	public System.Collections.IEnumerator LoadCardCollection()
	{
		var cardsReq = new ExecuteCloudScriptRequest { FunctionName = "getOwnedCards" };
		failed = false;
		List<object> inventoryCards = null;
		PlayFabClientAPI.ExecuteCloudScript(cardsReq, response => {
			if(response.FunctionResult == null){
				Debug.LogError(Json.JsonWrapper.SerializeObject(response));
				failed = true;
			}

			// When FunctionResult is null, inventoryCards stays null, but failed is already true,
			// so the loop below still ends.
			inventoryCards = (List<object>)response.FunctionResult;
			
		}, err => {
			failed = true;
			Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
			loader.StopLoading();
		});

		// Polls until the cloud script returns or fails; a null FunctionResult is logged and counts
		// as a failure.
		while(!failed && inventoryCards == null){
			yield return null;
		}

		if(failed){
			yield break;
		}

		var allCards = new List<Helper.StrategyOrStrandardCard>();
		foreach (Json.JsonObject card in inventoryCards)
		{

			// cardData is a JSON string inside each item and is parsed separately.
			var cardData = Json.JsonWrapper.DeserializeObject((string)card["cardData"]);

			var cardId = (string)card["id"];
			var currentCount = (int)(ulong)card["count"];
			
			// Example: owning 4 copies of a card used twice in one deck and once in another gives
			// numInDeck 3. Crafting then shows 1 copy. Owning only 3 gives 0, and the card is left
			// out.
			var numInDeck = cardsInDeck.Where(deckCard => deckCard.Id.Equals(cardId)).Sum(x => x.Count);

			// Cards are subtracted only when crafting is allowed. The deck builder shows the full
			// owned count.
			if(allowCrafting)
			{
				currentCount -= numInDeck;
			}
		
			if(currentCount > 0)
			{
				//Loads both standardCards and strategyCards.
				allCards.Add(Helper.DeserializeCard((string)card["id"], (string)card["description"], (Json.JsonObject)cardData, currentCount));
			}
		}

		// Hides each old card's object and destroys its BrowsedCard component before the list is
		// emptied.
		foreach(var card in fullCollection)
		{
			card.gameObject.SetActive(false);
			Destroy(card);
		}

		fullCollection.Clear();


		/* Card Tiling.
		 * We have a problem with slowdown if we have too many images in a tile, so we split them into sets of 100 max.
		 * Start one instance of the Atlas Cache at the beginning, and generate only the ones we need.
		 * Every time after we generate one, render all the PlayerCards with that.
		 * Add all PlayerCards that are rendered to a list so that we can have them rendered at the end.
		 */

		GenerateAtlasesAndInstantiateCards(allCards);
	}

    /// <summary>
    /// The preference is set only on success, so a failed claim is tried again on the next Start.
    /// </summary>
    private void ClaimStarterBundles()
    {
		doneGettingBundle = false;
		var cardsReq = new ExecuteCloudScriptRequest { FunctionName = "grantStarterBundle" };
		PlayFabClientAPI.ExecuteCloudScript(cardsReq, response => {
			doneGettingBundle = true;
			var r = (Json.JsonObject)response.FunctionResult;
			Helper.SetPreference(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE, 1);
		}, error => {
			doneGettingBundle = true;
			Helper.ShowPlayFabError(error, mainRoot, msgWindowPrefab);
		});
	}

	/// <summary>
	/// Builds atlases and card objects in batches of 100. For example, 250 cards give batches at 0,
	/// 100 and 200 holding 100, 100 and 50 cards. Only the first batch passes true for the first
	/// flag. The do-while runs once even when there are no cards.
	/// </summary>
	void GenerateAtlasesAndInstantiateCards(IEnumerable<Helper.StrategyOrStrandardCard> allCards)
	{
		var atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();

		var cardCount = allCards.Count();

		int count = 0;
		do{
			var first = count == 0;
			
			//Take 100.
			var cards = allCards.Skip(count).Take(100);
			//Generate atlas.
			atlasCache.GenerateAtlas(cards.SelectMany(x => {
				if(x.IsStandardCard){
					var images = new List<string>{x.standardCard.GetImage()};

					//Fix for old cards that dont have set abilites and only have a type.
					if(x.standardCard.abilities != null){
						images.AddRange(x.standardCard.abilities.Select(ability => ability.IconName));
					} 
					return images;
				}else{
					var images = new List<string>{x.strategyCard.IconName};
					images.Add(x.strategyCard.ImageName);
					return images;
				}
			}), first, true);
			
			// Battle-type standard cards go into the atlas but are not rendered, so they get no
			// BrowsedCard.
			var playerStandardCards = Helper.RenderCards(cardGrid.gameObject, cardPrefab, specialCardPrefab, 
			                                           cards.Where(x => x.IsStandardCard && x.standardCard.GetContentType() != ContentType.Battle).Select(x => x.standardCard));
			
			var playerStrategyCards = Helper.RenderStrategyCards(cardGrid.gameObject, strategyCardPrefab,
			                                            cards.Where(x => x.IsStrategyCard).Select(x => x.strategyCard)
			                                            );

			foreach(var card in playerStandardCards){
				// Every card is attached with a count of 1, and the real counts are set after all
				// batches.
				fullCollection.Add(BrowsedCard.AttachTo(card.gameObject, cardCounterPrefab, cardList, 1));
			} 
			
			foreach(var card in playerStrategyCards){
				fullCollection.Add(BrowsedCard.AttachTo(card.gameObject, cardCounterPrefab, cardList, 1));
			}
			
			count += 100;
		}while(count < cardCount);

		//Fix the counter.
		foreach (var card in allCards)
		{
			// Looks up the first BrowsedCard with the same id. A card with no rendered object,
			// such as a Battle-type card, logs an error instead.
			if(card.Count > 1)
			{
				var browsedCard = fullCollection.FirstOrDefault(x => x.GetId() == card.Id);
				if(browsedCard == null){
					Debug.LogError("Failed to assign count to: " + card.Id);
					continue;
				}

				browsedCard.SetCount(card.Count);
			}
		}
	}

	public void Reset()
	{
		foreach (var card in fullCollection)
		{
			card.Reset();
		}
	}

	public void CloseWelcomeMessage(){
		welcomePanel.SetActive(false);
	}

	public void SwitchToDeckList()
	{
		Reset();
		// The open-packs button is shown only in the DeckBuilder scene, and only when packMenu
		// says it is visible.
		if(SceneManager.GetActiveScene().name == "DeckBuilder")
		{
			openPacksButton.SetActive(packMenu.ButtonVisible);
		}
		
		cardList.gameObject.SetActive(false);
		deckList.gameObject.SetActive(true);
		beginCraftingButton.gameObject.SetActive(true);
		deckList.deckGrid.Reposition();
	}
	
	public void SwitchToDeckBuilder()
	{
		openPacksButton.SetActive(false);
		cardList.gameObject.SetActive(true);
		deckList.gameObject.SetActive(false);
		beginCraftingButton.gameObject.SetActive(false);
		cardList.NewDeck();
	}
	
	public void SwitchToCrafting()
	{
		//We need to reset the Alpha from the cards we select, not sure why it triggers it twice, but just work around it by not resetting every odd time.
		if (this.alreadyCrafted)
		{
			Reset();
		}
		
		cardList.gameObject.SetActive(true);
		deckList.gameObject.SetActive(false);
		openPacksButton.SetActive(false);
		beginCraftingButton.gameObject.SetActive(false);
		cardList.CreateNewSelectCardsList();
		cardList.CheckIfCraftingIsAllowed();
		this.alreadyCrafted = true;
	}
	
	/// <summary>
	/// Opens a saved deck. deckId must be a key in decks, or the indexer throws.
	/// </summary>
	public void SwitchToDeckBuilder(string deckId)
	{
		openPacksButton.SetActive(false);
		cardList.gameObject.SetActive(true);
		deckList.gameObject.SetActive(false);
		
		if(GameManager.PLAY_MODE == GameMode.TUTORIAL)
		{
			EventManager.Instance.TriggerOnContinue();
		}
		
		cardList.LoadDeck(deckId, decks[deckId].Name, decks[deckId].Cards);
	}

	/// <summary>
	/// First throws when no card has this id.
	/// </summary>
	public BrowsedCard FindById(string id)
	{
		return fullCollection.First(x => x.GetId() == id);
	}

	public void UpdateValidCards()
	{
		foreach (var card in fullCollection)
		{
			card.UpdateFilter(cardList);
		}
	}
	
	public bool IsDeckSaved(string id)
	{
		return decks.ContainsKey(id);
	}
	
	public void DeleteDeck(string id)
	{
		decks.Remove(id);
		deckList.DeleteDeck(id);
	}

	/// <summary>
	/// Rebuilds the deck entry with each strategy card at count 1 first, then the standard cards
	/// with their counts. It then renames an existing deckList row or adds a new row.
	/// </summary>
	public void SetDeck(string id, string name, List<CardDeck.DeckItem> standardCards, List<StrategyCardDefinition> strategyCards)
	{
		var decklist = new List<NamedDeckItem>();

		foreach (var card in strategyCards)
		{
			decklist.Add(new NamedDeckItem
	          {
		          Count = 1,
		          Id = card.ID
	          });
		}
		
		foreach (var card in standardCards)
		{
			decklist.Add(new NamedDeckItem
	          {
		          Id = card.Card.GetID(),
		          Count = card.Count
	          });
		}

		decks[id] = new NamedDeck
		{
			Id = id,
			Name = name,
			Cards = decklist
		};
		
		var deck = deckList.decks.FirstOrDefault(x => x.deckId == id);
		if(deck == null){
			deckList.AddDeck(name, id);
		}else{
			deck.SetName(name);
		}
	}

	public class NamedDeckItem
	{
		public int Count;
		public string Id;
	}
	
	public class NamedDeck
	{
		public string Id;
		public string Name;
		public List<NamedDeckItem> Cards;
	}

	/// <summary>
	/// Shows one page of the filtered cards. For example, 40 matches with a pageSize of 18 give a
	/// last page index of 39/18 = 2, so a currentPage of 5 becomes 2. That page shows cards 36 to
	/// 39, remaining is 40-(36+4)=0, and Next is hidden.
	/// </summary>
	public void DisplayPage(){
		if(fullCollection == null){
			return;
		}
		
		//Hide all currently active.
		foreach (var card in fullCollection)
		{
			card.gameObject.SetActive(false);
		}

		var stuffToShow = fullCollection.Where(ShouldBeShown);
		var count = stuffToShow.Count();

		// Math.Max keeps the index at page 0 when nothing matches, instead of dividing -1.
		currentPage = Mathf.Min(Math.Max(0, count - 1) / pageSize, currentPage);
		var showOnPage = stuffToShow
			.Skip(currentPage * pageSize)
				.Take(pageSize);

		var showOnPageCount = showOnPage.Count();

		foreach (var card in showOnPage)
		{
			card.gameObject.SetActive(true);
			card.UpdateCount(false, 0);
		}
		
		int remainingCards = count - (currentPage * pageSize + showOnPageCount);
		
		nextButton.SetActive(!(remainingCards == 0));
		prevButton.SetActive(!(currentPage == 0));

		cardGrid.Reposition();
	}

	/// <summary>
	/// Compares the popup values against fixed strings. "ANY", or a type or rarity value not listed
	/// here, lets the card through.
	/// </summary>
	bool ShouldBeShown(BrowsedCard card){
		
		//Series
		if (hasSeries && seriesSelector.value != "ANY" && card.GetSeries() != seriesSelector.value)
			return false;
		
		//Type
		if (card.IsStrategyCard && typeSelector.value == "Battlecards")
			return false;
		
		if (!card.IsStrategyCard && typeSelector.value == "Combos")
			return false;
		
		//Rarity
		if (raritySelector.value != "ANY")
		{
			var rarity = card.GetRarity();
			
			if (raritySelector.value == "Basic" && rarity != Rarity.Basic)
				return false;
			
			if (raritySelector.value == "Rare" && rarity != Rarity.Rare)
				return false;
			
			if (raritySelector.value == "Legendary" && rarity != Rarity.Legendary)
				return false;
		}

		return true;
	}

	/// <summary>
	/// There is no upper bound here, because DisplayPage clamps the page down to the last one.
	/// </summary>
	public void NextPage(){
		currentPage++;
		DisplayPage();
	}

	/// <summary>
	/// Lower bound depends on the previous button being hidden on page 0.
	/// </summary>
	public void PrevPage(){
		currentPage--;
		DisplayPage();
	}

	/// <summary>
	/// Updates the three filter labels, logs the filter choice as an analytics event, and redraws
	/// the page, which keeps the current page within range.
	/// </summary>
	public void OnValueChange(){

		seriesSelected.text = "Series: " + seriesSelector.value;
		typeSelected.text = "Type: " + typeSelector.value;
		raritySelected.text = "Rarity: " + raritySelector.value;
		
		Analytics.CustomEvent("Cards:Filter", new Dictionary<string, object> {
			{"series", seriesSelector.value},
			{"type", typeSelector.value},
			{"rarity", raritySelector.value}
		});
		DisplayPage();
	}
}
