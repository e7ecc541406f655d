/*
 * Forwards clicks of an attached Button to TimeForShowAlert.EventCallAlert; without a Button
 * nothing is hooked.
 */
using UnityEngine;
using UnityEngine.UI;


public class button_showInterstitial : MonoBehaviour
{
	void Start ()
	{
		if (GetComponent<Button> () != null) {
			
			GetComponent<Button> ().onClick.AddListener (OPress);
		}
	}

	void Update ()
	{

	}

	public void OPress()
	{
		TimeForShowAlert.EventCallAlert.Invoke ();
	}

}
