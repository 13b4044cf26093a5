/// <summary>
/// Plain data for a player or opponent: id, name, picture link, deck, level and reward multiplier,
/// set all at once by the full constructor or left at defaults.
/// </summary>
public class PlayerDef {
   public string ID;
   public string Name;
   public string ProfilePicURL;
   public DeckDefinition PlayerDeckDefinition;
   public int Level;
   public float RewardMultiplier;

   public PlayerDef (string id, string name, int level, float rewardMultiplier, string profilePicURL, DeckDefinition deckDef) {
      ID = id;
      Name = name;
      ProfilePicURL = profilePicURL;
      Level = level;
      RewardMultiplier = rewardMultiplier;
      PlayerDeckDefinition = deckDef;
   }

   public PlayerDef () {
   }
}
