/*
 * Manages one lane per player registered through InitializeChannelPlayer and keeps a ChannelPlayer
 * record for each player in playerCache. Played cards enter through UpdateChannel or
 * ResurrectOnChannel, which spawn a card object into that player's grid and start
 * RefreshChannelPlayer. That coroutine clears dead cards, checks the lane against the strategy
 * combo chosen for it, and recomputes attack and displayed damage, which Update shows every frame.
 * Incoming damage goes through Attack, where the lane's cards absorb it in list order and the
 * remainder is reported through a callback. InitializeChannelPlayer must run for a player before
 * the other methods use that player, because most of them index playerCache directly.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Channel : MonoBehaviour
{
    public GameObject channelCardPrefab;
    public GameObject strategyChannelCardPrefab;
    /// <summary>
    /// Battle channels skip damage, strategy and combo handling throughout; every other value
    /// enables them.
    /// </summary>
    public ContentType contentType;
    /// <summary>
    /// Applied to each card spawned later, and updated by ToggleAdvancedDetails.
    /// </summary>
    public bool showAdvancedDetails;
    /// <summary>
    /// Handed to each spawned card's ChannelZone, so dragging over any card tints this shared
    /// background.
    /// </summary>
    public UIWidget channelZoneBackground;
    public bool isPlayableForTutorial;

    private int ID;

    /// <summary>
    /// Keyed by Player object; lookups by name go through GetChannelPlayer instead.
    /// </summary>
    protected Dictionary<Player, ChannelPlayer> playerCache = new Dictionary<Player, ChannelPlayer>();

    /// <summary>
    /// Registers a player once; later calls for the same player do nothing. Expects a child
    /// transform named after the player that holds a UIGrid. On non-Battle channels it also expects
    /// Damage/Value, Strategy/Separators and the two position indicators under that child.
    /// </summary>
    public void InitializeChannelPlayer(Player player)
    {
        if (!playerCache.ContainsKey(player))
        {
            ChannelPlayer channelPlayer = new ChannelPlayer();
            channelPlayer.player = player;
            channelPlayer.grid = transform.Find(player.name).gameObject.GetComponentInChildren<UIGrid>();
            // Cards in this grid are ordered by SortCards instead of the grid's default order.
            channelPlayer.grid.onCustomSort = SortCards;

            if (contentType != ContentType.Battle)
            {
                channelPlayer.damageLabel = transform.Find(player.name + "/Damage/Value").gameObject.GetComponent<UILabel>();
                channelPlayer.damage = transform.Find(player.name + "/Damage").gameObject;

                channelPlayer.strategyObject = transform.Find(player.name + "/Strategy/Separators").gameObject;
                // Strategy visuals start hidden until ShowStrategy or EnableComboRecipe turns them
                // on.
                channelPlayer.strategyObject.SetActive(false);

                channelPlayer.strategyHelper2 = transform.Find(player.name + "/Strategy/Indicators/Position 2").GetComponent<UISprite>();
                channelPlayer.strategyHelper2.gameObject.SetActive(false);

                channelPlayer.strategyHelper3 = transform.Find(player.name + "/Strategy/Indicators/Position 3").GetComponent<UISprite>();
                channelPlayer.strategyHelper3.gameObject.SetActive(false);
            }
            playerCache[player] = channelPlayer;
        }
    }

    /// <summary>
    /// Orders cards by GameObject name, which CreateChannelCard and UpdateLaneAttack build from the
    /// card ID and its 1-based position. When card a belongs to the local player (not isOpponent),
    /// the result is negated, so that lane is laid out in the reverse of the opponent's order.
    /// </summary>
    public static int SortCards(UnityEngine.Transform a, UnityEngine.Transform b)
    {
        ChannelCard aCard = a.GetComponent<ChannelCard>();
        ChannelCard bCard = b.GetComponent<ChannelCard>();

        var reverseOrder = false;

        if (!aCard.player.isOpponent)
        {
            reverseOrder = true;
        }

        int nameCompare = String.Compare(aCard.name, bCard.name);

        return (reverseOrder) ? -nameCompare : nameCompare;
    }

    /// <summary>
    /// Runs every frame and shows each player's damage badge only while damageValue is above zero,
    /// so a lane recomputed to 0 hides it.
    /// </summary>
    protected virtual void Update()
    {
        foreach (KeyValuePair<Player, ChannelPlayer> keyValuePair in playerCache)
        {
            ChannelPlayer channelPlayer = keyValuePair.Value;

            int playerDamageValue = channelPlayer.damageValue;
            if (playerDamageValue > 0)
            {
                channelPlayer.damageLabel.text = playerDamageValue.ToString();
                channelPlayer.damage.SetActive(true);
            }
            else
            {
                channelPlayer.damage.SetActive(false);
            }
        }
    }

    /// <summary>
    /// pos is the card count before adding, so it is both the new card's 0-based position and the
    /// test for the lane's first card. RefreshChannelPlayer is started here, not waited on.
    /// </summary>
    public void UpdateChannel(PlayedCardDefinition playedCard, bool showComboRecipe)
    {
        CardDefinition cardDef = playedCard.GetCardDefinition();
        Player player = playedCard.GetPlayer();
        List<ChannelCard> playerChannelCards = playerCache[player].channelCards;
        int pos = playerChannelCards.Count;
        ChannelCard channelCard = CreateChannelCard(player, cardDef, pos, playedCard.GetPlayedTime());

        playerChannelCards.Add(channelCard);

        playerCache[player].channelCards = playerChannelCards;

        if (contentType != ContentType.Battle)
        {
            // Only a lane's first card picks a combo recipe: an empty lane gives pos 0, and
            // EnableComboRecipe builds the sequence that begins with this card's type.
            if (showComboRecipe && pos == 0)
            {
                EnableComboRecipe(player, cardDef.GetCardType());
            }

            StartCoroutine(RefreshChannelPlayer(player, null));

            // Every card in every lane of this channel re-checks its pending effects after each
            // play, not just the new card.
            CheckEffects();
        }
    }

    /// <summary>
    /// Each step further along the lane costs DPen attack, floored at 0. With attack 5 and DPen 2,
    /// position 0 gives 5, position 2 gives 1, and position 3 gives 0 (5 - 6 = -1).
    /// </summary>
    private int GetAttackWithDPen(ChannelCard channelCard, int position)
    {
        var attack = channelCard.GetAttack() - (position) * (channelCard.GetDPen());
        return (attack < 0) ? 0 : attack;
    }

    /// <summary>
    /// Adds one card's penalised attack to the cached total; UpdateLaneAttack later overwrites
    /// attackValue with a full recomputation.
    /// </summary>
    private void AddToPlayerAttack(Player player, ChannelCard channelCard, int position)
    {
        int playerAttack = playerCache[player].attackValue;

        playerAttack += GetAttackWithDPen(channelCard, position);

        playerCache[player].attackValue = playerAttack;
    }

    private void AddToPlayerHealth(Player player, ChannelCard channelCard)
    {
        int playerHealth = playerCache[player].healthValue;

        playerHealth += channelCard.GetHealth();

        playerCache[player].healthValue = playerHealth;
    }

    /// <summary>
    /// Spawns a new card object at the end of the player's lane, copying the given card's name,
    /// definition and played time. It passes false to Initialize where CreateChannelCard passes
    /// true. Unlike UpdateChannel, it neither picks a combo recipe nor re-checks effects.
    /// </summary>
    public void ResurrectOnChannel(Player player, ChannelCard ccard)
    {
        List<ChannelCard> playerChannelCards = playerCache[player].channelCards;

        UIGrid playerGrid = playerCache[player].grid;
        GameObject channelCardObject = playerGrid.gameObject.AddChild(channelCardPrefab);
        channelCardObject.name = ccard.name;
        ChannelCard channelCard = channelCardObject.GetComponent<ChannelCard>();
        channelCard.Initialize(ccard.GetCardDefinition(), player, this, false);


        playerGrid.Reposition();

        ChannelZone zone = channelCardObject.GetComponent<ChannelZone>();
        zone.widget = channelZoneBackground;

        Helper.ToggleAdvancedDetails(channelCardObject, showAdvancedDetails);

        channelCard.PlayedTime = ccard.PlayedTime;

        playerChannelCards.Add(channelCard);
        playerCache[player].channelCards = playerChannelCards;
        if (contentType != ContentType.Battle)
        {
            StartCoroutine(RefreshChannelPlayer(player, null));
        }
    }

    /// <summary>
    /// Builds the card object for UpdateChannel. The name encodes the ID and the 1-based position
    /// (position 0 becomes 1), which is what SortCards orders by.
    /// </summary>
    private ChannelCard CreateChannelCard(Player player, CardDefinition cardDefinition, int position, double playedTime)
    {
        UIGrid playerGrid = playerCache[player].grid;
        GameObject channelCardObject = playerGrid.gameObject.AddChild(channelCardPrefab);
        channelCardObject.name = Helper.GetCardName(cardDefinition.GetID(), position + 1);
        ChannelCard channelCard = channelCardObject.GetComponent<ChannelCard>();
        channelCard.PlayedTime = playedTime;
        channelCard.Initialize(cardDefinition, player, this, true);


        // Repositioning after AddChild lays out the new card together with the existing ones.
        playerGrid.Reposition();

        ChannelZone zone = channelCardObject.GetComponent<ChannelZone>();
        zone.widget = channelZoneBackground;

        Helper.ToggleAdvancedDetails(channelCardObject, showAdvancedDetails);

        return channelCard;
    }

    private void CheckEffects()
    {
        List<ChannelCard> playerChannelCards;
        foreach (Player player in playerCache.Keys)
        {
            playerChannelCards = playerCache[player].channelCards;
            foreach (ChannelCard channelCard in playerChannelCards)
            {
                channelCard.CheckPendingEffects();
            }
        }
    }

    /// <summary>
    /// Picks the combo sequence a player must build in this lane, starting from the first card's
    /// type. Candidates are the deck's strategy cards that have a combination containing that type.
    /// A card is added once per such combination, so a card with two matching combinations is twice
    /// as likely to be drawn. Nothing is set if the deck has no strategy cards or no combination
    /// contains the type.
    /// </summary>
    private void EnableComboRecipe(Player player, CardType cardType)
    {
        List<StrategyCardDefinition> playerStrategyCards = player.deck.strategyCards;
        List<StrategyCardDefinition> possibleStrategyCards = new List<StrategyCardDefinition>();
        if (playerStrategyCards != null)
        {
            List<Dictionary<CardType, int>> comboList;
            List<Dictionary<CardType, int>> possibleComboList = new List<Dictionary<CardType, int>>();

            foreach (StrategyCardDefinition strategyCard in playerStrategyCards)
            {
                comboList = strategyCard.CardCombinations;
                foreach (Dictionary<CardType, int> combo in comboList)
                {
                    if (combo.ContainsKey(cardType))
                    {
                        possibleStrategyCards.Add(strategyCard);
                    }
                }
            }

            if (possibleStrategyCards.Count > 0)
            {
                List<CardType> cardList = new List<CardType>();

                // Outside the tutorial, both the strategy card and, among its matching
                // combinations, the combo are drawn at random.
                if (GameManager.PLAY_MODE != GameMode.TUTORIAL)
                {
                    int randNum = UnityEngine.Random.Range(0, possibleStrategyCards.Count);
                    playerCache[player].allowedStrategyCard = possibleStrategyCards[randNum];

                    comboList = possibleStrategyCards[randNum].CardCombinations;
                    foreach (Dictionary<CardType, int> combo in comboList)
                    {
                        if (combo.ContainsKey(cardType))
                        {
                            possibleComboList.Add(combo);
                        }
                    }
                    // Each combo entry maps a card type to how many of it are needed. One copy of
                    // the played type is dropped because the played card already fills position 0.
                    // For example, {A:2, B:1} played as A yields [A, B], which is shuffled, and
                    // then A is inserted in front: [A, A, B] or [A, B, A].
                    int randCombo = UnityEngine.Random.Range(0, possibleComboList.Count);
                    foreach (KeyValuePair<CardType, int> comboEntry in possibleComboList[randCombo])
                    {
                        int count = comboEntry.Value;
                        if (comboEntry.Key == cardType)
                        {
                            count--;
                        }
                        for (int i = 0; i < count; i++)
                        {
                            cardList.Add(comboEntry.Key);
                        }
                    }
                    Helper.Shuffle(cardList);

                    cardList.Insert(0, cardType);

                    playerCache[player].allowedStrategyCardList = cardList;
                }
                else
                {
                    // The tutorial is deterministic. Each combination with exactly three entries
                    // is laid out by each type's display mapping value, used as a 1-based slot.
                    // The list from the last strategy card holding such a combination is kept,
                    // while the allowed card is the first candidate.
                    int index;
                    foreach (StrategyCardDefinition strategyCard in playerStrategyCards)
                    {
                        comboList = strategyCard.CardCombinations;
                        foreach (Dictionary<CardType, int> combo in comboList)
                        {
                            if (combo.Count == 3)
                            {
                                cardList = new List<CardType>(3);
                                foreach (KeyValuePair<CardType, int> comboEntry in combo)
                                {
                                    index = GameManager.CARDTYPE_DISPLAY_MAPPING[comboEntry.Key];
                                    cardList.Insert(index - 1, comboEntry.Key);
                                }
                                break;
                            }
                        }
                    }

                    playerCache[player].allowedStrategyCardList = cardList;
                    playerCache[player].allowedStrategyCard = possibleStrategyCards[0];
                }

                // Only positions 1 and 2 get indicator sprites, since position 0 is the card
                // already played. Each sprite name is "combo_" plus the type's display mapping
                // value.
                for (int i = 0; i < cardList.Count; i++)
                {
                    if (i == 1)
                    {
                        playerCache[player].strategyHelper2.spriteName = "combo_" + GameManager.CARDTYPE_DISPLAY_MAPPING[cardList[i]];
                        playerCache[player].strategyHelper2.gameObject.SetActive(true);
                    }
                    else if (i == 2)
                    {
                        playerCache[player].strategyHelper3.spriteName = "combo_" + GameManager.CARDTYPE_DISPLAY_MAPPING[cardList[i]];
                        playerCache[player].strategyHelper3.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles three cases. A card passed while none is shown spawns its visual under the strategy
    /// separators and floats its +attack text. Null tears the visual down and recomputes lane
    /// attack without the bonus. A card passed while one is already shown changes nothing in this
    /// part. removeHelpers additionally hides both indicators and forgets the recipe, so CheckCombo
    /// stops testing this lane until a new first card sets one.
    /// </summary>
    public void ShowStrategy(Player player, StrategyCardDefinition enabledStrategyCard, bool removeHelpers)
    {
        if (enabledStrategyCard != null && !playerCache[player].strategyObject.GetActive())
        {
            printLog(player, "setting icon name: " + enabledStrategyCard.IconName);
            playerCache[player].strategyCard = enabledStrategyCard;

            playerCache[player].strategyObject.SetActive(true);
            GameObject strategyCardGameObject = NGUITools.AddChild(playerCache[player].strategyObject, strategyChannelCardPrefab);
            strategyCardGameObject.name = enabledStrategyCard.Name;
            GameObject labelGO = strategyCardGameObject.transform.Find("Label").gameObject;
            labelGO.SetActive(false);

            StrategyCardBase strategyCard = strategyCardGameObject.GetComponent<StrategyCardBase>();
            strategyCard.Initialize(enabledStrategyCard);

            playerCache[player].strategyCardObject = strategyCardGameObject;

            StartCoroutine(ParticleEffects.TimedText(strategyCardGameObject, 1f, "+" + enabledStrategyCard.Attack.ToString()));
        }
        else if (enabledStrategyCard == null)
        {
            NGUITools.Destroy(playerCache[player].strategyCardObject);
            playerCache[player].strategyObject.SetActive(false);
            playerCache[player].strategyCard = null;
            UpdateLaneAttack(player);
        }

        if (removeHelpers)
        {
            printLog(player, " hiding helper icons " + playerCache[player].strategyObject);
            playerCache[player].strategyHelper2.gameObject.SetActive(false);
            playerCache[player].strategyHelper3.gameObject.SetActive(false);
            playerCache[player].allowedStrategyCardList = null;
            playerCache[player].allowedStrategyCard = null;
            playerCache[player].strategyCard = null;
        }
    }

    /// <summary>
    /// Applies incoming damage to this player's lane and passes what is left to result. The
    /// strategy card's Health is subtracted first. The lane's cards take damage only when the
    /// remainder exceeds the lane's own attack, absorbing it in list order. Example: 10 incoming,
    /// strategy Health 2, lane attack 5, cards with health 3 and 6. Since 8 &gt; 5, the first card
    /// drops to 0 (5 left), the second drops to 1, and result gets 0. Otherwise no card is touched
    /// and the remainder, floored at 0, is passed on.
    /// </summary>
    public IEnumerator Attack(Player player, int attack, Action<int> result)
    {        
        printLog(player, "attacking with " + attack);
        if (playerCache.ContainsKey(player))
        {
            if (playerCache[player].strategyCard != null)
            {
                attack -= playerCache[player].strategyCard.Health;
            }

            int currentPlayerAttack = GetChannelAttack(player, true);
            if (attack > currentPlayerAttack)
            {
                List<ChannelCard> playerChannelCards = playerCache[player].channelCards;
                List<ChannelCard> deadCards = new List<ChannelCard>();

                foreach (ChannelCard channelCard in playerChannelCards)
                {
                    CardDefinition channelCardDefinition = channelCard.GetEffectedCardDefinition();
                    int channelCardHealth = channelCard.GetHealth();
                    if (channelCardHealth <= attack)
                    {
                        attack -= channelCardHealth;
                        channelCardHealth = 0;
                    }
                    else
                    {
                        channelCardHealth -= attack;
                        attack = 0;
                    }
                    channelCard.SetHealth(channelCardHealth);

                    // Lifespans tick down on every attack, except in turn-based play, where they
                    // tick only when the lane owner is the current player.
                    if (GameManager.PLAY_MODE != GameMode.TURNBASED)
                    {
                        channelCard.SetLifespan(channelCard.GetLifespan() - 1);
                    }
                    else if ((GameManager.PLAY_MODE == GameMode.TURNBASED) && (player == GameManager.CURRENT_PLAYER))
                    {
                        channelCard.SetLifespan(channelCard.GetLifespan() - 1);
                    }

                    // Attack-type cards die at 0 health, and any card whose effected definition
                    // reports lifespan 0 dies as well.
                    if ((
                            channelCardDefinition.GetContentType() == ContentType.Attack && channelCardHealth <= 0
                        )
                        || channelCardDefinition.GetLifespan() == 0
                    )
                    {
                        deadCards.Add(channelCard);
                    }

                }

                // Waiting here means dead cards are removed and the lane is recomputed before
                // result is invoked.
                yield return StartCoroutine(RefreshChannelPlayer(player, deadCards));
            }
        }

        result(attack > 0 ? attack : 0);
    }

    /// <summary>
    /// Removes each dead card in turn and refunds its cost to the card's owner, showing floating
    /// +cost text. It waits for both the text and the Kill coroutine before moving to the next
    /// card, then re-lays out the grid once. A null or empty list does nothing.
    /// </summary>
    protected IEnumerator ClearDeadCards(Player player, List<ChannelCard> deadCards)
    {
        printLog(player, "starting to clear cards on channel: " + deadCards);
        if ((deadCards != null) && (deadCards.Count > 0))
        {
            List<ChannelCard> playerChannelCards = playerCache[player].channelCards;
            foreach (ChannelCard card in deadCards)
            {
                playerChannelCards.Remove(card);

                float textDuration = 1f;
                yield return StartCoroutine(ParticleEffects.TimedText(card.player.attackEffectPoint, textDuration, "+" + card.GetCardDefinition().GetCost().ToString()));
                Helper.Log("giving back to player energy: " + player.GetWealth() + " + " + card.GetCardDefinition().GetCost());
                card.player.AddToWealth(card.GetCardDefinition().GetCost());
                yield return StartCoroutine(card.Kill());
            }

            playerCache[player].channelCards = playerChannelCards;
            playerCache[player].grid.Reposition();
        }

    }

    /// <summary>
    /// Recomputes the lane from scratch. Each card is renamed with its current 1-based position, so
    /// SortCards closes gaps left by removed cards, and the penalised attacks are summed into
    /// attackValue. damageValue, which Update displays, adds the active strategy card's Attack on
    /// top. For example, cards with attack 5 and 4 and DPen 1 give 5 + 3 = 8, and a strategy Attack
    /// of 2 makes damage 10.
    /// </summary>
    private void UpdateLaneAttack(Player player)
    {
        printLog(player, "Begin UpdateLaneAttack");
        int attack = 0;
        List<ChannelCard> playerChannelCards = playerCache[player].channelCards;
        int cardCount = playerChannelCards.Count;
        for (int i = 0; i < cardCount; i++)
        {
            ChannelCard channelCard = playerChannelCards[i];
            CardDefinition channelCardDefinition = channelCard.GetEffectedCardDefinition();
            channelCard.name = Helper.GetCardName(channelCardDefinition.GetID(), i + 1);
            attack += GetAttackWithDPen(channelCard, i);
        }

        playerCache[player].attackValue = attack;

        StrategyCardDefinition strategyCard = playerCache[player].strategyCard;
        if (strategyCard != null)
        {
            attack += strategyCard.Attack;
        }
        printLog(player, "strategy " + strategyCard + " enabled for " + player.name + ". Attack up to " + attack);

        playerCache[player].damageValue = attack;
        printLog(player, "End UpdateLaneAttack: " + attack);
    }

    /// <summary>
    /// Compares the lane position by position with the recipe from EnableComboRecipe. A mismatch,
    /// or an empty lane, makes the player drop the strategy with removeHelpers set. Matching
    /// through position 2 activates the allowed strategy card once, and for the local player
    /// reports combo use to QuestRewardDisplay. A lane that matches so far but holds fewer than
    /// three cards keeps its recipe. Lanes without a recipe are left alone.
    /// </summary>
    private void CheckCombo(Player player)
    {
        List<CardType> cardList = playerCache[player].allowedStrategyCardList;

        if (cardList != null)
        {
            List<ChannelCard> playerChannelCards = playerCache[player].channelCards;
            int cardCount = playerChannelCards.Count;
            printLog(player, "num cards present on the channel " + cardCount + " " + cardList.Count);
            if (cardCount == 0)
            {
                player.ShowStrategy(this, null, true);
            }
            else
            {
                for (int i = 0; i < cardCount; i++)
                {
                    ChannelCard channelCard = playerChannelCards[i];
                    if (cardList[i] != channelCard.GetCardDefinition().GetCardType())
                    {
                        player.ShowStrategy(this, null, true);
                        return;
                    }
                    else if (i == 2)
                    {
                        if (!playerCache[player].strategyObject.GetActive())
                        {
                            if (!player.isOpponent)
                            {
                                QuestRewardDisplay.UsedCombo();
                            }

                            playerCache[player].strategyCard = playerCache[player].allowedStrategyCard;
                            printLog(player, "show strategy: " + playerCache[player].strategyCard);
                            player.ShowStrategy(this, playerCache[player].strategyCard, false);
                        }
                        return;
                    }
                }
                printLog(player, "not all 3 cards present on the channel " + cardCount);
                player.ShowStrategy(this, null, false);
            }
        }
    }

    /// <summary>
    /// Order matters here. Dead cards are cleared first, so the combo check and the attack sum see
    /// only survivors. UpdateLaneAttack runs after CheckCombo, so a strategy card that CheckCombo
    /// just stored is counted in damageValue.
    /// </summary>
    public virtual IEnumerator RefreshChannelPlayer(Player player, List<ChannelCard> deadCards)
    {
        printLog(player, "refreshing channel player:" + deadCards);
        yield return StartCoroutine(ClearDeadCards(player, deadCards));
        CheckCombo(player);
        UpdateLaneAttack(player);
        yield return null;
    }

    /// <summary>
    /// isMatch true asks about the given player's lane and false about the other player's; an
    /// unknown player yields 0.
    /// </summary>
    public int GetCardCount(Player player, bool isMatch)
    {
        ChannelPlayer channelPlayer = GetChannelPlayer(player, isMatch);
        if (channelPlayer != null)
        {
            return channelPlayer.channelCards.Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns lane attack plus the strategy bonus. It reads the cached attackValue, so it is only
    /// as current as the last UpdateLaneAttack.
    /// </summary>
    public int GetChannelAttack(Player player, bool isMatch)
    {
        ChannelPlayer channelPlayer = GetChannelPlayer(player, isMatch);

        if (channelPlayer != null)
        {
            int attack = channelPlayer.attackValue;
            return channelPlayer.strategyCard != null ? attack + channelPlayer.strategyCard.Attack : attack;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// With isMatch false this damages the other player on this channel. The hit runs as a
    /// coroutine on this component.
    /// </summary>
    public void AttackPlayer(Player player, bool isMatch, int attack)
    {
        ChannelPlayer channelPlayer = GetChannelPlayer(player, isMatch);

        if (channelPlayer != null)
        {
            Player attackee = channelPlayer.player;
            StartCoroutine(attackee.Attack(attack));
        }
    }

    /// <summary>
    /// Subtracts wealth from the selected player by adding its negative.
    /// </summary>
    public void WealthCutPlayer(Player player, bool isMatch, int wealth)
    {
        ChannelPlayer channelPlayer = GetChannelPlayer(player, isMatch);

        if (channelPlayer != null)
        {
            Player attackee = channelPlayer.player;
            attackee.AddToWealth(-wealth);
        }
    }

    /// <summary>
    /// Returns the same list object the channel holds, so changes made by callers affect the lane.
    /// </summary>
    public List<ChannelCard> GetChannelCards(Player player, bool isMatch)
    {
        ChannelPlayer channelPlayer = GetChannelPlayer(player, isMatch);

        if (channelPlayer != null)
        {           
            return channelPlayer.channelCards;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the player on the other side of this channel from the card's owner, or null if no
    /// such player is registered.
    /// </summary>
    public Player GetOpponent(ChannelCard channelCard)
    {
        ChannelPlayer channelPlayer = GetChannelPlayer(channelCard.player, false);

        if (channelPlayer != null)
        {
            return channelPlayer.player;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Matches players by name, not by reference. isMatch true returns the first entry with the
    /// same name; false returns the first entry with a different name, which is the other player
    /// when two are registered. A null player always gives null.
    /// </summary>
    private ChannelPlayer GetChannelPlayer(Player player, bool isMatch)
    {
        foreach (KeyValuePair<Player, ChannelPlayer> keyValuePair in playerCache)
        {
            if (player != null)
            {
                bool equal = String.Equals(keyValuePair.Key.name, player.name);

                if (isMatch && equal || !isMatch && !equal)
                {
                    return keyValuePair.Value;
                }
            }
        }
        return null;
    }

    public ContentType GetContentType()
    {
        return contentType;
    }

    /// <summary>
    /// Stores the flag for cards spawned later and applies it to everything already under this
    /// channel.
    /// </summary>
    public void ToggleAdvancedDetails(bool toggleAdvancedDetails)
    {
        showAdvancedDetails = toggleAdvancedDetails;
        Helper.ToggleAdvancedDetails(gameObject, showAdvancedDetails);
    }

    private void printLog(Player player, string msg)
    {
    }

    public void SetID(int id)
    {
        ID = id;
    }

    public int GetID()
    {
        return ID;
    }
}
