/*
 * Fills a large detail view of a card from its definition: artwork, frame, name, cost, attack,
 * description and health. It then adds an AbilityDisplay child to the table for each ability.
 */
using UnityEngine;

public class DetailCard: CardBase {


	public UILabel costText;
	public UILabel cardTypeSmallText;
	public UITexture artWorkDetail;
	public UIScrollView scrollView;
	public UITable displayTable;

	public GameObject abilityDisplayPrefab;
	public GameObject descriptionObject;
	public GameObject abilityTitleObject;

	private UITable abilityDisplayGrid;
	private bool reDrawGrid = false;
	
	public override void Initialize(CardDefinition cardDef){
		base.Initialize (cardDef);

		// The texture path adds "_Detail" to the image name; for example, image "knight" loads
		// "Cards/knight_Detail".
		string textureName = "Cards/" + cardDefinition.GetImage() + "_Detail";
		artWorkDetail.mainTexture = ResourceManager.LoadCardTexture (textureName);
		
		frameSprite.spriteName = "frame_" + GameManager.CARDTYPE_DISPLAY_MAPPING[cardDefinition.GetCardType()]+"_detail";
		IdText.text = cardDefinition.GetName();
		costText.text = "Energy Cost: " + cardDefinition.GetCost().ToString();
		
		attackText.text = "Attack: " + cardDefinition.GetAttack().ToString();
		descText.text = cardDefinition.GetDescription();
		// Battle content shows health over lifespan, so 3 and 5 give "3/5"; other content fills
		// both type labels and shows bare health.
		if(cardDefinition.GetContentType() == ContentType.Battle){
			healthText.text = cardDefinition.GetHealth().ToString() + "/" + cardDefinition.GetLifespan();
		}else{
			cardTypeText.text = cardDefinition.GetCardType().ToString();
			cardTypeSmallText.text = Helper.GetDoubleCharDisplay(cardDefinition.GetCardType().ToString());
			healthText.text = cardDefinition.GetHealth().ToString();
		}

		//if there is no description, hide the descriptionObject from the card
		if(cardDefinition.GetDescription()!=null&&cardDefinition.GetDescription().Length!=0){
			descriptionObject.SetActive(true);
		}else{
			descriptionObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each AbilityDisplay fills its labels in its own Start, on a later frame. Reposition runs
	/// whether or not any abilities were added.
	/// </summary>
	protected override void InitAbilities(){

		//if there are abilities to display
		if(cardDefinition.abilities!=null&&cardDefinition.abilities.Count!=0){
			abilityTitleObject.SetActive(true);
			foreach(Ability ability in cardDefinition.abilities){
				GameObject abilityObject = NGUITools.AddChild(displayTable.gameObject, abilityDisplayPrefab);
				
				AbilityDisplay abilityDisplay = abilityObject.GetComponent<AbilityDisplay>();
				abilityDisplay.ability = ability;
			}

			reDrawGrid = true;
		}else{
			abilityTitleObject.SetActive(false);
		}

		displayTable.Reposition();
	}
	
	protected override void OnDoubleClick(){
		
	}
	

	/// <summary>
	/// Empty, so nothing here rewrites the texts set in Initialize.
	/// </summary>
	protected override void OnGUI(){
		
	}


}
