/*
 * Shows one card on screen from its CardDefinition. Initialize must run first: it stores the
 * definition and sets the art, frame and ability icon, and every later method reads that stored
 * definition. OnGUI writes the name, attack, health and description labels on each GUI event.
 * Hover and select events drive a timer in Update. When the pointer has stayed on an unselected
 * card for Config.HOVER_INTERVAL, it opens the same detail view as a double click.
 */
using UnityEngine;
using System.Collections;

public class CardBase : MonoBehaviour
{
	protected CardDefinition cardDefinition;
	public UILabel IdText;
	public UILabel attackText;
	public UILabel healthText;
	public UILabel descText;
	public UILabel cardTypeText;
    public UILabel abilityText;
	public UISprite artWork;
	public UISprite highlightSprite;
	public UISprite frameSprite;
    public UISprite abilityIndicator;
    public GameObject cardDetailPrefab;
    protected GameObject gameRoot;
    protected bool checkHoverTimer;
    protected float hoverStartTime;
    private bool allowHoverView = true;

	public virtual void Initialize(CardDefinition cardDef)
	{
        // The root object becomes the parent of any detail popup opened from this card.
        gameRoot = GameObject.Find("Main");
        cardDefinition = cardDef;
		if(artWork != null)
		{
			var atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();
			artWork.atlas = atlasCache.Current;
            artWork.spriteName = cardDefinition.GetImage();
		}

		if(highlightSprite != null)
		{
			highlightSprite.gameObject.SetActive(false);
		}

        if (frameSprite != null)
        {
            if (cardDefinition.GetContentType() == ContentType.Battle)
            {
                // Battle content is cast to BoosterCardDefinition, so its frame follows the boost
                // type: Wealth gives "frame_wealth".
                var card = (BoosterCardDefinition)cardDefinition;
                frameSprite.spriteName = "frame_" + card.GetBoostType().ToString().ToLower();
            }
            else
            {
                // Other content takes its frame suffix from the display name mapped to its card
                // type.
                frameSprite.spriteName = "frame_" + GameManager.CARDTYPE_DISPLAY_MAPPING[cardDefinition.GetCardType()];
            }
        }

        // Init abilities here
        InitAbilities();
	}

    /// <summary>
    /// Starts the hover timer when the pointer enters, resets it when it leaves
    /// </summary>
    /// <param name="isOver"></param>
    private void OnHover(bool isOver)
    {
        // Realtime is used, so time scale does not affect hover timing. Leaving the card resets
        // the start time to 0.
        hoverStartTime = isOver ? Time.realtimeSinceStartup : 0;
        checkHoverTimer = isOver;
    }

    /// <summary>
    /// Disables the hover detail view while the card is selected
    /// </summary>
    /// <param name="selected"></param>
    private void OnSelect(bool selected)
    {
        allowHoverView = !selected;
    }

    /// <summary>
    /// check current time - start time of hover event and take appropriate action 
    /// </summary>
    private void Update()
    {
        if (allowHoverView && checkHoverTimer)
        {
            // For example, a hover that starts at 10.0s fires once HOVER_INTERVAL has passed.
            // Clearing checkHoverTimer stops a repeat until the pointer enters again.
            if ((Time.realtimeSinceStartup - hoverStartTime) >= Config.HOVER_INTERVAL)
            {
                OnDoubleClick();
                checkHoverTimer = false;
            }
        }
    }
    protected virtual void OnGUI()
    {
        IdText.text = cardDefinition.GetName();
        attackText.text = cardDefinition.GetAttack().ToString();
        if (cardDefinition.GetContentType() == ContentType.Battle)
        {
            // Battle cards show health over lifespan, such as "3/5", and their boost type and
            // amount as the description.
            healthText.text = cardDefinition.GetHealth().ToString() + "/" + cardDefinition.GetLifespan();
            var card = (BoosterCardDefinition)cardDefinition;
            descText.text = card.GetBoostType() + " : " + card.GetBoost();
        }
        else
        {
            healthText.text = cardDefinition.GetHealth().ToString();
            // Non-battle cards hide the description label and show the card type in its place.
            descText.enabled = false;
            cardTypeText.text = cardDefinition.GetCardType().ToString();
        }
    }

    protected virtual void OnDoubleClick()
    {
        // The detail prefab must carry a CardBase. It is initialized from this same definition and
        // named after the card ID.
        GameObject detailObj = NGUITools.AddChild(gameRoot, cardDetailPrefab);
        detailObj.name = "Card-" + cardDefinition.GetID() + "-Detail";
        var detail = detailObj.GetComponent<CardBase>();
        detail.Initialize(cardDefinition);
        if(GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            // In tutorial mode, parent objects are told of the double click through
            // ValidateDoubleClick, with this card's name.
            SendMessageUpwards("ValidateDoubleClick", this.name);
        }
    }

    public virtual IEnumerator Kill()
    {
        NGUITools.Destroy(gameObject);
		return null;
	}

    public virtual bool PlayCardOnChannel(Channel  channel )
    {
        // The base card accepts no channel, and subclasses decide otherwise.
        return false;
    }

    protected virtual void InitAbilities()
    {
        // Only the first ability is shown, as its icon and a short label. With no abilities, the
        // indicator is hidden.
        if(cardDefinition.abilities != null && cardDefinition.abilities.Count > 0)
        {
            var firstAbility = cardDefinition.abilities[0];
            var atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();
            abilityIndicator.atlas = atlasCache.Current;
            abilityIndicator.spriteName = firstAbility.IconName;
            abilityIndicator.gameObject.SetActive(true);
            abilityText.text = Helper.GetDoubleCharDisplay(firstAbility.name);
        }
        else
        {
            abilityIndicator.gameObject.SetActive(false);
        }
    }

    public CardDefinition GetCardDefinition()
    {
        return cardDefinition;
    }
}
