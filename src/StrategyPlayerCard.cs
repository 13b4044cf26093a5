/*
 * Hand view of a strategy card that adds attack and health labels and swaps the icon sprite for
 * the card image.
 */
using UnityEngine;

public class StrategyPlayerCard : StrategyCardBase
{
    public UILabel attackLabel;
    public UILabel healthLabel;

    public override void Initialize(StrategyCardDefinition cardDef)
    {
        base.Initialize(cardDef);

        if (iconSprite != null)
        {
            iconSprite.spriteName = cardDefinition.ImageName;
        }

        attackLabel.text = cardDefinition.Attack.ToString();
        healthLabel.text = cardDefinition.Health.ToString();
        // Overwrites the combination lines written by the base Initialize with the card name.
        cardComboDescLabel.text = cardDefinition.Name;
    }
}
