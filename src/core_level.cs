/*
 * Runs one rhythm level. It reads a text note list and a map string from Resources, builds a path
 * of ground tiles that turns between the x and z axes, and moves the player along it in time with
 * the level music. Init must run first: it clears the old tiles, calls _parseMidi to fill
 * _wayNotes, then calls _generateClone, which lays one tile per map character and stores each
 * tile's effect code in _stateEffects beside its transform in _groundEffects. During play, Update
 * advances a pause-aware game clock and moves the player, and _click starts a new movement segment
 * and applies the effect of the tile underfoot. FixedUpdate starts _getStateUpdate on every
 * physics step to track progress, autoplay in robot mode, animate the tiles ahead and end the run.
 * A tile's index is found as the sum of the player's rounded x and z, since each tile sits one
 * unit further along one of the two axes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
public class core_level : MonoBehaviour {
    public AudioClip _clipLevel, _clipClick;
    public AudioSource _player;
    public Transform _cam, _clonePlane, _parentClones, _parentSecondObj;
    public Transform[] _secondObj;
    /// <summary>
    /// Effect code per tile, filled by _generateClone: 0 for '.', 1 for '!', 3 for 'M', 4 for 'J',
    /// 5 for 'S' and 9 for 'E'. The same index in _groundEffects holds that tile's transform.
    /// </summary>
    public int[] _stateEffects;
    public Transform[] _groundEffects;
    public GameObject _user;
    Transform _userTrans;
    /// <summary>
    /// Scene key: it names the note file under midi/ and, after the prefix state_ground, the map
    /// under maps/.
    /// </summary>
    public string _adressParse;
    [HideInInspector]
    public bool _isClick = true, _side = true;
    int BPMtrack;
    int clock_in_frame;
    /// <summary>
    /// Seconds per note tick, set by clock_to_ms_ratio from the header values.
    /// </summary>
    float ratio;
    List<GameObject> _planemas;
    /// <summary>
    /// Notes in file order, each with its start tick, start time in seconds and duration. Update
    /// steps through them and _generateClone matches them to tiles.
    /// </summary>
    public List<staff> _wayNotes = new List<staff>();
    bool PlayNow, _firstStart = true;

    public bool _FirstClick = true;
    /// <summary>
    /// _delta is the game time of the first click. Update subtracts it so that note start times
    /// count from the moment the music starts.
    /// </summary>
    float _delta, _deltaStep;
    public float _timeStep;
    /// <summary>
    /// _lenghtForward is the length in units of one movement segment started by _click.
    /// </summary>
    int _step = 0, _lenghtForward = 128;
    float _deltaTime, _d;
    public bool _inGame;
    public bool _onGround;
    bool _pause = true;
    /// <summary>
    /// A movement segment lerps one coordinate from _UserFrom to _UserTo over _timeMoved seconds,
    /// counted from _currentTimeMoved.
    /// </summary>
    float _UserFrom, _UserTo, _timeMoved;
    public float _currentTimeMoved;
    public bool _setPosCam = true;
    /// <summary>
    /// _TimeInGame is a clock that stops while paused, and _timeInPause holds the total time spent
    /// paused.
    /// </summary>
    float _deltaTimePause, _timeInPause, _TimeInGame;
    /// <summary>
    /// Audio sample position saved by SetPause and restored on resume.
    /// </summary>
    int _samplesPlay = 0;
    float _rotateY = 0;

    public int _progressInt;
    public Text _textProgress;
    public Material _skyBox_level;
    Skybox _skyBox_main;
    public Color _colorScene, _colorTextProgress;
    public float _lightIntesity;
    Light _lightMain;
    public core_panel _cPanel;
    public string _key_bestString;
    public Reward_afterDie _rewardAfterDie;
    /// <summary>
    /// Static, so one value is shared by every instance. _pitchDown reads it to choose between the
    /// reward panel and the end screen.
    /// </summary>
    public static bool _isReward = false;

    public bool _isRobot;
    /// <summary>
    /// In robot mode, the lowest _banda value at which the next automatic click may happen. It is
    /// raised after each click so that a tile is clicked only once.
    /// </summary>
    public int _roboLostPos;
    /// <summary>
    /// Tile index the player was last over while in game.
    /// </summary>
    public int _lostPoint;
    void Awake()
    {
        // Reports the loaded scene's name through AmplitudeManager before Start runs.
        AmplitudeManager.LogMoveToScreen(Application.loadedLevelName);
    }
    public void Start ()
    {
        // Stopping all coroutines first keeps a previous run's Init, jump or tile animations from
        // acting on the restarted level.
        StopAllCoroutines();
        _userTrans = _user.transform;
        for (int i = 0; i < _parentClones.childCount; i++)
        {
            Destroy(_parentClones.GetChild(i).gameObject);
        }
        _cPanel = GameObject.Find("Canvas").GetComponent<core_panel>();
        _progressInt = 0;
        StartCoroutine(Init());
	}

    /// <summary>
    /// Resets the level to its starting state and rebuilds it. The tiles must exist before play,
    /// because _getState and _getStateUpdate index _stateEffects and _groundEffects by tile number.
    /// </summary>
    public IEnumerator Init()
    {
        _wayNotes.Clear();
        GameObject _parenCam = GameObject.Find("camera_parent").gameObject;
        Resources.UnloadUnusedAssets();
        _cPanel._winnerPanel.SetActive(false);
        _userTrans = _user.transform;
        // The player is frozen, without gravity, while old tiles are removed and new ones are
        // built, so it cannot fall in the meantime; physics is turned back on once the level is
        // ready.
        _userTrans.GetComponent<Rigidbody>().isKinematic = true;
        _userTrans.GetComponent<Rigidbody>().useGravity = false;
        _userTrans.localPosition = new Vector3(0, -1, 0);
        _userTrans.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        _userTrans.localScale = new Vector3(.4f, .2f, .4f);
        // Child 0 of camera_parent must carry a Skybox and child 1 a Light.
        _skyBox_main = _parenCam.transform.GetChild(0).GetComponent<Skybox>();
        _lightMain = _parenCam.transform.GetChild(1).GetComponent<Light>();
        _skyBox_main.material = _skyBox_level;
        _lightMain.color = _colorScene;
        _lightMain.intensity = _lightIntesity;
        _textProgress.color = _colorTextProgress;
        _onGround = false;
        _inGame = false;
        _setPosCam = true;
        _isReward = true;
        // The AudioSource is added only on the first Init; later restarts reuse it.
        if (_firstStart)
        {
            gameObject.AddComponent<AudioSource>();
        }
        _firstStart = false;
        _player = gameObject.GetComponent<AudioSource>();
        _samplesPlay = 0;
        _player.Stop();
        _player.clip = _clipLevel;
        _player.playOnAwake = false;
        _player.pitch = 1;
        _player.timeSamples = 0;
        _lostPoint = 0;
        // Tiles are walked from the last child down. Each tile's state_ground is disabled and its
        // rigidbody frozen before Destroy, because Destroy only takes effect at the end of the
        // frame and the tile would otherwise keep working until then.
        for (int _i = _parentClones.childCount - 1; _i >= 0; _i--)
        {
            if (_parentClones.childCount != 0)
            {
                if (_parentClones.GetChild(_i).childCount != 0)
                {
                    _parentClones.GetChild(_i).GetChild(0).GetComponent<state_ground>().enabled = false;
                    if (_parentClones.GetChild(_i).GetChild(0).GetComponent<Rigidbody>() != null)
                    {
                        _parentClones.GetChild(_i).GetChild(0).GetComponent<Rigidbody>().isKinematic = true;
                        _parentClones.GetChild(_i).GetChild(0).GetComponent<Rigidbody>().useGravity = false;
                    }
                }
                Destroy(_parentClones.GetChild(_i).gameObject);
            }
        }
        // Notes must be parsed before tiles are generated, because _generateClone reads the last
        // note's tick and matches notes to tiles.
        yield return StartCoroutine(_parseMidi());
        yield return StartCoroutine(_generateClone());
        _progressInt = 0;
        // One step is an eighth of a beat: at 120 BPM, 60 / 120 / 8 = 0.0625 s.
        _timeStep = 60f / BPMtrack / 8f;
        // A segment covers 128 units in 256 steps, so the player moves one unit, which is one
        // tile, every two steps. At 120 BPM that is 16 s per segment and 0.125 s per tile, the
        // same span as _stepCheck ticks in _generateClone.
        _timeMoved = _timeStep * _lenghtForward * 2;
        _FirstClick = true;
        _step = 0;
        _side = true;
        _userTrans.GetComponent<Rigidbody>().isKinematic = true;
        _userTrans.GetComponent<Rigidbody>().useGravity = false;
        _userTrans.localPosition = new Vector3(0, -1, 0);
        _userTrans.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        _userTrans.localScale = new Vector3(.4f, .2f, .4f);
        _userTrans.GetComponent<Rigidbody>().isKinematic = false;
        _userTrans.GetComponent<Rigidbody>().useGravity = true;
        _cPanel.setPause(false);
        _deltaTimePause = 0;
        _timeInPause = 0;
        _samplesPlay = 0;
        _pause = false;
        _setVol();
        if (_isRobot)
            _roboLostPos = 0;
        yield return new WaitForSeconds(.2f);
        state_ground._isDonePlay = false;
        yield return null;
    }

    void Update ()
    {
        _textProgress.text = _progressInt.ToString() + "%";
        // While paused, _timeInPause grows and _TimeInGame stays fixed; on resume the clock
        // continues from that value. Example: paused at game time 10 when Time.time is 10 and
        // resumed at Time.time 13, _timeInPause is 3, so _TimeInGame resumes at 13 - 3 = 10.
        if (_pause)
        {
            _timeInPause = Time.time - _TimeInGame;
        }
        else
            _TimeInGame = Time.time-_timeInPause;
        if (!_FirstClick && !_pause)
        {
            // At most one note is used per frame. Once the time since the first click reaches the
            // current note's start, the click sound plays and _step moves on.
            if (_step < _wayNotes.Count && _TimeInGame - _delta >= _wayNotes[_step].start_time)
            {
                // _deltaTime is the gap to the next note, or 0 at the last note, and _d is the
                // game time at which that gap ends.
                _deltaTime = _wayNotes[Mathf.Min(_step + 1, _wayNotes.Count - 1)].start_time - _wayNotes[_step].start_time;
                _d = _TimeInGame + _deltaTime;
                if(_isClick)
                Play();
                _step++;
            }
            if (_onGround)
                SetPositionUser();
            // _pitchDown clears _inGame before its first yield, so this check starts it only once
            // per fall.
            if (_userTrans.localPosition.y < -4 && _inGame)
            {
                Debug.Log("PITCH DOWN NOW!");
                StartCoroutine(_pitchDown());
            }
        }
        if (_setPosCam)
            SetPositionCam();
	}

    /// <summary>
    /// Lays one tile per character of the map text. Each tile is placed at height -2, one unit past
    /// the previous tile (_pos): along x when _rndSide is true, otherwise along z. '!' and 'E'
    /// tiles switch the axis for the tiles that follow them.
    /// </summary>
    IEnumerator _generateClone()
    {
        bool _rndSide = false;
        TextAsset _readtext = Resources.Load("maps/state_ground" +
            _adressParse, typeof(TextAsset)) as TextAsset;
        var readtext = _readtext.text;
        // Ticks per tile, a quarter of exg.cif. For example, cif 960 gives 240, so a note at tick
        // 720 falls on tile 3.
        int _stepCheck = exg.cif / 4;
        int _stepMidiList = 0;
        int lenghtOfGround;
        // Number of tiles up to the last note, written to the log. A last note at tick 720 with
        // 240 ticks per tile gives 4.
        if (_wayNotes[_wayNotes.Count - 1]._startTicks % _stepCheck == 0)
            lenghtOfGround = (_wayNotes[_wayNotes.Count - 1]._startTicks / _stepCheck) + 1;
        else
            lenghtOfGround = (_wayNotes[_wayNotes.Count - 1]._startTicks / _stepCheck);
        Debug.Log(" lenght of ground = " + lenghtOfGround);
        Transform _pos = _clonePlane.transform;
        Transform _posFoSwap = _clonePlane.transform;
        _planemas = new List<GameObject>();
        _stateEffects = new int[readtext.Length];
        _groundEffects = new Transform[readtext.Length];
        for (int i = 0; i < readtext.Length; i++)
        {
            GameObject plane = Object.Instantiate(_clonePlane.gameObject);
            plane.transform.SetParent(_parentClones.gameObject.transform);
            plane.transform.localScale = new Vector3(1, 1, 1);
            // The spring scene uses tiles twice as wide.
            if (_adressParse == "_scene_spring")
                plane.transform.localScale = new Vector3(2, 1, 2);
            Transform paren = plane.transform;
            _groundEffects[i] = plane.transform;
            if (i >= readtext.Length)
                Debug.Log(" i zdec = " + i);
            switch (readtext[i])
            {
                // '.' is a plain tile with effect 0. The checks below look back up to three
                // characters and can override its placement.
                case '.':
                    if (_rndSide)
                        paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                    else
                        paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    _stateEffects[i] = 0;
                    state_ground _state = paren.transform.GetChild(0).GetComponent<state_ground>();
                    if (i > 1 && readtext[i - 1] == 'J')
                    {
                        if (_rndSide)
                            paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                        else
                            paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    }
                    // Tiles right after an 'S' start off the path and get a _posTo on it, so
                    // _getState can slide them in when the 'S' tile is clicked. Example with
                    // _rndSide true and the 'S' tile at (5, -2, 4): the next tile starts at (6,
                    // -2, 2) and moves to (6, -2, 4).
                    if (i > 1 && readtext[i - 1] == 'S')
                    {
                        if (_rndSide)
                        {
                            paren.localPosition = new Vector3(_posFoSwap.localPosition.x + 1, -2, _posFoSwap.localPosition.z - 2);
                            _state._posTo = new Vector3(_posFoSwap.localPosition.x + 1, -2, _posFoSwap.localPosition.z);
                        }
                        else
                        {
                            paren.localPosition = new Vector3(_posFoSwap.localPosition.x - 2, -2, _posFoSwap.localPosition.z + 1);
                            _state._posTo = new Vector3(_posFoSwap.localPosition.x, -2, _posFoSwap.localPosition.z + 1);
                        }
                    }
                    // The second tile after an 'S' starts two units off in both axes and targets a
                    // spot two units along the path.
                    if (i > 2 && readtext[i - 2] == 'S')
                    {
                        if (_rndSide)
                        {
                            paren.localPosition = new Vector3(_posFoSwap.localPosition.x + 2, -2, _posFoSwap.localPosition.z + 2);
                            _state._posTo = new Vector3(_posFoSwap.localPosition.x + 2, -2, _posFoSwap.localPosition.z);
                        }
                        else
                        {
                            paren.localPosition = new Vector3(_posFoSwap.localPosition.x + 2, -2, _posFoSwap.localPosition.z + 2);
                            _state._posTo = new Vector3(_posFoSwap.localPosition.x, -2, _posFoSwap.localPosition.z + 2);
                        }
                    }
                    // The third tile after an 'S' lies back on the path, three units past the 'S'
                    // tile.
                    if (i > 2 && readtext[i - 3] == 'S')
                    {
                        if (_rndSide)
                            paren.localPosition = new Vector3(_posFoSwap.localPosition.x + 3, -2, _posFoSwap.localPosition.z);
                        else
                            paren.localPosition = new Vector3(_posFoSwap.localPosition.x, -2, _posFoSwap.localPosition.z + 3);
                        _pos = paren;
                    }
                    break;
                case '!':
                    // The first tile of the map is pinned to the origin, under the spot where Init
                    // places the player.
                    if (i == 0)
                        paren.localPosition = new Vector3(0, -2, 0);
                    else if (_rndSide)
                        paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                    else
                        paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    _stateEffects[i] = 1;
                    _rndSide = !_rndSide;
                    break;
                case 'S':
                    if (_rndSide)
                        paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                    else
                        paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    _posFoSwap = paren;
                    _stateEffects[i] = 5;
                    break;
                case 'J':
                    if (_rndSide)
                        paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                    else
                        paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    _stateEffects[i] = 4;
                    break;
                case 'M':
                    // 'M' tiles get a random tilt and a _posTo at their own placement;
                    // _getStateUpdate later turns them to a fixed rotation as the player nears
                    // them.
                    state_ground _state2 = paren.transform.GetChild(0).GetComponent<state_ground>();
                    if (_rndSide)
                        paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                    else
                        paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    paren.GetChild(0).localRotation = Quaternion.Euler(new Vector3(Random.Range(-180f, 180f),
                        Random.Range(-180f, 180f), Random.Range(-180f, 180f)));
                    _state2._posTo = new Vector3(paren.localPosition.x, -2, paren.localPosition.z);
                    _stateEffects[i] = 3;
                    break;
                case 'E':
                    if (i == 0)
                        paren.localPosition = new Vector3(0, -2, 0);
                    else if (_rndSide)
                        paren.localPosition = new Vector3(_pos.localPosition.x + 1, -2, _pos.localPosition.z);
                    else
                        paren.localPosition = new Vector3(_pos.localPosition.x, -2, _pos.localPosition.z + 1);
                    _stateEffects[i] = 9;
                    _rndSide = !_rndSide;
                    
                    paren.transform.GetChild(0).GetComponent<state_ground>()._end = true;
                    break;
            }
            // Whatever the character, the next tile is placed from this one.
            _pos = plane.transform;
            // Notes are matched in order: a tile joins _planemas when its first tick equals the
            // next unmatched note's start tick. Only the tile of the last note keeps _end set.
            if (_stepMidiList < _wayNotes.Count && _wayNotes[_stepMidiList]._startTicks == i * _stepCheck)
            {
                plane.transform.GetChild(0).GetComponent<state_ground>()._end = false;
                _planemas.Add(plane);
                _stepMidiList++;
                if (_stepMidiList == _wayNotes.Count)
                    plane.transform.GetChild(0).GetComponent<state_ground>()._end = true;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Starts one _getStateUpdate per physics step, and these coroutines can overlap. This is why
    /// the long-running case there guards itself with a flag.
    /// </summary>
    void FixedUpdate()
    {
        if (_player.isPlaying && _player != null)
        {
            // Progress is the played share of the clip in whole percent: 66150 of 132300 samples
            // gives 50.
            _progressInt = (int)((_player.timeSamples * 100f) / _player.clip.samples);
        }
        // The best score is kept in PlayerPrefs under _key_bestString and is written here only
        // when the key is missing or the new progress is higher.
        if (PlayerPrefs.GetInt(_key_bestString) < _progressInt || !PlayerPrefs.HasKey(_key_bestString))
        {
            PlayerPrefs.SetInt(_key_bestString, _progressInt);
        }
        if (_stateEffects != null && _stateEffects.Length >= 1)
            StartCoroutine(_getStateUpdate());
    }

    void SetPositionCam()
    {
        // The camera follows the player's x and z and keeps its own height.
        _cam.localPosition = new Vector3(_userTrans.localPosition.x, _cam.localPosition.y, _userTrans.localPosition.z);
    }
    void SetRotateCam()
    {
        // Each call turns the camera's first child 0.1 degrees about z, in the direction set by
        // _side.
        if (_side)
            _rotateY += .1f;
        else
            _rotateY -= .1f;
        _cam.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, _rotateY);
    }

    void SetPositionUser()
    {
        // Lerp clamps its factor to 0..1, so the player stops at _UserTo once _timeMoved has
        // passed. Example: from 10 to 138 with _timeMoved 16, four seconds in the position is 10 +
        // 128 × 0.25 = 42.
        float _currentPos = Mathf.Lerp(_UserFrom, _UserTo, (_TimeInGame - _currentTimeMoved) / _timeMoved);
        if (_side)
            _userTrans.localPosition = new Vector3(_currentPos, _userTrans.localPosition.y, _userTrans.localPosition.z);
        else
            _userTrans.localPosition = new Vector3(_userTrans.localPosition.x, _userTrans.localPosition.y, _currentPos);
    }

    /// <summary>
    /// Reads a text note list. The first line holds four space-separated integers copied into exg;
    /// later lines begin with a tick count and carry On or Off events with n=, ch= and v= fields.
    /// </summary>
    IEnumerator _parseMidi()
    {
        TextAsset txtAss = Resources.Load("midi/" + _adressParse, typeof(TextAsset)) as TextAsset;
        string[] txtFile = txtAss.text.Split("\n"[0]);//разбираем файл по строчкам
        string[] head = txtFile[0].Split(" "[0]);
        exg.cif = int.Parse(head[0]);
        exg.delta = int.Parse(head[1]);
        exg.bpm = int.Parse(head[2]);
        BPMtrack = exg.bpm;
        exg.acc = int.Parse(head[3]);
        clock_in_frame = exg.cif;
        clock_to_ms_ratio();
        string txtNumb = @"^\d+\s"; //номер начальной и конечной ноты
        string txtNoteOn = @"(?<=.*)On";     //сама нота
        string txtNoteOff = @"(?<=.*)Off";
        string txtChannel = @"(?<=n=)(\d+)\s";   //номер канала
        string txtTrack = @"(?<=ch=)(\d+)\s";   //номер дорожки
        string txtVelocity = @"(?<=v=)(\d+)";   //интенсивность сигнала
        // Each On line is paired with the first later line on the same n= channel that is either
        // an Off or an On with v=0. Since && binds tighter than ||, the condition reads as (Off
        // and same channel) or (On and same channel and velocity 0).
        for (int j = 0; j < txtFile.Length; j++)
        {
            if (Regex.IsMatch(txtFile[j], txtNoteOn))
            {
                for (int k = j + 1; k < txtFile.Length; k++)
                {
                    if (Regex.IsMatch(txtFile[k], txtNoteOff) &&
                        Regex.Match(txtFile[j], txtChannel).ToString() == Regex.Match(txtFile[k], txtChannel).ToString() ||
                        Regex.IsMatch(txtFile[k], txtNoteOn) &&
                        Regex.Match(txtFile[j], txtChannel).ToString() == Regex.Match(txtFile[k], txtChannel).ToString() &&
                        Regex.Match(txtFile[k], txtVelocity).ToString() == "0")
                    {
                        // The header line is skipped. A note's start and length come from the
                        // leading tick numbers of the paired lines, converted to seconds with
                        // ratio.
                        if(j!=0)
                        _wayNotes.Add(new staff()
                        {
                            _startTicks = int.Parse(Regex.Match(txtFile[j], txtNumb).ToString()),
                            start_time = int.Parse(Regex.Match(txtFile[j], txtNumb).ToString()) * ratio,
                            duration = (int.Parse(Regex.Match(txtFile[k], txtNumb).ToString()) - int.Parse(Regex.Match(txtFile[j], txtNumb).ToString())) * ratio,
                        }); //первая ячейка - время включения ноты
                        // Start ticks that are not multiples of 240 are logged.
                        if(_wayNotes[_wayNotes.Count - 1]._startTicks % 240 != 0)
                        Debug.Log("string error = " + (_wayNotes.Count - 1) + "   samples = " + _wayNotes[_wayNotes.Count - 1]._startTicks);
                        PlayNow = true;
                        break;
                    }
                }
            }
        }
        yield return null;
    }

    public void clock_to_ms_ratio()
    {
        // ratio ends up as seconds per tick, 60 / (cif × bpm). With cif 960 and bpm 120, 960 × 120
        // / 60000 = 1.92 ticks per ms, so 1 / 1.92 / 1000 ≈ 0.00052 s.
        ratio = 1f / (clock_in_frame * exg.bpm / 60000f);
        ratio /= 1000;
    }

    /// <summary>
    /// Each click gets its own temporary object with an AudioSource, removed after the clip's
    /// length, so overlapping clicks do not cut each other off.
    /// </summary>
    void Play()
    {
        GameObject _sound = new GameObject();
        _sound.AddComponent<AudioSource>();
        _sound.GetComponent<AudioSource>().clip = _clipClick;
        _sound.GetComponent<AudioSource>().PlayOneShot(_clipClick);
        Destroy(_sound, _clipClick.length);
    }

    public void _click()
    {
        // Ignored unless a run is active and core_panel._setLevel is set.
        if (_inGame && core_panel._setLevel)
        {
            state_ground._isDonePlay = false;
            _currentTimeMoved = _TimeInGame;
            // The first click only starts the music and sets the clock offset; later clicks apply
            // the effect of the tile under the player.
            if (_FirstClick)
            {
                _delta = _TimeInGame;
                _player.Play();
                core_panel._iRun = true;
                _FirstClick = false;
                if (core_panel._setVibrate)
                    Handheld.Vibrate();
            }
            else
            {
                // StartCoroutine runs _getState up to its first yield at once. On an effect 0 or 1
                // tile, _side has therefore already flipped when the new segment below picks its
                // axis.
                StartCoroutine(_getState());
                if (core_panel._setVibrate)
                    Handheld.Vibrate();
            }
            // Every click starts a fresh segment from the current position, 128 units along the
            // current axis.
            if (_side)
            {
                _UserFrom = _userTrans.localPosition.x;
                _UserTo = _userTrans.localPosition.x + _lenghtForward;
            }
            else
            {
                _UserFrom = _userTrans.localPosition.z;
                _UserTo = _userTrans.localPosition.z + _lenghtForward;
            }
            SetPositionUser();
        }
    }

    /// <summary>
    /// Applies the clicked tile's effect: codes 0 and 1 turn, 4 jumps, and 5 slides the two
    /// following tiles onto the path.
    /// </summary>
    IEnumerator _getState()
    {
        int _moveX = Mathf.RoundToInt(_userTrans.localPosition.x);
        int _moveZ = Mathf.RoundToInt(_userTrans.localPosition.z);
        float _current_ground_Fl = Mathf.Abs(_userTrans.localPosition.x) + Mathf.Abs(_userTrans.localPosition.z);
        int _current_ground = _moveX + _moveZ;
        #region band animation
        // The rounded sum is lowered by one when both coordinates round up. At x = 2.6, z = 2.6
        // the rounded sum is 6, but the true sum 5.2 is below 5.5, so tile 5 is used.
        if (_current_ground_Fl < _current_ground - .5f)
        {
            _current_ground--;
        }
        #endregion
        switch (_stateEffects[_current_ground])
        {
            case 0: _side = !_side; break;
            case 1: _side = !_side; break;
            case 4: StartCoroutine(jump()); break;
            case 5:
                // The two tiles after an 'S' slide one after the other, each over two steps. The
                // square root makes each move fast at first and slow at the end.
                for (int i = 1; i < 3; i++)
                {
                    float _duration = _timeStep * 2;
                    float _t = 0;
                    Vector3 _from = _groundEffects[_current_ground + i].transform.localPosition;
                    Vector3 _to = _groundEffects[_current_ground + i].transform.GetChild(0).GetComponent<state_ground>()._posTo;
                    while (_t < _duration)
                    {
                        _t += Time.deltaTime;
                        float _dur = Mathf.Sqrt(_t / _duration);
                        _groundEffects[_current_ground + i].localPosition = Vector3.Lerp(_from, _to, _dur);
                        yield return null;
                    }
                }
                break;
        }
        yield return null;
    }
    /// <summary>
    /// Records the tile underfoot, clicks for the robot, and acts on the tile four ahead.
    /// </summary>
    IEnumerator _getStateUpdate()
    {
        int _moveX = Mathf.RoundToInt(_userTrans.localPosition.x);
        int _moveZ = Mathf.RoundToInt(_userTrans.localPosition.z);
        int _current_ground = _moveX + _moveZ;
        #region bandAnimation
        // _banda trails the tile index by 0.9 and is used only for the robot's click spacing.
        float _banda = _current_ground - .9f;
        #endregion
        #region check goesql out of ground
        if (_inGame)
        {
            _lostPoint = _current_ground;
        }
        // Indices outside the map fall back to tile 0.
        if (_current_ground <= 0 || _current_ground >= _stateEffects.Length)
        {
            _current_ground = 0;
        }
        #endregion
        // Robot mode freezes the player's rigidbody whenever this holds and clicks on effect 1, 4
        // and 5 tiles. Example: on tile 7, _banda is 6.1 and _roboLostPos becomes 7, so the next
        // click needs tile 8 or later.
        if (_isRobot && _banda >= _roboLostPos)
        {
            _userTrans.GetComponent<Rigidbody>().isKinematic = true;
            _userTrans.GetComponent<Rigidbody>().useGravity = false;
            switch (_stateEffects[_current_ground])
            {
                case 1:
                    _click();
                    _roboLostPos = (int)(_banda + 1);
                    break;
                case 4:
                    _click();
                    _roboLostPos = (int)(_banda + 1);
                    break;
                case 5:
                    _click();
                    _roboLostPos = (int)(_banda + 1);
                    break;

            }
        }
        #region chk step
        // Looks four tiles ahead, or at the current tile when four ahead would pass the end of the
        // map.
        int _s = 4;
        if (_current_ground + _s >= _stateEffects.Length)
        {
            _s = 0;
        }
        #endregion
        switch (_stateEffects[_current_ground + _s])
        {
            #region check if next ground is dowm
            case 2:
                Debug.Log(" ==================== Ground is Down = " + _current_ground);
                break;
            #endregion
            case 3:
                // _isDoneMove is set before the first yield, so coroutines started in later
                // physics steps skip this tile while it is still moving. The move lasts six steps,
                // uses the same square-root easing and ends at rotation (-90, 0, 0).
                if (!_groundEffects[_current_ground + _s].transform.GetChild(0).GetComponent<state_ground>()._isDoneMove)
                {
                    Debug.Log(" ==================== Give me Ground = " + _current_ground);
                    float _duration = _timeStep * 6;
                    float _t = 0;
                    Vector3 _fromPos = _groundEffects[_current_ground + _s].transform.localPosition;
                    Vector3 _toPos = _groundEffects[_current_ground + _s].transform.GetChild(0).GetComponent<state_ground>()._posTo;
                    Vector3 _fromRot = _groundEffects[_current_ground + _s].transform.GetChild(0).transform.localRotation.eulerAngles;
                    Vector3 _toRot = new Vector3(-90, 0, 0);
                    _groundEffects[_current_ground + _s].transform.GetChild(0).GetComponent<state_ground>()._isDoneMove = true;
                    while (_t < _duration)
                    {
                        _t += Time.deltaTime;
                        float _dur = Mathf.Sqrt(_t / _duration);
                        _groundEffects[_current_ground + _s].localPosition = Vector3.Lerp(_fromPos, _toPos, _dur);
                        _groundEffects[_current_ground + _s].GetChild(0).localRotation = Quaternion.Euler(Vector3.Lerp(_fromRot, _toRot, _dur));
                        yield return null;
                    }
                }
                break;
                #region spring jump
            case 4:
                // A jump tile lies four ahead, so the tile after it gets gravity and a
                // non-kinematic rigidbody and falls away.
                _groundEffects[_current_ground + _s + 1].transform.GetChild(0).GetComponent<Rigidbody>().useGravity = true;
                _groundEffects[_current_ground + _s + 1].transform.GetChild(0).GetComponent<Rigidbody>().isKinematic = false;
                break;
                #endregion
            case 9:
                // A check that comes after the run has ended does nothing.
                if (!_inGame)
                    break;
                // Progress of 99 is shown as 100 on reaching the end tile.
                if (_progressInt == 99)
                    _progressInt = 100;
                // The flags are cleared before the wait so that Update stops moving the player and
                // the camera.
                _onGround = false;
                _inGame = false;
                _setPosCam = false;
                yield return new WaitForSeconds(.1f);
                _player.Stop();
                _cPanel._endGame();
                break;
        }
        yield return null;
    }
    /// <summary>
    /// Changes only y, so it runs alongside SetPositionUser, which sets x or z.
    /// </summary>
    IEnumerator jump()
    {
        float _duration = _timeStep * 2;
        float _t = 0;
        float _userPosY = _userTrans.localPosition.y;
        // The player rises 0.5 units over two steps and falls back over two more.
        float _posToY = _userPosY + .5f;
        while (_t < _duration)
        {
            _t += Time.deltaTime;
            float _curPosY = Mathf.Lerp(_userPosY, _posToY, _t / _duration);
            _userTrans.localPosition = new Vector3(_userTrans.localPosition.x, _curPosY, _userTrans.localPosition.z);
            yield return null;
        }
        _t = 0;
        while (_t < _duration)
        {
            _t += Time.deltaTime;
            float _curPosY = Mathf.Lerp(_posToY, _userPosY, _t / _duration);
            _userTrans.localPosition = new Vector3(_userTrans.localPosition.x, _curPosY, _userTrans.localPosition.z);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Pausing saves the sample position and stops the music, and does so only once. Resuming
    /// restores that position and clears _pause, which restarts the game clock in Update.
    /// </summary>
    public void SetPause(bool _a)
    {
        if (_a)
        {
            if (_player != null && !_pause)
            {
                _samplesPlay = _player.timeSamples;
                _player.Stop();
                _pause = true;
            }
        }
        else
        {
            if (_pause)
            {
                _player.timeSamples = _samplesPlay;
                Debug.Log("tutututututuut");
                _pause = false;
            }
        }
    }

    /// <summary>
    /// Copies the volume setting shared through core_panel.
    /// </summary>
    public void _setVol()
    {
        if (_player != null)
        {
            _player.volume = core_panel._MainVolume;
        }
    }
    /// <summary>
    /// Ends the run, then bends the music down in 20 steps of 0.015 s (pitch 0.95, 0.90 and so on
    /// down to 0) before stopping it and opening the reward panel or the end screen.
    /// </summary>
    IEnumerator _pitchDown()
    {
        _inGame = false;
        int _l = 20;
        _onGround = false;
        _setPosCam = false;
        yield return new WaitForSeconds(.1f);
        for (int i = 0; i < _l; i++)
        {
            _player.pitch = 1 - ((float)(i + 1) / _l);
            yield return new WaitForSeconds(.015f);
        }
        _player.Stop();
        if (_isReward)
            _cPanel._openRewardForPlay();
        else
            _cPanel._endGame();
        yield return null;
    }
}
