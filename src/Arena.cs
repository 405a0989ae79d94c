/*
 * Runs the single-player training arena. Start places the player, plays the entry paths, resets
 * the life and power bars, fills a fixed queue of enemy prefabs and schedules the first spawn.
 * Each spawn sends a sphere out from the player, and when that tween ends OnChangeShapeFor turns
 * it into the next queued enemy; when the enemy has finished rising or untwisting, the player
 * switches to AVOIDING. When a player sequence ends, OnPlayerEndSequence advances the integer
 * substate, which chains the intro tweens and circle paths. Every frame, Update turns mouse or
 * touch swipes into the player's playerGesture and orbits the running player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Holoville.HOTween;

public class Arena : MonoBehaviour 
{
	public enum ArenaStates { INIT, INTRO, LOGGING, LOGGED, ENTERING_ROOM, IN_ROOM, TRAINING};
	public enum NetworkSignals { DISCONNECTED, LOGGED_IN, LOGGED_OUT, ENTERED_ROOM };

	public enum EnemyType { TRAINER, SOLDIER, ANIMAL, BOSS };
	/// <summary>
	/// One queue entry, spawned count more times. Because it is a struct, OnSpawn has to write the
	/// decremented copy back into the list.
	/// </summary>
	public struct enemy{
		public GameObject prefab;
		public int count;
		public EnemyType enemyType;
		public enemy(int _count, GameObject _prefab, EnemyType _enemyType)
		{
			count = _count;
			prefab = _prefab;
			enemyType = _enemyType;
		}
	};

	public GUIStyle gameText;
	
	/// <summary>
	/// Start replaces this default with TRAINING, through OnGoToTrainingRoom and OnMakeTrainIntro.
	/// </summary>
	public ArenaStates arenaState = ArenaStates.LOGGING;
	
	public List<enemy> enemies;

	public AudioClip[] sandSfxs;

	public EnergyBar playerLife;
	public EnergyBar playerPower;
	public EnergyBar enemyLife;

	private RomanPlayer _player;
	private Camera_AI _camera;
	
	/// <summary>
	/// Set to 100 by OnMakeTrainIntro and raised by OnGoToNextSubState; only 101 to 103 trigger
	/// steps.
	/// </summary>
	private int substate;

	private Vector2 fingerStartPos = Vector2.zero;
	private float fingerStartTime;
	private bool isSwipe;
	/// <summary>
	/// Touch swipe thresholds: at least 50 pixels of travel and at most half a second.
	/// </summary>
	private float minSwipeDist = 50;
	private float maxSwipeTime = 0.5f;

	/// <summary>
	/// Mouse tracking state; a zero startPos means no press is being tracked.
	/// </summary>
	private Vector3 previousPos = Vector3.zero;
	private Vector3 startPos = Vector3.zero;

	private Tweener trainerTween;
	private string currentMessage = string.Empty;
	/// <summary>
	/// Tweened by name through HOTween in ShowGameMessage and used by OnGUI as the label alpha.
	/// </summary>
	public float currentAlphaText = 0f;

	private AudioSource sandSfx;

	/// <summary>
	/// Static, so the tutorial message appears only on the first Start in the running application,
	/// even if the arena is loaded again.
	/// </summary>
	private static int showedTut = 0;

	// Use this for initialization
	void Start () 
	{
		// Set the variables for proper Cardboard usage
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;				
		sandSfx = GetComponent<AudioSource>();

		// GameObjects
		_camera = Camera.main.GetComponent<Camera_AI>();

		GameObject tempPlayer = GameObject.FindWithTag("Player");
		if (tempPlayer) 
		{
			_player = tempPlayer.GetComponent<RomanPlayer>();
		}
		else
		{
			_player = null;
		}

		// Order matters: the player is first placed at playerPosition and set RUNNING, then the
		// intro sets substate 100 and starts the entry paths.
		OnGoToTrainingRoom();
		OnMakeTrainIntro();
		playerLife.SetValueCurrent(playerLife.valueMax);
		enemyLife.gameObject.SetActive(false);
		playerPower.SetValueCurrent(0);
		playerPower.gameObject.SetActive(false);
		
		generateEnemyList();
		// Zero experience skips the power bar logic, so this call only hides the enemy bar and
		// schedules the first OnSpawn.
		GenerateNextDummy(0);

		if(showedTut == 0){ 
			ShowGameMessage("SWIPE  = attack & avoid");
			showedTut++;
		}
	}

	public void ShowGameMessage(string theMessage)
	{
		currentMessage = theMessage;
		// Fades in over 4 s, holds for 2 s, fades out over 1 s, then clears the text so OnGUI
		// stops drawing it.
		HOTween.To(this, 4, new TweenParms().Prop("currentAlphaText", 1).OnComplete(()=>{
			HOTween.To(this, 1, new TweenParms().Delay(2).Prop("currentAlphaText", 0f).OnComplete(()=>{ currentMessage = string.Empty; }));
		}));
	}



	
	// Game events
	public void generateEnemyList()
	{
		enemies = new List<enemy>();

		enemies.Add(new enemy(2, Resources.Load<GameObject>("Trainers/Dummy1"), EnemyType.TRAINER));
		enemies.Add(new enemy(4, Resources.Load<GameObject>("Trainers/Dummy2"), EnemyType.TRAINER));
		enemies.Add(new enemy(3, Resources.Load<GameObject>("Trainers/Soldier"), EnemyType.SOLDIER));
		enemies.Add(new enemy(2, Resources.Load<GameObject>("Animals/Tiger"), EnemyType.ANIMAL));

	}

	/// <summary>
	/// Runs when the queue is empty and appends 3 to 6 entries (the integer Range max is
	/// exclusive), each with a count of 1 or 2. The same index picks from _list and _types, so the
	/// two arrays must stay aligned.
	/// </summary>
	private void generateRandomEnemyList(){
		
		string[] _list = { "Animals/Tiger",
			"Trainers/Dummy1",
			"Trainers/Dummy2",
			"Trainers/Soldier",
		};

		EnemyType[] _types = { EnemyType.ANIMAL,
			EnemyType.TRAINER,
			EnemyType.TRAINER,
			EnemyType.SOLDIER
		};

		int count = UnityEngine.Random.Range(3,7);
		for (int i = 0; i < count; i++)
		{
			int randomItem = UnityEngine.Random.Range(0, _list.Length);
			enemies.Add(new enemy(UnityEngine.Random.Range(1,3), Resources.Load<GameObject>(_list[randomItem]), _types[randomItem]));
		}
	}

	
	public void GenerateNextDummy(int expPoints)
	{
		// Integer Range, so the next spawn comes after 1 to 5 whole seconds.
		Invoke("OnSpawn", UnityEngine.Random.Range(1,6));
		enemyLife.gameObject.SetActive(false);

		if(expPoints > 0)
		{
			// A bar left full by the last level up is enlarged and emptied first. For example,
			// level 2 with max 10 becomes max 14, current 0.
			if(playerPower.valueCurrent == playerPower.valueMax) {
				playerPower.valueMax += RomanPlayer.level*2;
				playerPower.SetValueCurrent(0);
			}
			
			if(!playerPower.gameObject.activeSelf)
				playerPower.gameObject.SetActive(true);

			// At level 1 any experience fills the bar, so the first reward always levels up.
			if(RomanPlayer.level == 1) {
				playerPower.SetValueCurrent(playerPower.valueMax);
			}
			else 
			{
				playerPower.SetValueCurrent(Mathf.Min(playerPower.valueCurrent + expPoints, playerPower.valueMax));
			}

			// A full bar raises the level. The next reward then enlarges the bar at the check
			// above.
			if(playerPower.valueMax == playerPower.valueCurrent){
				RomanPlayer.level++;
				ShowGameMessage("LEVEL UP!: " + RomanPlayer.level);
				_player.wearProps();
			}
			

			
		}
	}

	/// <summary>
	/// Sets substate to 100, so the first finished player sequence moves it to 101.
	/// </summary>
	private void OnMakeTrainIntro()
	{
		substate = 100;
		if(_player)
		{
			GameObject playerPath = GameObject.Find("playerEnterPath1");
			if(playerPath != null && _player != null) {
				_player.OnEngageSequence(playerPath.transform, RomanPlayer.PlayerStates.WALKING, RomanPlayer.PlayerStates.RUNNING);
			}
			
			GameObject cameraPath = GameObject.Find("cameraEnterPath1");
			if(cameraPath != null && _camera != null) {
				_camera.OnEngageSequence(cameraPath.transform);
			}
		}		

		arenaState = ArenaStates.TRAINING;
	}

	/// <summary>
	/// Handles every touch this frame. A short, fast swipe becomes a unit vector on its dominant
	/// axis; any other release, such as a tap or a slow drag, becomes Vector2.up.
	/// </summary>
	private void UpdateTouchGestures()
	{
		if (Input.touchCount > 0)
		{
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				
				switch (touch.phase)
				{
				case TouchPhase.Began:
					
					isSwipe = true;
					fingerStartTime = Time.time;
					fingerStartPos = touch.position;
					
					break;
				case TouchPhase.Canceled:
					
					// Cancels gesture
					
					isSwipe = false;
					
					break;
				case TouchPhase.Ended:
					
					float gestureTime = Time.time - fingerStartTime;
					float gestureDist = (touch.position - fingerStartPos).magnitude;
	
					if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
					{
						Vector2 direction = touch.position - fingerStartPos;
						Vector2 swipeType = Vector2.zero;
						
						// Ties go to the vertical axis. For example, (120, -40) gives (1, 0), and
						// (30, -90) gives (0, -1).
						if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)){
							swipeType = Vector2.right * Mathf.Sign(direction.x);
						}
						else {
							swipeType = Vector2.up * Mathf.Sign(direction.y);
						}
						
						// Also clears the mouse tracking state.
						previousPos = startPos = Vector3.zero;
						
						if(swipeType != Vector2.zero){
							_player.playerGesture = swipeType;
						}						
					}
					else
					{
						_player.playerGesture = Vector2.up;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// A press stores startPos, and while the button is held previousPos follows the cursor each
	/// frame. On release the direction is measured from the last frame's position, not from the
	/// press point, so only the final frame's movement decides the swipe.
	/// </summary>
	private void UpdateMouseGestures()
	{
		if(startPos == Vector3.zero)
		{
			if(Input.GetMouseButtonDown(0)){
				startPos = previousPos = Input.mousePosition;
			}
		}
		else
		{
			if(Input.GetMouseButtonUp(0))
			{
				Vector3 position = Input.mousePosition;
				Vector3 direction = position - previousPos;
				
				// If the cursor did not move in the last frame, it returns without clearing
				// startPos, so tracking stays active.
				if(direction == Vector3.zero) {
					return;
				}
				
				Vector3 swipeType = Vector2.zero;
				
				if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
					swipeType = Vector2.right * Mathf.Sign(direction.x);
				}
				else
				{				
					swipeType = Vector2.up * Mathf.Sign(direction.y);
				}
				
				previousPos = startPos = Vector3.zero;
				
				if(swipeType != Vector3.zero){
					_player.playerGesture = swipeType;
				}				
			}
			else
			{
				previousPos = Input.mousePosition;
			}
		}
	}

	private void UpdateOnlineRoom()
	{
		
	}

	private void UpdateTrainingRoom()
	{
		// Any other control type reads no input.
		switch(Game.gameControl)
		{
		case Game.GameControlTypes.MOUSE:
			UpdateMouseGestures();
			break;
		case Game.GameControlTypes.TOUCH:
			UpdateTouchGestures();
			break;
		}
		
		switch(_player.GetState())
		{
		case RomanPlayer.PlayerStates.RUNNING:
			// The running player orbits the world origin at 10 degrees per second.
			_player.transform.RotateAround(Vector3.zero, Vector3.up, 10 * Time.deltaTime);
			break;
		case RomanPlayer.PlayerStates.WAITING: break;
		}
	}

	void Update () {
		UpdateTrainingRoom();
	}

	void OnGUI()
	{
		if(currentMessage == string.Empty)
			return;

		// Scales the label size against a 1920x1200 reference. On a 960x600 screen the ratios are
		// 0.5, giving a 60x15 label with its top-left corner at (480, 300).
		float curW = Screen.width;
		float curH = Screen.height;
		float desW = 1920;
		float desH = 1200;
		float ratioX = curW / desW;
		float ratioY = curH / desH;
		
		Rect _lblPosition = new Rect(curW/2, curH/2, 120 * ratioX, 30 * ratioY);
		
		GUI.color = new Color(1f,1f,1f, currentAlphaText);
		GUI.Label(_lblPosition, currentMessage, gameText);
	}

	public static void GP_AuthenticationCallback(bool success)
	{
		Debug.Log("GP_AuthenticationCallback: "+success);
	}

	/// <summary>
	/// Increments before the switch, so the first call after the intro handles 101. At 101 the
	/// player tweens to playerPosition over 2 s and its completion calls this method again for 102,
	/// which starts the circle paths. The end of that sequence arrives through OnPlayerEndSequence
	/// as 103. Higher values do nothing.
	/// </summary>
	public void OnGoToNextSubState()
	{
		substate++;

		switch(arenaState)
		{
		case ArenaStates.TRAINING:

			switch(substate)
			{
			case 101: 
				
				HOTween.To(_player.transform, 2, new TweenParms().Prop("position", GameObject.Find("playerPosition").transform.position).
				           Prop("rotation", GameObject.Find("playerPosition").transform.rotation).OnComplete(OnGoToNextSubState));

				HOTween.To(_camera.transform, 1, new TweenParms().Prop("position", GameObject.Find("cameraPosition").transform.position).
				           Prop("rotation", GameObject.Find("cameraPosition").transform.rotation));
				
				break;
			case 102:
				_player.OnEngageSequence(GameObject.Find("playerCirclePath1").transform, RomanPlayer.PlayerStates.RUNNING, RomanPlayer.PlayerStates.WAITING);
				_camera.OnEngageSequence(GameObject.Find("cameraCirclePath1").transform);
				break;
			case 103:
				Debug.Log ("Set game ready");				
				break;
			}
			break;
		}
	}

	public void OnReceiveNetworkSignal(NetworkSignals signal)
	{
	}

	/// <summary>
	/// parms[0] is the sphere and parms[1] the enemy prefab, as passed by OnSpawn. The sphere sinks
	/// 4 units (relative tween) over 1 s and is then destroyed. The enemy appears at the sphere's x
	/// and z, 12 units below ground, faces a point just in front of the player and rises 12 units.
	/// </summary>
	public void OnChangeShapeFor(TweenEvent e)
	{
		GameObject oldModel = (GameObject)e.parms[0];
		oldModel.GetComponent<Twist>().twist = 0.1f;
		oldModel.GetComponent<Twist>().rotationSpeed = 0.1f;
		HOTween.To(oldModel.transform, 1, new TweenParms().Prop("localPosition", new Vector3(0,-4,0), true).Ease(EaseType.EaseInOutBack).OnComplete(OnDestroyObject, oldModel));

		GameObject newModel = GameObject.Instantiate((GameObject)e.parms[1]) as GameObject;
		newModel.transform.position = new Vector3(oldModel.transform.position.x, 0, oldModel.transform.position.z);
		newModel.transform.LookAt(_player.transform.position + _player.transform.forward);
		newModel.transform.Translate(new Vector3(0, -12, 0));

		Twist modelTwist = newModel.GetComponent<Twist>();
		if(modelTwist) {
			modelTwist.twist = 0.4f;
			HOTween.To(modelTwist, 3, new TweenParms().Prop("twist", 0f).Ease(EaseType.EaseInBack).OnComplete(OnTrainerReady, newModel));
		}

		// Without a Twist, the end of the rise calls TrainerReady; otherwise the 3 s twist tween
		// does. Either way it runs once.
		HOTween.To(newModel.transform, 2.9f, new TweenParms().Prop("position", new Vector3(0,12,0), true).Ease(EaseType.EaseInCirc).OnComplete(()=>{
			if(!modelTwist) {
				TrainerReady(newModel);
			}
		}));
		
		HOTween.To(_camera.transform, 
		           3.1f, 
		           new TweenParms().Prop("localPosition", new Vector3(10.7f, 8.8f, -6.8f)).Prop("localRotation", new Vector3(12.3f, 322.7f, 4.3f)).Ease(EaseType.EaseInOutBounce));
		
		_player.enemies.Add(newModel.transform);
		
		// change enemy state
		newModel.GetComponent<Enemy_AI>().OnChangeEnemyState(Enemy_AI.EnemyStates.AVOIDING);
		// The enemy bar is reset to the new enemy's health but stays hidden until TrainerReady.
		enemyLife.SetValueMax(newModel.GetComponent<Enemy_AI>().maxHealth);
		enemyLife.SetValueCurrent(enemyLife.valueMax);
	}

	/// <summary>
	/// Stops the twist effect, shows the enemy bar and puts the player into AVOIDING.
	/// </summary>
	private void TrainerReady(GameObject trainer)
	{
		Twist modelTwist = trainer.GetComponent<Twist>();
		if(modelTwist) {
			modelTwist.enabled = false;		
		}
		
		enemyLife.gameObject.SetActive(true);
		_player.OnChangeState(RomanPlayer.PlayerStates.AVOIDING);
	}

	public void OnTrainerReady(TweenEvent e)
	{
		TrainerReady((GameObject)e.parms[0]);
	}

	public void OnDestroyObject(TweenEvent e)
	{
		GameObject.DestroyImmediate((GameObject)e.parms[0]);
	}

	/// <summary>
	/// Called through Invoke from GenerateNextDummy.
	/// </summary>
	private void OnSpawn()
	{
		GameObject sphere = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Trainers/Sphere"));
		
		sandSfx.clip = sandSfxs[UnityEngine.Random.Range(0, sandSfxs.Length)];
		sandSfx.Play();

		sphere.transform.position = _player.transform.position;
		sphere.transform.LookAt(Camera.main.transform);
		// Parented to the player, so the later localPosition (0, 0, 6) is measured from the
		// player.
		sphere.transform.parent = _player.transform;
		sphere.GetComponent<Twist>().twist = 0;
		sphere.transform.Translate(new Vector3(0, -1, 0), Space.Self);
		sphere.transform.RotateAround(Vector3.zero, Vector3.up, 23);
		sphere.GetComponent<SinusCurveModifier>().speed = 1;
		
		GameObject model = null;
		
		if(enemies.Count == 0) 
		{
			// Randomize the list
			generateRandomEnemyList();
		}
		
		// A struct copy, written back below unless the entry is used up.
		enemy data = enemies[0];
		model = data.prefab;
		data.count--;
		if(data.count == 0) 
		{
			enemies.RemoveAt(0);
		}
		else {
			enemies[0] = data;
		}
		
		HOTween.To(sphere.transform, 
		           2, 
		           new TweenParms()
		           .Prop("localRotation", Vector3.zero)
		           .Prop("localPosition", new Vector3(0,0,6))
		           .Ease(EaseType.EaseOutSine).OnComplete(OnChangeShapeFor, sphere, model));
		
		// Create attacking type Effects
		GameObject explosionPrefab = (GameObject) GameObject.Instantiate(Resources.Load<GameObject>("Explosions/GroundRockHit"), 
		                                                                 sphere.transform.position,
		                                                                 Quaternion.identity);
		
		// The explosion effect is removed after 6 s.
		GameObject.Destroy(explosionPrefab, 6);
		
		// The player waits from one second after the spawn.
		Invoke("OnStopPlayer", 1);
	}

	private void OnStopPlayer()
	{
		_player.OnChangeState(RomanPlayer.PlayerStates.WAITING);
	}
	

	public void OnGoToTrainingRoom()
	{
		// Falls back to a lookup by name when Start found no object tagged Player.
		if(_player == null){
			_player = GameObject.Find("Player").GetComponent<RomanPlayer>();
		}

		_player.transform.position = GameObject.Find("playerPosition").transform.position;
		_player.transform.rotation = GameObject.Find("playerPosition").transform.rotation;
		_player.OnChangeState(RomanPlayer.PlayerStates.RUNNING);
		arenaState = ArenaStates.TRAINING;
	}

	// On Sequences completion
	public void OnPlayerEndSequence(RomanPlayer.PlayerStates playerState)
	{
		// Only TRAINING reacts. Each finished player sequence advances substate, and that is how
		// the intro steps chain together.
		switch(arenaState)
		{
		case ArenaStates.TRAINING:
			OnGoToNextSubState();
			break;
		}
	}
	
}
