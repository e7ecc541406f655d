// Stand-in for the ad network's SDK (AMEvents, namespace AmazingMethods): not the real network. Each
// call logs a line; an interstitial raises Impression then Closed; a rewarded video is ready unless a
// test says no ad is loaded, and raises Success; ClickCross raises CrossClicked as the network's
// cross-promotion button would.
using System;
using UnityEngine;

namespace AmazingMethods { }

public static class AMEvents
{
	public static class Ad
	{
		public static event Action CrossClicked;

		public static void EnableCross(bool enable) { Debug.Log("Ad: cross-promotion " + (enable ? "on" : "off")); }

		public static void ClickCross()
		{
			Debug.Log("Ad: cross-promotion clicked");
			if (CrossClicked != null)
				CrossClicked();
		}

		public static class Interstitial
		{
			public static event Action Impression, Closed;

			public static void Show()
			{
				Debug.Log("Ad: interstitial shown");
				if (Impression != null)
					Impression();
				Debug.Log("Ad: interstitial closed");
				if (Closed != null)
					Closed();
			}
		}

		public static class Banner
		{
			public static void DisableAd() { Debug.Log("Ad: banner off"); }
		}

		public static class RewardedVideo
		{
			public static bool Loaded = true;
			public static event Action<int> Success;

			public static bool IsReady() { return Loaded; }

			public static void Show()
			{
				Debug.Log("Ad: rewarded video shown");
				if (Success != null)
					Success(1);
			}
		}
	}
}
