// Stand-in for Steamworks.NET (Steamworks): no Steam client here, so invitations go nowhere.
namespace Steamworks
{
	public struct CSteamID { public ulong m_SteamID; }
	public enum EPersonaState { k_EPersonaStateOffline, k_EPersonaStateOnline }

	public static class SteamFriends
	{
		public static bool InviteUserToGame(CSteamID friend, string connectString) { return false; }
	}
}
