/// <summary>
/// Card rarities with explicit values, from Basic 0 to Legendary 2.
/// </summary>
public enum Rarity {
	Basic = 0,
	Rare = 1,
	Legendary = 2
}
