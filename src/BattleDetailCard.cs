/*
 * Detail view of a booster card that shows the "_Detail" sprite and ignores double clicks.
 */
using UnityEngine;

public class BattleDetailCard : BattlePlayerCard
{
    public override void Initialize(CardDefinition cardDef)
    {
        base.Initialize(cardDef);
        artWork.spriteName = cardDefinition.GetImage() + "_Detail";
    }

    protected override void OnDoubleClick() { }
}
