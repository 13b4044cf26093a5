/*
 * Shows an ability's bold name and its description in two labels, set once at Start.
 */
using UnityEngine;

public class AbilityDisplay : MonoBehaviour {


	public UILabel abilityName;
	public UILabel description;
	public Ability ability;

	private void Start () {
		abilityName.text = "[b]" + ability.Name + "[/b]";

		description.text = ability.Description;
	}

	



}
