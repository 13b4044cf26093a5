/// <summary>
/// WIN and VICTORY are one result: PlayManager sets WIN and GameOver tests VICTORY.
/// </summary>
public enum PlayResult {
	WIN,
	VICTORY = WIN,
	LOSS,
	DRAW
}
