/*
 * Holds per-card data for the 19-card level carousel: names, PlayerPrefs progress keys, purchase
 * keys and preview clips. Start marks cards from index 6 onward as shop items, and _initialization
 * loads stored progress into the static _progress array. Each frame, Update redraws the progress,
 * lock and remove-ads button for the static _currentScene, which scroll_myNew sets. _setStateCir
 * plays the current card's clip and relabels it, and _loadLevel passes the index on to core_panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class reCenter_cards : MonoBehaviour {
	public static int _currentScene = 0;
	string[] _name = new string[]{"Spring", "Summer", "France", "England", "Germany",
		"Japan", "Autumn", "Winter", "Australia", "Brazil",
		"China", "Egypt", "India", "Italy", "Korea",
		"Mexico", "Russia", "Turkey", "USA"};

	string[] _keysProgress = new string[] {"best_spring", "best_summer", "best_france", "best_england", "best_germany",
		"best_japan", "best_autumn", "best_winter", "best_australia", "best_brazil",
		"best_china", "best_egypt", "best_india", "best_italy", "best_korea",
		"best_mexico", "best_russia", "best_turkey", "best_USA"};

	
	/// <summary>
	/// Thirteen keys cover cards 6 to 18; card i uses entry i - 6, so card 8 maps to Pack_lev_03.
	/// </summary>
	public string[] _PurchaseKeys = new string[] {"Pack_lev_01" ,"Pack_lev_02" ,"Pack_lev_03" ,"Pack_lev_04" ,"Pack_lev_05" ,"Pack_lev_06" ,"Pack_lev_07" ,"Pack_lev_08" ,"Pack_lev_09" ,"Pack_lev_10" ,"Pack_lev_11" ,"Pack_lev_12" ,"Pack_lev_13"};

	/// <summary>
	/// Indexed in step with _keysProgress, one value per card.
	/// </summary>
	public static float[] _progress = new float[19];


	public Sprite[] _cirState = new Sprite[2];
	public Transform[] _cards;
	public Transform _zeroObj;
	public AudioClip[] _clips;
	float _screenWidth;
	bool _isPressBtn;
	public _controlLevel_inAp[] _levelController;
	public Text _sceneName, _progressText;
	float _MousePosX;
	public Image  _progressImage;
	public core_panel _cPanel;
	public AudioSource _player;
	public GameObject _lockObj;
	public Text _txtRemoveADS;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < _levelController.Length; i += 1) {
			_levelController [i].scene_name = _name [i];

			// Cards 0 to 5 stay free.
			int _tmp = 06; // количество уровней доступных без покупок.

			if (i >= _tmp) {
				_levelController [i].scene_name = _name [i];
				_levelController [i].isInShop = true;
				_levelController [i].keyLevel = _PurchaseKeys [i - _tmp];
			}
		}

		StartCoroutine (_initialization ());
	}

	IEnumerator _initialization(){
		Transform _main = GameObject.Find("main").transform.GetChild (0).transform; 

			_player = GetComponent<AudioSource> ();

		for (int i = 0; i < _keysProgress.Length; i++) {
			_progress [i] = PlayerPrefs.GetInt (_keysProgress[i]);
		}

		yield return new WaitForSeconds (0.001f);

		_screenWidth = Screen.width * 0.8f;

		_setStateCir ();
		yield return null;
	}

	void Update () {
		// Stored progress is a percent from 0 to 100 and becomes a fill of 0 to 1; 40 gives 0.4.
		_progressImage.fillAmount = PlayerPrefs.GetInt (_keysProgress [_currentScene]) / 100f;
		//если категория не активирована игроком в магазине
		if (_levelController [_currentScene].isInShop) {
			if (PlayerPrefs.GetInt (_levelController [_currentScene].keyLevel) == 1) {
				_progressText.enabled = true;
				_progressImage.enabled = true;
				_lockObj.SetActive (false);
					// Zero progress shows the localized "Play" key; any other value shows text
					// such as "40%".
					if(PlayerPrefs.GetInt (_keysProgress [_currentScene]) == 0){
						_progressText.GetComponent<ClassLocalization>().KEY = "Play";
						_progressText.GetComponent<ClassLocalization>().HandlerLanguage ();
					}else{
						_progressText.text = PlayerPrefs.GetInt (_keysProgress [_currentScene]) + "%";
					}
					_setTxtOnRemoveADS_btn (true);
			}else{
				_progressText.enabled = false;
				_progressImage.enabled = false;
				_lockObj.SetActive (true);
				_setTxtOnRemoveADS_btn (false);
			}
		}else{
			_progressText.enabled = true;
			_progressImage.enabled = true;
			_lockObj.SetActive (false);
			if(PlayerPrefs.GetInt (_keysProgress [_currentScene]) == 0){
				_progressText.GetComponent<ClassLocalization>().KEY = "Play";
				_progressText.GetComponent<ClassLocalization>().HandlerLanguage ();
			}else{
				_progressText.text = PlayerPrefs.GetInt (_keysProgress [_currentScene]) + "%";
			}
			_setTxtOnRemoveADS_btn (true);
		}
	}

	/// <summary>
	/// For a free or owned card, the remove-ads button is hidden once Pack_NoADS or Pack_Full is
	/// owned, and it is labelled RM. For a locked card it is always shown and labelled BuyLevel.
	/// </summary>
	void _setTxtOnRemoveADS_btn(bool _isBuyLevel){
		if (_isBuyLevel) {
			if (PlayerPrefs.GetInt ("Pack_NoADS") == 1 || PlayerPrefs.GetInt ("Pack_Full") == 1) {
				_txtRemoveADS.transform.parent.gameObject.SetActive (false);
			} else {
				_txtRemoveADS.transform.parent.gameObject.SetActive (true);
			}
			_txtRemoveADS.GetComponent<ClassLocalization>().KEY = "RM";
		} else {
			_txtRemoveADS.transform.parent.gameObject.SetActive (true);
			_txtRemoveADS.GetComponent<ClassLocalization>().KEY = "BuyLevel";
		}

		_txtRemoveADS.GetComponent<ClassLocalization>().HandlerLanguage ();
	}

	public void _setStateCir(){

		// Both branches switch to the current card's clip and play it. When a clip was already
		// playing, the position is first reset to the start.
		if (!_player.isPlaying) {
			
			_player.clip = _clips [_currentScene];
			_player.Play ();
			
			
		} else {
			_player.clip = _clips [_currentScene];
			_player.timeSamples = 0;
			_player.Play ();
		}

		_sceneName.GetComponent<ClassLocalization>().KEY = _name[_currentScene];
		Debug.Log ("LANGUAGE!!!");
		_sceneName.GetComponent<ClassLocalization>().HandlerLanguage();
	}

	public void _loadLevel(){
		_cPanel._whatLevel (_currentScene);
	}
}

/// <summary>
/// Per-card entry; Start fills in its name, shop flag and purchase key.
/// </summary>
[System.Serializable]
public class _controlLevel_inAp{
	public string scene_name;
	public bool isInShop;
	public string keyLevel;
}
