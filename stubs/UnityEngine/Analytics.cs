// Stand-in for Unity Analytics (UnityEngine.Analytics): records the events and sends nothing.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static readonly List<string> Events = new List<string>();
		public static AnalyticsResult CustomEvent(string name) { Events.Add(name); return AnalyticsResult.Ok; }
		/// <summary>
		/// Only the event name is kept and the data dictionary is dropped; the result is always Ok,
		/// where Unity can report other results.
		/// </summary>
		public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data) { Events.Add(name); return AnalyticsResult.Ok; }
		public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }
	}
}

namespace UnityEngine.Analytics.Experimental
{
	public enum AcquisitionType { Soft, Premium }
	public enum ShareType { Invite }
	public enum SocialNetwork { Facebook }

	/// <summary>
	/// Each method records only its fixed event name and drops every argument, unlike Unity, which
	/// sends them as event parameters.
	/// </summary>
	public static class AnalyticsEvent
	{
		private static AnalyticsResult Record(string name) { return UnityEngine.Analytics.Analytics.CustomEvent(name); }
		public static AnalyticsResult GameStart() { return Record("game_start"); }
		public static AnalyticsResult GameOver(string name, IDictionary<string, object> data) { return Record("game_over"); }
		public static AnalyticsResult UserSignup(string method) { return Record("user_signup"); }
		public static AnalyticsResult SocialShare(ShareType type, string network) { return Record("social_share"); }
		public static AnalyticsResult SocialShare(ShareType type, SocialNetwork network) { return Record("social_share"); }
		public static AnalyticsResult TutorialStep(int index, string name) { return Record("tutorial_step"); }
		public static AnalyticsResult ScreenVisit(string name) { return Record("screen_visit"); }
		public static AnalyticsResult ItemAcquired(AcquisitionType type, string context, float amount, string itemId, float balance) { return Record("item_acquired"); }
		public static AnalyticsResult ItemSpent(AcquisitionType type, string context, float amount, string itemId, float balance) { return Record("item_spent"); }
	}
}
