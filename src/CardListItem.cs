/*
 * Shows one card in a deck list: its name, a frame sprite chosen by card kind, the icon of its
 * first ability, and a count label hidden at one. A single click waits 0.35 seconds. If no double
 * click comes in that time, it removes one copy through the list and destroys the row at zero. A
 * double click in that window cancels the removal, and any double click opens a detail view under
 * the "Main" object.
 */
using UnityEngine;
using System.Collections;

public class CardListItem : MonoBehaviour {

	public DeckCardList cardList;

	public GameObject cardDetailPrefab;
    public GameObject strategyDetailPrefab;

	public BrowsedCard card;

    private UILabel nameLabel;
	private UILabel countLabel;
	private UISprite abilityIndicator;
    private UISprite frameIndicator;

    private GameObject gameRoot;

    /// <summary>
    /// Set only when a double click arrives while a single click is pending.
    /// </summary>
    private bool doubleClicked = false;
	/// <summary>
	/// True for the 0.35 second wait; further single clicks are ignored meanwhile.
	/// </summary>
	private bool alreadyClicked = false;

	private int count = 1;

    public void Initialize(BrowsedCard card, DeckCardList list)
    {
        gameRoot = GameObject.Find("Main");
        cardList = list;
        this.card = card;
        nameLabel = transform.Find("Name").GetComponent<UILabel>();
		countLabel = transform.Find("Count").GetComponent<UILabel>();
		abilityIndicator = transform.Find("Ability").GetComponent<UISprite>();
        frameIndicator = this.gameObject.GetComponent<UISprite>();

        // The row's object name is the card id.
        name = card.GetId();
        nameLabel.text = card.GetName();

        //sprite for card frame
        if(card.IsStrategyCard)
        {
            frameIndicator.spriteName = "frame_combo_listitem";
        }
        else
        {
            // The frame sprite name is built from the display name mapped to the card type.
            frameIndicator.spriteName = "frame_" + GameManager.CARDTYPE_DISPLAY_MAPPING[card.standardCard.GetCardType()] + "_listitem";
        }

        //sprite for ability icon
        if (!card.IsStrategyCard && card.standardCard.abilities != null && card.standardCard.abilities.Count > 0)
        {
            // Only the first ability gets an icon.
            Ability ability = card.standardCard.abilities[0];
            AtlasCache atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();
            abilityIndicator.atlas = atlasCache.Current;
            abilityIndicator.spriteName = ability.IconName;
            abilityIndicator.gameObject.SetActive(true);
        }
        else
        {
            abilityIndicator.gameObject.SetActive(false);
        }
        
	}

	public void SetCounter(int value)
	{
        count = value;
        countLabel.text = count.ToString();
        // The label is hidden at exactly one copy and shown for any other value, including zero.
        countLabel.gameObject.SetActive(count != 1);
	}

	public void OnClick()
	{
		// Clicks are ignored while the list object is inactive.
		if (alreadyClicked || !cardList.gameObject.activeSelf) {
			return;
		}
        alreadyClicked = true;
        StartCoroutine(IfNoDoubleClick());
	}

    private IEnumerator IfNoDoubleClick()
    {
        yield return new WaitForSeconds(0.35f);
        // Cleared before the check so the next click is accepted whichever way this one ends.
        alreadyClicked = false;
        if (doubleClicked)
        {
            doubleClicked = false;
            yield break;
        }

        cardList.RemoveCard(card);

		// For example 2 becomes 1 and hides the label; 1 becomes 0 and removes the row.
		SetCounter(count-1);

        if (count == 0)
        {
            this.gameObject.SetActive(false);
            // The row is deactivated and the grid repositioned first, so the gap closes before
            // Destroy takes effect at the end of the frame.
            cardList.cardGrid.Reposition();

            Destroy(this.gameObject);
        }

        //tutorial event hack 
        if (GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            // In tutorial mode each removal fires the continue event.
            EventManager.Instance.TriggerOnContinue();
        }
    }

	public void OnDoubleClick()
	{
        // Marks the pending single click so it does not remove the card; without a pending click
        // there is nothing to cancel and the flag stays clear.
        doubleClicked = alreadyClicked;

        // Instantiate card detail page
        GameObject cardDetail;

        if (card.IsStrategyCard)
        {
            // The detail view is added under the root object and named with the card id.
            cardDetail = NGUITools.AddChild(gameRoot, strategyDetailPrefab);
            cardDetail.name = "StrategyCard-" + card.GetId() + "-Detail";
            StrategyCardBase strategyCardBase = cardDetail.GetComponent<StrategyCardBase>();

            strategyCardBase.Initialize(card.strategyCard);
        }
        else
        {
            cardDetail = NGUITools.AddChild(gameRoot, cardDetailPrefab);
            cardDetail.name = "Card-" + card.GetId() + "-Detail";
            CardBase cardBase = cardDetail.GetComponent<CardBase>();

            cardBase.Initialize(card.standardCard);
        }
	}
}
