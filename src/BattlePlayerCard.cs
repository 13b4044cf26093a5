/*
 * Hand view of a booster card that refreshes its labels from the definition on every GUI pass. It
 * sets the name and cost, the wealth or health widget for the boost type, and the optional
 * description and type labels.
 */
using UnityEngine;

public class BattlePlayerCard : PlayerCard
{
    public GameObject wealth;
    public GameObject health;
    public UILabel wealthValue;
    public UILabel healthValue;

    protected override void OnGUI()
    {
        if (cardDefinition != null)
        {
            IdText.text = cardDefinition.GetName();
            costText.text = cardDefinition.GetCost().ToString();

            // Unlike the channel view, the health shown here is the full GetBoost, not the
            // RemainingBoost left after absorbing damage. The cast assumes a
            // BoosterCardDefinition.
            BoosterCardDefinition card = (BoosterCardDefinition)cardDefinition;
            switch (card.GetBoostType())
            {
                case BoosterCardDefinition.BoostType.Wealth:
                    health.SetActive(false);
                    wealth.SetActive(true);
                    wealthValue.text = card.GetBoost().ToString();
                    break;
                case BoosterCardDefinition.BoostType.Health:
                    wealth.SetActive(false);
                    health.SetActive(true);
                    healthValue.text = card.GetBoost().ToString();
                    break;
            }

            // The description and type labels are optional, so prefabs without them are skipped
            // rather than dereferenced.
            if (descText != null)
            {
                descText.text = cardDefinition.GetDescription();
            }

            if (cardTypeText != null)
            {
                cardTypeText.text = "Special Card";
            }
        }
    }
}
