/*
 * Swings an object's local rotation back and forth forever. It either tilts X between -105 and -75
 * degrees or turns Y from 0 to 360, keeping the other angles it started with. A coroutine steps
 * the angle in 20 equal parts with a random wait between steps, then reverses direction and starts
 * itself again.
 */
using UnityEngine;
using System.Collections;

public class _animationSecondObj : MonoBehaviour
{

    public bool _start;
    public bool _rotate1;
    public bool _rotate2;

    public bool _movedUp;
    public bool _movedHorizontal;

    private float _rndRotate1;
    private float _rndRotate2;

    private float _rndMovedUp;
    private float __rndMovedHorizontal;

    private Transform _tr;

    private Vector3 _from;
    private Vector3 _to;

    bool side = true;

    void Start()
    {
        _tr = transform;

        // _rndRotate1 is the wait between steps, so one pass lasts 20 times that, from 10 to 400
        // seconds.
        _rndRotate1 = Random.Range(0.5f, 20f);
        _rndRotate2 = Random.Range(0.5f, 20f);

        _rndMovedUp = Random.Range(0.5f, 20f);
        __rndMovedHorizontal = Random.Range(0.5f, 20f);

        _start = true;

        if (_rotate1)
        {
            // Keeps the current Y and Z; only X swings.
            _from = new Vector3(-105f, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
            _to = new Vector3(-75f, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
            StartCoroutine(_r1());
        }
        if (_rotate2)
        {
            // Keeps the current X and Z; only Y turns a full circle.
            _from = new Vector3(transform.localRotation.eulerAngles.x, 0f, transform.localRotation.eulerAngles.z);
            _to = new Vector3(transform.localRotation.eulerAngles.x, 360f, transform.localRotation.eulerAngles.z);
            StartCoroutine(_r1());
        }
    }

    void Update()
    {

    }

    void _rot1(bool _side, float _value)
    {
        if (_side)
        {
            _tr.localRotation = Quaternion.Euler (Vector3.Lerp(_from, _to, _value));
        }
        else
        {
            _tr.localRotation = Quaternion.Euler(Vector3.Lerp(_to, _from, _value));
        }

    }

    void _rot2(bool _side, float _value)
    {
        if (_side)
        {
           _tr.localRotation = Quaternion.Euler(Vector3.Lerp(_from, _to, _value));
        }
        else
        {
            _tr.localRotation = Quaternion.Euler(Vector3.Lerp(_to, _from, _value));
        }
    }

    IEnumerator _r1()
    {
        var _value = 0f;

        for (int i = 1; i <= 20; i++)
        {
            // Reaches 1 at i = 20. At i = 5 it is 0.25, which puts X at -97.5 with _rotate1 or Y
            // at 90 with _rotate2.
            _value = i / 20f;

            if (_rotate1)
            {
                _rot1(side, _value);
            }
            if (_rotate2)
            {
                _rot2(side, _value);
            }
            
            yield return new WaitForSeconds(_rndRotate1);
        }

        // Reverses direction, so the next pass lerps from _to back to _from. This pass then ends,
        // leaving one running coroutine.
        side = !side;

        StartCoroutine(_r1());
        yield return null;
    }
}
