/*
 * Fills the name from playerDef and the description from that player's deck definition once on
 * Start.
 */
using UnityEngine;

public class PlayerDisplay : MonoBehaviour {

	public UILabel playerNameLabel;
	public UILabel playerDescLabel;
	public UIWidget highlightSprite;
	public GameObject lockImage;
	public PlayerDef playerDef;
	public bool locked;

	void Start()
	{
		playerNameLabel.text = playerDef.Name;
		playerDescLabel.text = playerDef.PlayerDeckDefinition.Desc;
	}
}
