/// <summary>
/// What a card or a lane holds. The ordinary card is one value under four names; combo and booster
/// (battle) cards are apart from it.
/// </summary>
public enum ContentType : byte {
	Standard = 0,
	WORK = Standard,
	Card = Standard,
	Attack = Standard,
	Combo = 1,
	Battle = 2
}
