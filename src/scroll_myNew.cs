/*
 * Runs an endlessly wrapping horizontal carousel of level cards. _initialization gathers the card
 * Images, places them one screen width apart and measures the spacing. Each frame, Update moves
 * cards that drift too far from center to the opposite end and picks the card nearest center, or
 * the one chosen by GoToButton. It then writes that index to reCenter_cards._currentScene,
 * refreshes music and label, and eases the panel toward the card when not dragging. StartDrag and
 * EndDrag control dragging and easing speed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

public class scroll_myNew : MonoBehaviour 
{
	public RectTransform panel;
	public Image[] bttn;
	public RectTransform center;
	public Text _numScene;
	public int startButton;
	private float[] distance;
	private float[] distReposition;
	public bool dragging;
	private int bttnDistance;      // Distance between the buttons
	private float bttnDistanceWorld;      // Distance between the buttons
	private int minButtonNum;
	private bool targetNearestButton=true;
	private float LerpSpeed=1.0f;
	private reCenter_cards _rCenter;
	private int _curLevel;
	public bool _isInit;
	private int bttnLenght;

	void Start ()
	{
		StartCoroutine (_initialization());
	}

	IEnumerator _initialization(){
		// Cards are read from a fixed child path. At least two cards are needed, since the spacing
		// is measured between cards 0 and 1.
		_rCenter = transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<reCenter_cards> ();
		Transform _parentImage = transform.GetChild (0).GetChild (0).GetChild (0).GetChild (0);
		bttn = new Image[_parentImage.childCount];
		for (int i = 0; i < bttn.Length; i++) {
			bttn [i] = _parentImage.GetChild (i).GetComponent<Image>();
		}

		yield return new WaitForSeconds (0.01f);
		float _width = Screen.width;
		for (int i = 0; i < bttn.Length; i++) {
			bttn [i].gameObject.transform.localPosition = new Vector3 (i * _width, 0, 0);
			bttn [i].gameObject.transform.localScale = new Vector3 (1.001f, 1.001f, 1.001f);
		}	

		bttnLenght = bttn.Length;
		distance = new float[bttnLenght];
		distReposition = new float[bttnLenght];

		// Get the distance between buttons
		bttnDistance = (int)Mathf.Abs(bttn[1].GetComponent<RectTransform>().anchoredPosition.x - bttn[0].GetComponent<RectTransform>().anchoredPosition.x);
		bttnDistanceWorld =  Mathf.Abs (bttn [1].transform.position.x - bttn [0].transform.position.x);

		print (bttnDistance);
		_isInit = true;
		// startButton counts from 1: a value of 1 puts the panel at x 0, and 3 puts it two
		// spacings left.
		panel.anchoredPosition = new Vector2(((startButton - 1) * -bttnDistance), 0);
		yield return null;
	}

	void Update()
	{
		if (_isInit) {
			for (int i = 0; i < bttn.Length; i++) {
				distReposition [i] = center.GetComponent<RectTransform> ().position.x - bttn [i].GetComponent<RectTransform> ().position.x;
				distance [i] = Mathf.Abs (distReposition [i]);
				// A card more than (n - 2) spacings left of center moves right by n spacings. With
				// 19 cards that means beyond 17 spacings, shifted by 19.
				if (distReposition [i] > bttnDistanceWorld * (bttn.Length - 2)) {

					float curX = bttn [i].GetComponent<RectTransform> ().anchoredPosition.x;
					float curY = bttn [i].GetComponent<RectTransform> ().anchoredPosition.y;

					Vector2 newAnchoredPos = new Vector2 (curX + (bttnLenght * bttnDistance), curY);
					bttn [i].GetComponent<RectTransform> ().anchoredPosition = newAnchoredPos;
				}

				if (distReposition [i] < -bttnDistanceWorld * (bttn.Length - 2)) {

					float curX = bttn [i].GetComponent<RectTransform> ().anchoredPosition.x;
					float curY = bttn [i].GetComponent<RectTransform> ().anchoredPosition.y;

					Vector2 newAnchoredPos = new Vector2 (curX - (bttnLenght * bttnDistance), curY);
					bttn [i].GetComponent<RectTransform> ().anchoredPosition = newAnchoredPos;
				}
			}
			
			if (targetNearestButton) {
				// On a tie the last matching index wins. The label always shows a total of 19, so
				// index 4 reads "5/19".
				float minDistance = Mathf.Min (distance);// Get the min distance

				for (int a = 0; a < bttn.Length; a++) {
					if (minDistance == distance [a]) {
						minButtonNum = a;
						if (_curLevel != minButtonNum) {
							_numScene.text = (a + 1).ToString () + "/19";
							_curLevel = minButtonNum;
							reCenter_cards._currentScene = a;
							_rCenter._setStateCir ();
						}

					}
				}
			} else {
				// After GoToButton, the target stays at minButtonNum whatever the distances are,
				// until StartDrag turns nearest-card tracking back on.
				if (_curLevel != minButtonNum) {
					_numScene.text = (minButtonNum + 1).ToString () + "/19";
					_curLevel = minButtonNum;
					reCenter_cards._currentScene = minButtonNum;
					_rCenter._setStateCir ();
				}
			}

			if (!dragging)
				LerpToBttn (-(bttn [minButtonNum].GetComponent<RectTransform> ().anchoredPosition.x));// It works when dragging == false
		}
	}

	void LerpToBttn(float position)
	{

		// Each frame moves a fraction deltaTime * LerpSpeed of the gap; at 60 fps and speed 1 that
		// is about 1.7%. Once within 10 units the speed rises to 7.5 and stays there until the
		// next drag event.
		float newPos = Mathf.Lerp(panel.anchoredPosition.x, position , Time.deltaTime * LerpSpeed);  // Lerp from the panel current position to the min distance

		if (Mathf.Abs (position - newPos) < 10) {
			LerpSpeed = 7.5f;
		}
		Vector2 newPosition = new Vector2 (newPos, panel.anchoredPosition.y);

		panel.anchoredPosition = newPosition;
	}

	public void StartDrag ()
	{
		LerpSpeed = 0.5f;
		dragging = true;   // It's dragging
		targetNearestButton = true;  // Reset to neareast position
	}

	public void EndDrag ()
	{
		// A high speed after release makes the panel snap quickly onto the chosen card.
		LerpSpeed = 10.0f;
		dragging = false;   // Not dragging
	}


	public void GoToButton(bool _side)    //A Function to go to a target Button  "Bttn1"  "Bttn2"  "Bttn3"
	{
		int buttonNum = minButtonNum;
		if (_side) {// True side on right.
			buttonNum += 1;
		} else {
			buttonNum -= 1;
		}

		// Wraps around: stepping past the last card goes to card 0, and stepping below 0 goes to
		// the last card.
		if (buttonNum >= bttn.Length) {
			buttonNum = 0;
		} else if(buttonNum < 0){
			buttonNum = bttn.Length - 1;
		}

		targetNearestButton = false;
		minButtonNum = buttonNum;
	}


	public void _lostCard(){
		// Jumps instantly, without easing, to the index times the spacing, then publishes the
		// index and restarts the card's music.
		panel.anchoredPosition = new Vector2((minButtonNum * -bttnDistance), 0);
		_curLevel = minButtonNum;
		reCenter_cards._currentScene = minButtonNum;
		_rCenter._setStateCir ();
	}
}
