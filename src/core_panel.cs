/*
 * Runs the menu-to-game flow. Picking a card calls _whatLevel, which checks purchase state, turns
 * on the chosen core_level, swaps the panels and animates the camera into game view; homeBtn
 * reverses all of this. It also handles pause, end of level and replay, the static volume and
 * vibration settings kept in PlayerPrefs, and the shop, alert and rewarded-ad panels. Public
 * static flags such as _setLevel, _inSettings and _onMenuPanel are updated here. Start must run
 * before the volume or vibration handlers, because it caches the Canvas, the menu AudioSource and
 * the Shop_new component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using AmazingMethods;

public class core_panel : MonoBehaviour {

	public GameObject menuPanel, pausePanel, gamePanel,
		_settingsPanel, _winnerPanel, _rewardForPlaying, _alertHaventLifes, _shopPanel;
	public Transform _camera, _menuPanel;
	/// <summary>
	/// One entry per carousel card. _whatLevel indexes it with the card index, and Start makes
	/// entry 0 the default current level.
	/// </summary>
	public core_level[] _cLevel = new core_level[19];
	public core_level _currentLvl;
	public Text _textProgress;
	public Image _progressImage;
	public int _curLvl;
	public static bool  _setLevel;
	public static bool _inSettings;
	public static float  _MainVolume = 0.5f;
	public Slider _sliderVolSettings, _sliderVolPause;
	AudioSource _menuASource;
	public Image _vibrateSettings, _vibratePause, _iconVibrateSettings, _iconVibratePause;
	public Sprite[] _onOff;
	/// <summary>
	/// _onMenuPanel starts true and is cleared while the shop or the no-lives alert is open.
	/// </summary>
	public static bool _setVibrate, _iRun, _onMenuPanel = true;
	public Text _progressEndGame;
	public Image _rotateImage;
	public reCenter_cards _rCenter;
	public bool clearPrefs;
	Shop_new _shop;
	public GameObject _btnRewardVideo;
	public GameObject _panelAlertNoVibrate;
	bool _firstStart = true;
	Canvas _mainCanvas;

	void Awake (){
		// Wipes all stored progress, purchases and vibration choice before Start reads any of
		// them.
		if (this.clearPrefs) {
			PlayerPrefs.DeleteAll ();
		}
	}

	void Start () {
		// Reset on every launch; _showReward sets it to 1 before showing a rewarded video.
		PlayerPrefs.SetInt ("stateReward", 0);
		
		if (PlayerPrefs.HasKey ("delTaSec")) {
			_delTaSec = PlayerPrefs.GetInt ("delTaSec");
		} else {
			_delTaSec = 0;
		}
		AMEvents.Ad.CrossClicked += _opnShop;
		_mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		_menuASource = GameObject.Find("_scrollRect").GetComponent<AudioSource> ();
		_currentLvl = _cLevel[0];
		_shop = GetComponent<Shop_new> ();
		_sliderVolSettings.value = _MainVolume;
		_sliderVolPause.value = _MainVolume;

		// A missing key or 0 means off and 1 means on. Any other stored value leaves the static
		// _setVibrate unchanged.
		if (!PlayerPrefs.HasKey ("isVibrate") || PlayerPrefs.GetInt ("isVibrate") == 0) {
			_setVibrate = false;
		} else if (PlayerPrefs.GetInt ("isVibrate") == 1) {
			_setVibrate = true;
		}

		// On iPads both toggles show the off sprite and get a translucent grey tint. From then on,
		// _setVib opens an alert instead of toggling.
		if (SystemInfo.deviceModel.Contains ("iPad")) {
			Debug.Log ("Device: iPad");
			_setVibrate = false;//отключаем поддержку вибрации на iПаде
			if (!_setVibrate) {
				_vibrateSettings.sprite = _onOff [0];
				_vibratePause.sprite = _onOff [0];
				_vibrateSettings.color =  new Color32(120, 120, 120, 180);
				_vibratePause.color =  new Color32(120, 120, 120, 180);
				_iconVibrateSettings.color =  new Color32(120, 120, 120, 180);
				_iconVibratePause.color =  new Color32(120, 120, 120, 180);
			}
		} else if (_setVibrate) {
			_vibrateSettings.sprite = _onOff [1];
			_vibratePause.sprite = _onOff [1];
		} else {
			_vibrateSettings.sprite = _onOff [0];
			_vibratePause.sprite = _onOff [0];
		}


	}
	int _delTaSec;
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate(){
		}
	
	public void _click(){
		_currentLvl._click ();
	}

	/// <summary>
	/// Snaps the camera to a start pose, then moves it in 46 steps and waits 0.01 s on each even
	/// step (23 waits). In game mode x/y rotation rises from 0 to 45 and y rises from 22 by 0.06
	/// per step to 24.76. In menu mode the 80/80 snap is replaced by 45/45 before the first wait,
	/// then falls to 0 while y drops from 26 to 23.24.
	/// </summary>
	IEnumerator _setCameraInGameMod(bool _mod){
		if (_mod) {
			_camera.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, _camera.localRotation.eulerAngles.z));
			_camera.localPosition = new Vector3 (0f, 22f, _camera.localPosition.z);
			_mainCanvas.planeDistance =  1.3f;
		}else{
			_camera.localRotation = Quaternion.Euler (new Vector3 (80f, 80f, _camera.localRotation.eulerAngles.z));
			_camera.localPosition = new Vector3 (0f, 26f, _camera.localPosition.z);
			_mainCanvas.planeDistance =  1f;
		}


		for (int i = 0; i < 46; i += 1) {
			if (_mod) {
				_camera.localRotation = Quaternion.Euler (new Vector3 (i, i, _camera.localRotation.eulerAngles.z));
				_camera.localPosition = new Vector3 (_camera.localPosition.x, _camera.localPosition.y + 0.06f, _camera.localPosition.z);
				
				if (i % 2 == 0) {
					yield return new WaitForSeconds (0.01f);
				}
			}else{
				_camera.localRotation = Quaternion.Euler (new Vector3 (45 - i, 45 - i, _camera.localRotation.eulerAngles.z));
				_camera.localPosition = new Vector3 (_camera.localPosition.x, _camera.localPosition.y - 0.06f, _camera.localPosition.z);
				if (i % 2 == 0) {
					yield return new WaitForSeconds (0.01f);
				}
			}
		}
			
		yield return null;
	}

	/// <summary>
	/// Changes the panel's x scale by 0.05 per step over 20 steps, a total of 1.0. With _open the
	/// scale shrinks, the camera rises 0.2 per step, _setLevel turns true only at the end, and the
	/// scale is forced to 0. Otherwise _setLevel clears first, the scale grows, and it is forced to
	/// 1. Both paths end with setPause(false).
	/// </summary>
	IEnumerator _voidOpenClose(Transform _panel, bool _open){
		float _scaleX = 1.0f;
		float _step = 0.05f;
		if (_open) {
			_step *= -1f;
			_scaleX = 0f;
		} else {
			_setLevel = false;
		}

		for (int i = 0; i < 20; i += 1) {
			_panel.localScale = new Vector3 (_panel.localScale.x + _step, _panel.localScale.y, _panel.localScale.z);
			if (_open) {
				_camera.localPosition = new Vector3 (_camera.localPosition.x, _camera.localPosition.y + 0.2f, _camera.localPosition.z);
			}
			yield return new WaitForSeconds (0.01f);
		}
		if (_open) {
			_setLevel = true;
		}
		setPause (false);
		_panel.localScale = new Vector3 (_scaleX, _panel.localScale.y, _panel.localScale.z);
		yield return null;
	
	}

	public void _loadLevel(){
		// The level object is activated before its Init coroutine starts; that coroutine runs on
		// this component.
		_currentLvl.gameObject.SetActive (true);
		menuPanel.SetActive (false);
		gamePanel.SetActive (true);
		StartCoroutine(_currentLvl.Init ());
		closePanelMenu ();
		_setLevel = true;
	}

	public void _whatLevel(int _l){
		// For a locked level nothing loads, because _isUnlockLevel has already started the
		// purchase. Otherwise the carousel's preview music is stopped first.
		if (_isUnlockLevel (_l)) {
			if (_rCenter._player != null) {
				_rCenter._player.Stop ();
			}
			_currentLvl = _cLevel [_l];
			_loadLevel ();
		} 
	}

	/// <summary>
	/// Free levels always return true. A locked paid level returns false and starts a purchase of the
	/// shop's product with the level's index.
	/// </summary>
	public bool _isUnlockLevel (int _idLevel){
		bool _isAllow = false;

		// isInShop and keyLevel are filled in by reCenter_cards.Start. A shop level counts as
		// owned only when its PlayerPrefs key holds exactly 1.
		if (_rCenter._levelController [_idLevel].isInShop) {
			if (PlayerPrefs.GetInt (_rCenter._levelController [_idLevel].keyLevel) == 1) {
				_isAllow = true;
			} else {
				_shop._buyInApp (_idLevel);
			}
		} else {
			_isAllow = true;
		}
		return _isAllow;
	}

	public void openPanelMenu(){
		StartCoroutine(_voidOpenClose (_menuPanel, false));
	}

	public void closePanelMenu(){
		StartCoroutine(_setCameraInGameMod (true));
	}

	public void setPause(bool _a){
		// Does nothing unless the winner panel is hidden and the current level is active and in
		// game, so calls from focus loss or _voidOpenClose are often ignored.
		if (!_winnerPanel.activeSelf && _currentLvl.gameObject.activeSelf && _currentLvl._inGame ) {
			Debug.Log("Seeeeet pause!!! inGame = " + _currentLvl._inGame);
			_currentLvl.SetPause (_a);
			pausePanel.SetActive (_a);
		}
	}

	void OnApplicationFocus(bool isFocus){
		// Losing focus pauses the level; regaining it does not resume, since the player uses
		// resumeGame.
		if (!isFocus){
			setPause (true);
		}
	}

	public void _opneCloseShop(bool _a){
		_shopPanel.SetActive (_a);
		// _onMenuPanel is always the opposite of the shop's visibility.
		_onMenuPanel = !_a;
	}

	void _opnShop(){
		_opneCloseShop (true);
	}

	public void openSettings(bool _a){
		_inSettings = _a;
		_settingsPanel.SetActive (_a);
		if (_a) {

		} else {
			
		}
	}

	public void _openRewardForPlay(){
		// An x scale of exactly 0 means hidden. The panel is shown at scale one and its
		// alertReward timer starts on that component.
		if (_rewardForPlaying.transform.localScale.x == 0) {
			_rewardForPlaying.transform.localScale = Vector3.one;
			alertReward _alert = _rewardForPlaying.GetComponent<alertReward> ();
			_alert._showReward = false;
			_alert.StartCoroutine (_alert._timerForEnd ());
		}
	}

	public void resumeGame(){
		_currentLvl.SetPause (false);
		_currentLvl._FirstClick = true;
		pausePanel.SetActive (false);
	}

	/// <summary>
	/// Same as resumeGame, but it also restarts the level's Init coroutine.
	/// </summary>
	public void replayGame(){
		_currentLvl.SetPause (false);
		_currentLvl._FirstClick = true;
		StartCoroutine (_currentLvl.Init());
		pausePanel.SetActive (false);
	}

	public void homeBtn(){
		_currentLvl.gameObject.SetActive (false);
		pausePanel.SetActive (false);
		gamePanel.SetActive (false);
		menuPanel.SetActive (true);
		StartCoroutine (_setCameraInGameMod (false));
		// Snaps the carousel back to its current card and restarts that card's preview music.
		GameObject.Find("Canvas").GetComponent<scroll_myNew>()._lostCard ();
	}

	public void _openAlert(bool _a){
		if (_a) {
			_onMenuPanel = false;
			_alertHaventLifes.SetActive (true);
		} else {
			_alertHaventLifes.SetActive (false);
			_onMenuPanel = true;
		}
	}


	public void _endGame(){
		// CancelInvoke comes before Invoke so only one _moved chain runs.
		CancelInvoke ("_moved");
		Invoke ("_moved", 0.001f);
		// For example, a _progressInt of 73 shows as "73%".
		_progressEndGame.text = _currentLvl._progressInt.ToString () + "%";
		_winnerPanel.SetActive (true);
		// Clearing _isDonePlay keeps _moved spinning and lets _replayGame go ahead.
		state_ground._isDonePlay = false;
		_iRun = false;
		if (_setVibrate){
			Handheld.Vibrate ();
		}
	}

	public void _replayGame(){
		// _endGame clears state_ground._isDonePlay and nothing sets it true again, so replay goes
		// ahead from the end panel.
		if (!state_ground._isDonePlay) {
			_currentLvl.Start ();
			_winnerPanel.SetActive (false);
			_currentLvl._setPosCam = true;
			if (_setVibrate){
				Handheld.Vibrate ();
			}
			// An interstitial is requested on every replay from the end panel.
			AMEvents.Ad.Interstitial.Show ();
		}
	}

	/// <summary>
	/// Turns the image 1 degree every 0.05 s, about 20 degrees a second, for as long as _isDonePlay
	/// stays false.
	/// </summary>
	void _moved(){
		Transform _obj = _rotateImage.transform;
		float _r = _obj.localRotation.eulerAngles.z + 1;
		_obj.localRotation = Quaternion.Euler (_obj.localRotation.eulerAngles.x, _obj.localRotation.eulerAngles.y, _r);
		if (!state_ground._isDonePlay) {
			Invoke ("_moved", 0.05f);
		} else {
		}
	}

	public void _setVolume(bool _a){
		// True reads the settings slider and false reads the pause slider. The value is copied to
		// the other slider so both agree, then applied to the menu audio and the current level.
		if (_a) {// True settings Volume
			_MainVolume = _sliderVolSettings.value;
			_sliderVolPause.value = _MainVolume;
		}else{
			_MainVolume = _sliderVolPause.value;
			_sliderVolSettings.value = _MainVolume;
		}
		_menuASource.volume = _MainVolume;
		if (_currentLvl != null) {
			_currentLvl._setVol ();
		}
	}

	public void _setVib(){
		if (SystemInfo.deviceModel.Contains ("iPad")) {
			Debug.Log ("Device: iPad");
			Debug.Log ("Open Alert");
			_closeAlertVibrate (true);
		} else if ((_vibrateSettings.sprite == _onOff [0] || _vibratePause.sprite == _onOff [0])) {
			PlayerPrefs.SetInt ("isVibrate", 1);
			_vibrateSettings.sprite = _onOff [1];
			_vibratePause.sprite = _onOff [1];
			_setVibrate = true;
		} else if ((_vibrateSettings.sprite == _onOff [1] || _vibratePause.sprite == _onOff [1])) {
			PlayerPrefs.SetInt ("isVibrate", 0);
			_vibrateSettings.sprite = _onOff [0];
			_vibratePause.sprite = _onOff [0];
			_setVibrate = false;
		}
	}

	public void _closeAlertVibrate(bool _a){
		_panelAlertNoVibrate.SetActive (_a);
	}

	public void _showReward(){
		// The flag is set before the ad is shown. If no video is ready, the button is dimmed to
		// alpha 50 and stops receiving raycasts; nothing here turns it back on.
		PlayerPrefs.SetInt ("stateReward", 1);
		if (AMEvents.Ad.RewardedVideo.IsReady ()) {
			AMEvents.Ad.RewardedVideo.Show ();
		} else {
			_btnRewardVideo.GetComponent<Image>().color =  new Color32(255, 255, 255, 50);
			_btnRewardVideo.GetComponent<Image>().raycastTarget = false;
		}
	}

}
