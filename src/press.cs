using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards any pointer-down on this object to the current level's click handler.
/// </summary>
public class press : MonoBehaviour, IPointerDownHandler {
	core_panel _cPanel;

	// Use this for initialization
	void Start () {
		_cPanel = GameObject.Find ("Canvas").GetComponent<core_panel> ();	
	}
	
	// Update is called once per frame
	void Update () {}

    protected void OnPress(bool isPressed)
    {
        
    }

	public void OnPointerDown (PointerEventData eventData){
		_cPanel._click ();
	}
}
