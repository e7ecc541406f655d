// The main scene as its scene file would hold it: the objects the scripts find by name, every
// component on its object and the inspector values the jobs read. Placeholders stand in for the art
// and sound: silent clips (a level's as long as its run), blank sprites and materials.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
	/// <summary>
	/// The order of these names is the level index throughout Build: card_i, preview clip i,
	/// _levelController[i] and _cLevel[i] all belong to Levels[i]. There are nineteen names.
	/// </summary>
	public static readonly string[] Levels = { "Spring", "Summer", "France", "England", "Germany", "Japan", "Autumn", "Winter",
		"Australia", "Brazil", "China", "Egypt", "India", "Italy", "Korea", "Mexico", "Russia", "Turkey", "USA" };
	/// <summary>
	/// Sample rate of every clip that Silent makes, so a clip of s seconds holds s * 44100 samples.
	/// </summary>
	const int Frequency = 44100;

	/// <summary>
	/// Meant to run inside EngineHost.Load, which holds back Awake until Build returns. Every field
	/// set here after AddComponent is therefore already in place when the scripts wake.
	/// </summary>
	public static void Build()
	{
		// Reward_afterDie and state_ground reach core_panel through the object named Canvas, so
		// these components must stay together on it.
		GameObject canvas = Ui("Canvas", null);
		canvas.AddComponent<Canvas>();
		core_panel panel = canvas.AddComponent<core_panel>();
		Shop_new shop = canvas.AddComponent<Shop_new>();
		pauseScript pause = canvas.AddComponent<pauseScript>();
		// The pause script starts with two empty lists rather than null ones.
		pause.listOfAudio = new List<AudioSource>();
		pause.listOfMuteAudio = new List<AudioSource>();
		scroll_myNew scroll = canvas.AddComponent<scroll_myNew>();
		TimeForShowAlert alerts = canvas.AddComponent<TimeForShowAlert>();
		Reward_afterDie reward = canvas.AddComponent<Reward_afterDie>();
		canvas.AddComponent<quitGame>();
		Transform ui = canvas.transform;

		// The carousel: Canvas/menu/scroll/_scrollRect/cards, as scroll_myNew expects.
		GameObject menu = Ui("menu", ui);
		// "scroll" must stay menu's first child, because the center marker below finds it with
		// GetChild(0).
		GameObject scrollRect = Ui("_scrollRect", Ui("scroll", menu.transform).transform);
		reCenter_cards cards = scrollRect.AddComponent<reCenter_cards>();
		scrollRect.AddComponent<AudioSource>();
		// The cast holds because Ui gives every object a RectTransform as its transform.
		scroll.panel = (RectTransform)Ui("cards", scrollRect.transform).transform;
		for (int i = 0; i < Levels.Length; i++)
			Ui("card_" + i, scroll.panel).AddComponent<Image>();
		scroll.center = (RectTransform)Ui("center", menu.transform.GetChild(0)).transform;
		scroll.startButton = 1;
		// Written for nineteen levels; the text is not derived from Levels.
		scroll._numScene = Label("numScene", menu.transform, "1/19");
		// Any key that is not null, even an empty one, adds ClassLocalization. Only a null key
		// leaves a label without it.
		cards._sceneName = Label("sceneName", menu.transform, "", "");
		cards._progressText = Label("progressText", menu.transform, "", "Play");
		cards._progressImage = Ui("progressImage", menu.transform).AddComponent<Image>();
		cards._lockObj = Ui("lock", menu.transform);
		GameObject removeAds = Ui("RemoveAdsBtn", menu.transform);
		removeAds.AddComponent<Image>();
		removeAds.AddComponent<Button>();
		removeAds.AddComponent<animtionPuzzle>()._isAnimScale = true;
		// One Text serves both the cards and the shop, so changes made by either script show on
		// the same label.
		cards._txtRemoveADS = shop._txtRemoveADS = Label("txtRemoveADS", removeAds.transform, "", "RM");
		cards._cPanel = panel;
		cards._levelController = new _controlLevel_inAp[Levels.Length];
		cards._clips = new AudioClip[Levels.Length];
		for (int i = 0; i < Levels.Length; i++)
		{
			cards._levelController[i] = new _controlLevel_inAp();
			// Each preview lasts 10 s, which is 441000 samples at 44100 Hz.
			cards._clips[i] = Silent("preview_" + i, 10f);
		}

		// Built inactive, so GameObject.Find cannot see "tap" or anything else under game until
		// this panel is activated.
		GameObject game = Ui("game", ui, false);
		Ui("tap", game.transform).AddComponent<press>();
		Text progress = Label("progress", game.transform, "0%");

		panel.menuPanel = menu;
		panel._menuPanel = menu.transform;
		panel.gamePanel = game;
		panel.pausePanel = Ui("pause", ui, false);
		panel._sliderVolPause = Ui("sliderPause", panel.pausePanel.transform).AddComponent<Slider>();
		panel._vibratePause = Ui("vibratePause", panel.pausePanel.transform).AddComponent<Image>();
		panel._iconVibratePause = Ui("iconVibratePause", panel.pausePanel.transform).AddComponent<Image>();
		panel._settingsPanel = Ui("settings", ui, false);
		panel._sliderVolSettings = Ui("sliderSettings", panel._settingsPanel.transform).AddComponent<Slider>();
		panel._vibrateSettings = Ui("vibrateSettings", panel._settingsPanel.transform).AddComponent<Image>();
		panel._iconVibrateSettings = Ui("iconVibrateSettings", panel._settingsPanel.transform).AddComponent<Image>();
		// Index 0 holds the sprite named "off" and index 1 the one named "on".
		panel._onOff = new[] { new Sprite { name = "off" }, new Sprite { name = "on" } };
		// The end panel is part of the game screen; the continue-by-video button sits on it.
		panel._winnerPanel = Ui("end", game.transform, false);
		panel._progressEndGame = Label("progressEndGame", panel._winnerPanel.transform, "0%");
		panel._rotateImage = Ui("spinner", panel._winnerPanel.transform).AddComponent<Image>();

		// The continue alert stays active, hidden at scale 0.
		panel._rewardForPlaying = Ui("alert", ui);
		// Hiding by scale rather than SetActive(false) keeps the alert active, so its scripts wake
		// and update. The show command reports it as "(scale 0)".
		panel._rewardForPlaying.transform.localScale = Vector3.zero;
		alertReward alert = panel._rewardForPlaying.AddComponent<alertReward>();
		alert._rewardVideo = reward;
		alert._buttonShowReward = Ui("watch", alert.transform).AddComponent<Image>();
		alert._timerForDie = Label("timer", alert.transform, "00:05");
		GameObject icon = Ui("_iconRwewardAfterDie", alert.transform);
		animtionPuzzle iconAnimation = icon.AddComponent<animtionPuzzle>();
		iconAnimation._isAnimScale = iconAnimation._isAnimRotate = true;

		panel._alertHaventLifes = Ui("noLives", ui, false);
		panel._panelAlertNoVibrate = Ui("noVibrate", ui, false);
		panel._btnRewardVideo = Ui("rewardBtn", panel._winnerPanel.transform);
		panel._btnRewardVideo.AddComponent<Image>();
		panel._rCenter = cards;
		// Each level gets the parent, camera_parent, as its _cam below, and the light is created
		// as the camera's sibling.
		panel._camera = Make("camera", Make("camera_parent", null).transform).transform;
		panel._camera.gameObject.AddComponent<Skybox>();
		Make("light", panel._camera.parent).AddComponent<Light>();

		// The shop: tabs, one item a product key, the wifi alert, restore, the remove-ads marks.
		panel._shopPanel = shop._shopPanel = Ui("shop", ui, false);
		Transform shopUi = shop._shopPanel.transform;
		shop._imageTittle = new[] { Ui("tab0", shopUi).AddComponent<Image>(), Ui("tab1", shopUi).AddComponent<Image>() };
		shop._textTittle = new[] { Label("tabText0", shopUi, "Levels"), Label("tabText1", shopUi, "Packs") };
		shop._spriteTittle = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		shop._colorTittle = new[] { new Color(1, 1, 1), new Color(.5f, .5f, .5f) };
		shop._panels = new[] { Ui("panel0", shopUi), Ui("panel1", shopUi, false) };
		// One item per purchase key; the number of keys comes from Shop_new's own array.
		shop.inapp = new InApp[shop._PurchaseKeys.Length];
		for (int i = 0; i < shop.inapp.Length; i++)
		{
			// The first six keys go to panel1, which starts inactive; the rest go to panel0.
			GameObject item = Ui("item_" + i, shop._panels[i < 6 ? 1 : 0].transform);
			item.AddComponent<Image>();
			item.AddComponent<Button>();
			Transform buy = Ui("btn_buy", item.transform).transform;
			Label("price_inapp", buy, "", "Price");
			Ui("bought", buy, false);
			// The key serves as both the item's id and its description.
			shop.inapp[i] = new InApp { but = item, id = shop._PurchaseKeys[i], discription = shop._PurchaseKeys[i] };
		}
		shop.wifi = Ui("wifi", shopUi, false);
		shop._restoreBtn = Ui("restore", shopUi);
		shop._lockInapp = new[] { Ui("lockNoAds", shopUi) };
		shop.SelectTarget = Shop_new.Markets.AppleAppStore;

		alerts._blockScreen = Ui("block", ui, false);
		Ui("blockSpinner", alerts._blockScreen.transform).AddComponent<rotateLoad>();
		Ui("launch", ui).AddComponent<LaunchScreenControl>();
		GameObject interstitial = Ui("btn_interstitial", ui);
		interstitial.AddComponent<Button>();
		interstitial.AddComponent<button_showInterstitial>();

		// Decorations: reCenter_cards reads main's first child.
		GameObject main = Make("main", null);
		// island must be created before windmill to be main's first child.
		Make("island", main.transform).AddComponent<_animationSecondObj>()._rotate1 = true;
		Make("windmill", main.transform).AddComponent<_animationSecondObj>()._rotate2 = true;

		// The tile template sits out of the way, as a prefab would; its plane lies flat.
		GameObject tile = Make("tile", null);
		tile.transform.localPosition = new Vector3(-1000, -1000, -1000);
		GameObject plane = Make("plane", tile.transform);
		// EngineHost's physics reads scale only, so the tile's box is 1 wide, 0.2 high and 1 deep.
		// A tile at height 0 has its top at 0.1, and the rotation changes nothing there.
		plane.transform.localScale = new Vector3(1, .2f, 1);
		plane.transform.localRotation = Quaternion.Euler(-90, 0, 0);
		plane.AddComponent<state_ground>();
		// Kinematic, so gravity leaves the template and its clones in place while the player's
		// body lands on them.
		plane.AddComponent<Rigidbody>().isKinematic = true;

		panel._cLevel = new core_level[Levels.Length];
		for (int i = 0; i < Levels.Length; i++)
		{
			string lower = Levels[i].ToLower();
			// Every level starts inactive, and its scripts wake only when it is activated.
			GameObject go = Make("level_" + lower, null, false);
			core_level level = panel._cLevel[i] = go.AddComponent<core_level>();
			// Also the suffix of the map path: Spring reads
			// Resources/maps/state_ground_scene_spring.
			level._adressParse = "_scene_" + lower;
			// The last level keeps its capitals (best_USA), while Spring gives best_spring.
			level._key_bestString = "best_" + (i == Levels.Length - 1 ? Levels[i] : lower);
			level._user = Make("user", go.transform);
			// Not kinematic, so the player falls under gravity and can land on tiles.
			level._user.AddComponent<Rigidbody>();
			level._parentClones = Make("tiles", go.transform).transform;
			// All levels share the one tile template.
			level._clonePlane = tile.transform;
			level._cam = panel._camera.parent;
			level._textProgress = progress;
			level._skyBox_level = new Material { name = "sky_" + lower };
			level._colorScene = level._colorTextProgress = new Color(1, 1, 1);
			level._lightIntesity = 1;
			level._cPanel = panel;
			level._rewardAfterDie = reward;
			level._clipClick = Silent("click", .1f);
			// Each level needs its map file under Resources beside the program; without it
			// Resources.Load gives null and the next line throws. A map of 86 characters gives (86
			// - 6) * 0.125 = 10 s, which is 441000 samples.
			TextAsset map = (TextAsset)Resources.Load("maps/state_ground" + level._adressParse, typeof(TextAsset));
			// The run from the first tap to the end trigger, four tiles before the last, at 0.125 s a tile.
			level._clipLevel = Silent("track_" + lower, (map.text.Length - 6) * .125f);
		}
	}

	/// <summary>
	/// The object is parented before SetActive, so activeInHierarchy is judged under its final
	/// parent. A null parent leaves a root object.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active = true, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.SetParent(parent);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Putting RectTransform in the type list makes the object's transform a RectTransform, which
	/// the carousel casts rely on.
	/// </summary>
	static GameObject Ui(string name, Transform parent, bool active = true)
	{
		return Make(name, parent, active, typeof(RectTransform));
	}

	/// <summary>
	/// The given text is set first; a key that is not null then attaches ClassLocalization with
	/// that KEY.
	/// </summary>
	static Text Label(string name, Transform parent, string text = "", string key = null)
	{
		GameObject go = Ui(name, parent);
		Text label = go.AddComponent<Text>();
		label.text = text;
		if (key != null)
			go.AddComponent<ClassLocalization>().KEY = key;
		return label;
	}

	static AudioClip Silent(string name, float seconds)
	{
		// Mono and not streamed. The sample count truncates, so 0.1 s gives 4410 samples.
		return AudioClip.Create(name, (int)(seconds * Frequency), 1, Frequency, false);
	}
}
