/*
 * Base view for strategy cards. Initialize stores the definition, finds the "Main" root and the
 * atlas cache, and sets the icon and name. It also appends one line per card combination, giving
 * each card type with its count. Double-clicking opens a detail view from strategyDetailPrefab
 * under the root. Hovering for Config.HOVER_INTERVAL seconds of real time does the same. Selecting
 * the card suppresses the hover popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StrategyCardBase : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public GameObject strategyDetailPrefab;
    public UILabel cardComboDescLabel;

    protected StrategyCardDefinition cardDefinition;
    protected GameObject gameRoot;
    protected bool checkHoverTimer = false;
    protected float hoverStartTime = 0;
    /// <summary>
    /// Cleared while the card is selected, which stops the hover timer from opening details.
    /// </summary>
    private bool allowHoverView = true;

    public virtual void Initialize(StrategyCardDefinition cardDef)
    {
        cardDefinition = cardDef;
        gameRoot = GameObject.Find("Main");
        AtlasCache atlasCache = GameObject.Find("Atlas Cache").GetComponent<AtlasCache>();

        if (iconSprite != null)
        {
            iconSprite.atlas = atlasCache.Current;
            iconSprite.spriteName = cardDefinition.IconName;
        }

        nameLabel.text = cardDefinition.Name;

        if (cardComboDescLabel != null)
        {
            List<Dictionary<CardType, int>> combos = cardDefinition.CardCombinations;
            List<string> descs = new List<string>();

            foreach (Dictionary<CardType, int> combo in combos)
            {
                descs.Clear();

                foreach (KeyValuePair<CardType, int> pair in combo)
                {
                    descs.Add(pair.Value + " " + pair.Key);
                }

                // Appends to the label's existing text, so calling Initialize twice repeats the
                // lines. Example: a combination of 2 of type A and 1 of type B adds the line "2 A
                // + 1 B".
                cardComboDescLabel.text += string.Join(" + ", descs.ToArray());
                cardComboDescLabel.text += "\n";
            }
        }
    }

    private void OnDoubleClick()
    {
        // Each call creates a new detail object, and nothing here removes earlier ones.
        GameObject detailObj = NGUITools.AddChild(gameRoot, strategyDetailPrefab);
        detailObj.name = "StrategyCard-" + cardDefinition.Name + "-Detail";

        StrategyCardBase strategy = detailObj.GetComponent<StrategyCardBase>();
        strategy.Initialize(cardDefinition);
    }

    private void OnHover(bool isOver)
    {
        // Uses real time, so Time.timeScale does not affect the hover delay.
        hoverStartTime = isOver ? Time.realtimeSinceStartup : 0;
        checkHoverTimer = isOver;
    }

    private void OnSelect(bool selected)
    {
        allowHoverView = !selected;
    }    

    void Update()
    {
        if (allowHoverView && checkHoverTimer)
        {
            // Opens at most once per hover, because checkHoverTimer is cleared after opening and a
            // new hover resets the start time.
            if (Time.realtimeSinceStartup - hoverStartTime >= Config.HOVER_INTERVAL)
            {
                OnDoubleClick();
                checkHoverTimer = false;
            }
        }
    }

    public StrategyCardDefinition GetDefinition()
    {
        return cardDefinition;
    }
}
