/*
 * Channel-side view of a booster card. Initialize stores the definition, player and channel and
 * spawns the entrance effect as a child. OnGUI then shows either the wealth or the health widget
 * on every GUI pass. The health value comes from the live RemainingBoost, so damage absorbed on
 * the channel is reflected as it changes.
 */
using UnityEngine;

public class BattleChannelCard : ChannelCard
{
    public GameObject wealth;
    public GameObject health;
    public UILabel wealthValue;
    public UILabel healthValue;

    public override void Initialize(CardDefinition cardDef, Player player, Channel channel, bool enableEffects)
    {
        gameRoot = GameObject.Find("Main");
        cardDefinition = cardDef;
        this.player = player;
        playedChannel = channel;

        NGUITools.AddChild(gameObject, entranceEffect);
    }

    /// <summary>
    /// Runs on every GUI event, so the label follows RemainingBoost as Attack and UpdateCards
    /// change it. Boost types other than these two leave both widgets as they were.
    /// </summary>
    protected override void OnGUI()
    {
        if (cardDefinition != null)
        {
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
                    healthValue.text = card.RemainingBoost.ToString();
                    break;
            }
        }
    }
}
