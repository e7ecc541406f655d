using UnityEngine;
using System.Collections;

/// <summary>
/// On the Canvas: continues the current level after a rewarded video, once a run. The player is put
/// back over the tile it last reached and the run goes on with the next tap.
/// </summary>
public class Reward_afterDie : MonoBehaviour {

	public IEnumerator _setReversePos(){
		core_panel _cPanel = GetComponent<core_panel> ();
		core_level _level = _cPanel._currentLvl;
		int _last = _level._groundEffects.Length - 1;
		int _point = Mathf.Max (0, Mathf.Min (_level._lostPoint, _last));
		Transform _tile = _level._groundEffects [_point];
		Transform _next = _level._groundEffects [Mathf.Min (_point + 1, _last)];
		Rigidbody _body = _level._user.GetComponent<Rigidbody> ();
		_body.isKinematic = true;
		_level._user.transform.localPosition = new Vector3 (_tile.localPosition.x, -1, _tile.localPosition.z);
		_body.isKinematic = false;
		// The player moves along the axis on which the path goes on from this tile.
		_level._side = _next.localPosition.x != _tile.localPosition.x;
		// Each tile lasts two time steps of the track.
		_level._player.pitch = 1;
		_level._player.timeSamples = (int)(_point * _level._timeStep * 2 * _level._player.clip.frequency);
		_level._FirstClick = true;
		_level._setPosCam = true;
		core_level._isReward = false;
		_cPanel._rewardForPlaying.transform.localScale = Vector3.zero;
		_cPanel._winnerPanel.SetActive (false);
		yield return null;
	}
}
