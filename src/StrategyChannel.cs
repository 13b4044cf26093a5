/*
 * Lists every strategy card in a player's deck as spawned card objects, in player1's grid for the
 * local player or in player2's grid for the opponent.
 */
using UnityEngine;
using System.Collections.Generic;

public class StrategyChannel : MonoBehaviour {
	public UIGrid player1;
	public UIGrid player2;
	public GameObject strategyChannelCardPrefab;

	public void ShowStrategies(Player player)
	{
		List<StrategyCardDefinition> strategyCardDefinitions = player.deck.strategyCards;
		UIGrid grid = player.isOpponent ? player2 : player1;
		// Each definition gets its own prefab instance named after it, and the grid is
		// repositioned once after all are added.
		foreach (StrategyCardDefinition strategyCardDefinition in strategyCardDefinitions)
		{
			GameObject strategyCardObject = NGUITools.AddChild(grid.gameObject, strategyChannelCardPrefab);
			strategyCardObject.name = strategyCardDefinition.Name;
			StrategyCardBase strategyCard = strategyCardObject.GetComponent<StrategyCardBase>();
			strategyCard.Initialize(strategyCardDefinition);			
		}
		grid.Reposition();
	}
}
