/*
 * Shows a post-death offer of a rewarded video: while _timerForEnd counts down five seconds, the
 * player can set _showReward to play the ad; otherwise the alert hides and core_panel ends the
 * game. FixedUpdate greys out and disables the button while no ad is ready, and a successful ad
 * starts the reward's _setReversePos coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class alertReward : MonoBehaviour
{
	public Reward_afterDie _rewardVideo;

	public Image _buttonShowReward;

	public Text _timerForDie;

	public Text _progressText;

	core_panel _cPanel;

	public bool _showReward;

	void Start ()
	{
		PlayerPrefs.SetInt("stateReward",0);

		_cPanel = GameObject.Find ("Canvas").GetComponent<core_panel> ();

		// The handler is added here and removed in OnDestroy.
		AMEvents.Ad.RewardedVideo.Success += SuccessRewardVideo;

		_showReward = false;
	}

	void OnDestroy ()
	{
		AMEvents.Ad.RewardedVideo.Success -= SuccessRewardVideo;
	}

	void Update ()
	{

	}

	void FixedUpdate()
	{
		if (AMEvents.Ad.RewardedVideo.IsReady ()) {

			_buttonShowReward.raycastTarget = true;

			_buttonShowReward. color = new Color32 (255, 255, 255, 255);

		} else {

			_buttonShowReward.raycastTarget = false;

			// Greyed, half-transparent and unclickable signals no ad is loaded.
			_buttonShowReward. color = new Color32 (150, 150, 150, 150);

		}

	}

	public void _SetPlayRewardVideo()
	{
		Debug.Log ("PlayRewardVideo");

		if (AMEvents.Ad.RewardedVideo.IsReady ()) {

			AMEvents.Ad.RewardedVideo.Show ();

		} 
	}

	public void _closeRewardVideo()
	{
		// Scaling to zero hides the alert without deactivating the object; the countdown stops with it.
		StopAllCoroutines ();
		transform.localScale = Vector3.zero;

		_cPanel._endGame ();
	}

	public void SuccessRewardVideo(int _coins)
	{
		Debug.Log ("Success Reward");

		StartCoroutine (_rewardVideo._setReversePos ());
	}

	public IEnumerator _timerForEnd()
	{
		float _timeForEnd = 5f;

		// Runs until the time drops below zero or the flag is set; at 4.6 s left CeilToInt gives
		// 5, shown as "00:05".
		while(_timeForEnd >= 0 && !_showReward)
		{
			_timeForEnd -= Time.deltaTime;

			_timerForDie.text = "00:0" + Mathf.CeilToInt(_timeForEnd).ToString() ;

			yield return null;
		}

		// If the flag was set before time ran out, the ad plays instead of ending the game.
		if (!_showReward) {
            _closeRewardVideo();
		}
		else
		{
			_SetPlayRewardVideo();
		}

		yield return null;
	}


	public void _setBoolShowReward()
	{
        if (!_showReward) {

			_showReward = true;
		}
	}



}
