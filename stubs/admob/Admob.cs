// Stand-in for the admob plug-in (admob), an ad service that is not rebuilt: it "loads" an
// interstitial at once, reports it loaded and, when shown, closed through its event handler, and
// shows nothing.
namespace admob
{
	public delegate void AdmobEventHandler(string eventName, string msg);

	public static class AdmobEvent
	{
		public const string onAdLoaded = "onAdLoaded";
		public const string onAdClosed = "onAdClosed";
	}

	public class Admob
	{
		private static Admob instance;
		private bool ready;
		public int ShownCount;
		public event AdmobEventHandler interstitialEventHandler;

		public static Admob Instance() { return instance ?? (instance = new Admob()); }

		public void initAdmob(string bannerId, string interstitialId) { }

		public void loadInterstitial()
		{
			ready = true;
			if (interstitialEventHandler != null) interstitialEventHandler(AdmobEvent.onAdLoaded, "");
		}

		public bool isInterstitialReady() { return ready; }

		public void showInterstitial()
		{
			if (!ready) return;
			ready = false;
			ShownCount++;
			if (interstitialEventHandler != null) interstitialEventHandler(AdmobEvent.onAdClosed, "");
		}
	}
}
