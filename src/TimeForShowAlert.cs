using UnityEngine;
using System;

/// <summary>
/// On the Canvas: holds the block screen shown while a purchase is in progress, and shows
/// interstitials for the shop and the interstitial button.
/// </summary>
public class TimeForShowAlert : MonoBehaviour {
	public GameObject _blockScreen;
	public static Action EventCallAlert;
	static TimeForShowAlert _instance;

	void Awake(){
		_instance = this;
		EventCallAlert = ADS_Show;
	}

	public static void EventDisableBlockScreen(bool _a){
		_instance._blockScreen.SetActive (_a);
	}

	public static void ADS_Show(){
		AMEvents.Ad.Interstitial.Show ();
	}
}
