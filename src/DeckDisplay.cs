/*
 * Fills the deck's name, description and icon from deckDef once on Start, so deckDef must be
 * assigned before then.
 */
using UnityEngine;

public class DeckDisplay : MonoBehaviour {

	public UILabel deckNameLabel;
	public UILabel deckDescLabel;
	public UIWidget highlightSprite;
	public UISprite deckImage;
	public DeckDefinition deckDef;

	void Start()
	{
		deckNameLabel.text = deckDef.Name;
		deckDescLabel.text = deckDef.Desc;
        deckImage.spriteName = deckDef.IconName;
	}
}
