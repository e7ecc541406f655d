// Stand-in for the analytics SDKs (AmplitudeManager, AnalytiAll): not the real services; each call
// logs the event that it would send, nothing more.
using UnityEngine;

public static class AmplitudeManager
{
	public static void LogMoveToScreen(string screen) { Debug.Log("Analytics: screen " + screen); }
	public static void LogIapWill(int package) { Debug.Log("Analytics: iap will " + package); }
	public static void LogIapWill(string productId) { Debug.Log("Analytics: iap will " + productId); }
	public static void LogRevenue(string productId, double price) { Debug.Log("Analytics: revenue " + productId + " " + price); }
	public static void LogIapError(object reason) { Debug.Log("Analytics: iap error " + reason); }
	public static void LogIapCancel() { Debug.Log("Analytics: iap cancel"); }
}

namespace AnalytiAll
{
	public static class EventManager
	{
		public static void ButtonClick(string button) { Debug.Log("Analytics: button " + button); }
	}
}
