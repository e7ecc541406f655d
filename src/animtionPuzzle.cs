/*
 * Ping-pongs a transform's scale and/or z rotation between two endpoints, starting each coroutine
 * only if its flag is set. Start derives the endpoints from random durations, except for objects
 * named "RemoveAdsBtn" and "_iconRwewardAfterDie", which get fixed ranges. Each coroutine lerps
 * forward, then back, then starts a fresh copy of itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class animtionPuzzle : MonoBehaviour
{
	public float _durRotate;

	public float _durScale;

	public Vector3 _fromRotate, _toRotate;

	public Vector3 _fromScale, _toScale;

	public Transform _trGO_animation; 

	public bool _isAnimScale = false;

	public bool _isAnimRotate = false;

	void Start ()
	{
        _durRotate = Random.Range(3.0f,4.0f);
        _durScale = Random.Range(4.0f, 6.0f);

        // Example: _durRotate 3.5 swings from -31.5 to 35 degrees.
        _fromRotate = new Vector3(0, 0, -9 * _durRotate);
        _toRotate = new Vector3(0, 0, 10 * _durRotate);

        // A longer duration gives smaller sizes: with _durScale 5, scale goes from 0.86 to 0.62.
        _fromScale = new Vector3(4.3f / _durScale, 4.3f / _durScale, 0);
        _toScale = new Vector3(3.1f / _durScale, 3.1f / _durScale, 0);


		// Only the scale endpoints change here; the random durations stay.
		if(gameObject.name == "RemoveAdsBtn"){

			_fromScale = new Vector3 (0.9f,0.9f,1.0f); _toScale = new Vector3 (1.1f,1.1f,1.0f);
		}

		if(gameObject.name == "_iconRwewardAfterDie")
		{		
			_durRotate = Random.Range(1f,2f);

			_durScale = Random.Range(0.9f,2.0f);
		
			_fromScale =  new Vector3 (1f,1f,1f); _toScale = new Vector3 (0.8f,0.8f,0.8f);

			_fromRotate = new Vector3 (0,0,-10); _toRotate = new Vector3 (0,0,10);

		}


		_trGO_animation = transform;


		if(_isAnimScale)
		{
			StartCoroutine (_animtionScale ());
		}
		if(_isAnimRotate)
		{
			StartCoroutine (_animtionRotate ());
		}
	}

	void Update ()
	{

	}

	IEnumerator _animtionScale()
	{
		float _currentTime = 0;

		// The last step can push t past 1, but Vector3.Lerp clamps it, so the pass ends exactly at
		// _toScale.
		while (_currentTime < _durScale)
		{
			_currentTime += Time.deltaTime;

			float _t = _currentTime / _durScale;

			_trGO_animation.localScale = Vector3.Lerp (_fromScale, _toScale, _t);

			yield return null;
		}

		 // Reset to the full duration so the return pass starts from t = 1.
		 _currentTime = _durScale;

		while (_currentTime > 0)
		{
			_currentTime -= Time.deltaTime;

			float _t = _currentTime / _durScale;

			_trGO_animation.localScale = Vector3.Lerp (_fromScale, _toScale, _t);

			yield return null;
		}

		// Restarts the cycle, so it runs until coroutines are stopped or the object is disabled.
		StartCoroutine (_animtionScale());

		yield return null;
	}

	IEnumerator _animtionRotate()
	{
		float _currentTime = 0;

		while (_currentTime < _durRotate)
		{
			_currentTime += Time.deltaTime;

			float _t = _currentTime / _durRotate;

			_trGO_animation.localRotation = Quaternion.Euler( Vector3.Lerp (_fromRotate, _toRotate, _t) );

			yield return null;
		}

		_currentTime = _durRotate;

		while (_currentTime > 0)
		{
			_currentTime -= Time.deltaTime;

			float _t = _currentTime / _durRotate;

			_trGO_animation.localRotation = Quaternion.Euler( Vector3.Lerp (_fromRotate, _toRotate, _t) );

			yield return null;
		}

		StartCoroutine (_animtionRotate());

		yield return null;
	}
}
