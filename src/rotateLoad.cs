using UnityEngine;

/// <summary>
/// Spins its transform 10 degrees every time more than 0.02 s has passed, so the speed depends on
/// frame rate.
/// </summary>
public class rotateLoad : MonoBehaviour {
	private bool _true;
	private float _r;
	private Transform _obj;
	private float oldTime;
	private float _delta = 0.02f;

	// Use this for initialization
	void Start () {
		_true = true;
		_obj = transform;
		oldTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if ((Time.time - oldTime) > _delta) {
			_r -= 10;
			_obj.localRotation = Quaternion.Euler (_obj.localRotation.eulerAngles.x, _obj.localRotation.eulerAngles.y, _r);
			oldTime = Time.time;
		}
	}
}
