using System.ComponentModel;

/// <summary>
/// Card categories; each Description is the number AppManager maps the type to for sprite names.
/// </summary>
public enum CardType : byte {
	[Description("1")] Fire = 1,
	[Description("2")] Water = 2,
	[Description("3")] Earth = 3,
	[Description("4")] Air = 4
}
