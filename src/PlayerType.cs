/// <summary>
/// Empty enum: no named values, only its default 0 exists.
/// </summary>
public enum PlayerType {
}
