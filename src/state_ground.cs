using UnityEngine;

/// <summary>
/// A tile of the path. When the current level's player lands on it, the level is on the ground and
/// in game, so taps are taken from then on.
/// </summary>
public class state_ground : MonoBehaviour {
	public Vector3 _posTo;
	public bool _isDoneMove;
	public bool _end;
	public static bool _isDonePlay;

	void OnCollisionEnter(Collision _collision){
		core_level _level = GameObject.Find ("Canvas").GetComponent<core_panel> ()._currentLvl;
		if (enabled && _collision.gameObject == _level._user) {
			_level._onGround = true;
			_level._inGame = true;
		}
	}
}
