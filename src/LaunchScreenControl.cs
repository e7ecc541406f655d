using UnityEngine;

/// <summary>
/// The launch screen. Its inspector flag says whether the game opens with the remove-ads offer.
/// </summary>
public class LaunchScreenControl : MonoBehaviour {
	public bool _purchaseLaunch;
	public static bool ActivatePurchaseLaunch;

	void Awake(){
		ActivatePurchaseLaunch = _purchaseLaunch;
	}

	/// <summary>
	/// True while the launch offer is on and remove-ads is not bought.
	/// </summary>
	public static bool PurchaseCondition(){
		return ActivatePurchaseLaunch && PlayerPrefs.GetInt ("Pack_NoADS") != 1;
	}
}
