/*
 * Detail view of a strategy card. After the base setup it loads the "Cards/<ImageName>_Detail"
 * texture and prefixes the attack label with "Attack: ". It also fills the optional description
 * and card type labels.
 */
using UnityEngine;

public class StrategyDetailCard : StrategyPlayerCard
{
    public UILabel descLabel;
    public UILabel cardTypeLabel;
    public UITexture iconTextureDetail;

    public override void Initialize(StrategyCardDefinition cardDef)
    {
        base.Initialize(cardDef);

        string imagePath = "Cards/" + cardDefinition.ImageName + "_Detail";
        iconTextureDetail.mainTexture = ResourceManager.LoadCardTexture(imagePath);

        attackLabel.text = "Attack: " + cardDefinition.Attack;

        if (descLabel != null)
        {
            descLabel.text = cardDefinition.Description;
        }

        if (cardTypeLabel != null)
        {
            cardTypeLabel.text = "Combo Card";
        }
    }
}
