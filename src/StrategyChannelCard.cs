/*
 * Strategy card view on the channel, using StrategyCardBase unchanged.
 */
using UnityEngine;

public class StrategyChannelCard : StrategyCardBase
{
    
}
