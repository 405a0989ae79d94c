/*
 * Drives a sword-fighting player through a state machine. OnChangeState plays the animation and
 * sound for the state being entered and then stores it, while Update checks the current state
 * every frame to time swings, hit recovery and the running sound. A non-zero playerGesture moves
 * the player from AVOIDING to ATTACKING. OnEngageSequence tweens the player along a chain of child
 * transforms, then switches state and notifies the Arena. OnHit lowers the Arena's life bar, which
 * leads to HIT or DEAD, and DEAD reloads the first scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;


public class RomanPlayer : MonoBehaviour {
	[System.Serializable]
	public enum PlayerStates {
		IDLE, WAITING, WALKING, RUNNING, ATTACKING, HIT, JUMPING, AVOIDING, STOPPING, DEAD
		}
		public int swordDamage = 27;
		public GameObject attackFX;
		public AudioClip[] wooshSfxs;

		public Vector3 playerGesture = Vector3.zero;
		public GameObject[] levelUpProps;
		public List<Transform> enemies;

		Sequence currentSeq;
		Arena _arena;
		[SerializeField]
		PlayerStates playerState;
		/// <summary>
		/// Zero means no swing yet, so the first gesture attacks at once.
		/// </summary>
		float lastSwordAttack = 0;
		public static int level = 1;
		/// <summary>
		/// Makes sure damage lands only once per swing.
		/// </summary>
		bool attackedThisSwing;
		float lastHitTime = 0;
		/// <summary>
		/// OnHit reads this to decide whether an incoming hit is blocked.
		/// </summary>
		string selectedTurnAnimation = "";

		[SerializeField]
		AudioClip[] hitSounds;
		AudioSource sfx, walkSfx, wooshSfx;
		// Use this for initialization
		void Start () {
			walkSfx = GetComponent<AudioSource> ();

			// The two added sources let swing and hit sounds play alongside the walking loop on
			// the existing source.
			wooshSfx = gameObject.AddComponent<AudioSource>();
			wooshSfx.playOnAwake = false;
			wooshSfx.volume = 0.5f;
			wooshSfx.loop = false;

			_arena = GameObject.Find("Arena").GetComponent<Arena>();
			sfx = gameObject.AddComponent<AudioSource>();
			sfx.loop = false;
			sfx.volume = 0.5f;
			sfx.playOnAwake = false;
		
			// The static level survives scene reloads; for example, level 3 gives 27 + 6 = 33
			// damage.
			swordDamage += level * 2;


			if (level>1){
				wearProps();
			}
		}

		public void wearProps(){
			// Enables one prop per level, capped at the array length, so level 5 with three props
			// shows all three.
			int maxProps = levelUpProps.Length - 1;
			for(int i = 0;i < level; i++){
				if (i>maxProps){
					break;
				}
				levelUpProps[i].renderer.enabled = true;
			}


			// The life maximum is 10 per level, and the bar is refilled to it.
			_arena.playerLife.valueMax = 10 * level;
			_arena.playerLife.SetValueCurrent(_arena.playerLife.valueMax);
		}
		
		// Update is called once per frame
		void Update () {
					
			switch (playerState) {
			case PlayerStates.RUNNING : 
				if (!walkSfx.isPlaying){
					walkSfx.Play();
				}
				break;
			case PlayerStates.AVOIDING : 

				if (playerGesture != Vector3.zero){
					// Swings are at least 1.2 seconds apart.
					if ( lastSwordAttack == 0 || (Time.time - lastSwordAttack > 1.2f)) {
						lastSwordAttack = Time.time;
						OnChangeState(PlayerStates.ATTACKING);
					}
				}
				break;
			case PlayerStates.ATTACKING : 

				// A swing lasts 1.2 seconds: damage lands once after 0.5 seconds, and after 1.2
				// seconds the player returns to AVOIDING.
				float deltaAttack = Time.time - lastSwordAttack;
				if (deltaAttack > 1.2f){
					attackedThisSwing = false;
					OnChangeState(PlayerStates.AVOIDING);
				}else if (!attackedThisSwing && deltaAttack > 0.5f){
					attackedThisSwing = true;
					Transform closestEnemy = null;
					// Null entries are skipped, and an enemy 999 or more units away is never
					// chosen.
					float distMin = 999;
					for(int  i = 0; i < enemies.Count;i++){
						Transform tEnemy = enemies[i];
						if (tEnemy == null){
							 continue;
								}

						float dist = Vector3.Distance(transform.position,tEnemy.position);
						if (dist < distMin){
							distMin = dist;
							closestEnemy = tEnemy;
						}
					}

					if (closestEnemy != null){

					if (attackFX != null){
						GameObject fx = (GameObject)GameObject.Instantiate(
							attackFX,
							closestEnemy.position + Vector3.up,
							Quaternion.identity);
						Destroy(fx, 2);
					}

					// When OnGetDamage returns true, the player waits, and Invoke restores RUNNING
					// three seconds later.
					if (	closestEnemy.GetComponent<Enemy_AI>().OnGetDamage(swordDamage)){
								OnChangeState(PlayerStates.WAITING);
							Invoke("YouCanContinueNow", 3f);
							}
				}
				}
				break;

			case PlayerStates.HIT : 
				// HIT lasts as long as the dodge clip, counted from the lastHitTime set on
				// entering HIT.
				if (Time.time - lastHitTime > animation.GetClip("SwordDodgeBackwards").length){
					OnChangeState(PlayerStates.AVOIDING);
				}
				break;

			}
		}

		void YouCanContinueNow(){
			OnChangeState(PlayerStates.RUNNING);
		}

		public void OnChangeState(PlayerStates newState){
			// Re-entering the current state does nothing, so calls made every frame don't restart
			// animations.
			if (newState == playerState) return;
			
			animation.wrapMode = WrapMode.Loop;
			// The walk loop stops only when leaving WALKING or RUNNING.
			if (walkSfx.isPlaying){
				if (playerState == PlayerStates.WALKING || playerState == PlayerStates.RUNNING){
					walkSfx.Stop();
				}
			}

			switch (newState) {
			case PlayerStates.IDLE :
				break;

			case PlayerStates.WAITING :
				

				if (playerState == PlayerStates.RUNNING || playerState == PlayerStates.ATTACKING){
				animation.CrossFade("SwordCombatReady", 0.6f);
				}
					break;

				case PlayerStates.AVOIDING : 
				animation.CrossFade("SwordCombatReady", 0.2f);

				// Resetting lastHitTime here means OnHit ignores damage for 2 seconds after
				// entering AVOIDING, which covers the end of a HIT.
				lastHitTime = Time.time;
					break;
					
			case PlayerStates.WALKING : 
				
				animation.CrossFade("WizardWalk", 0.2f);
				walkSfx.Play();
				break;
			
			case PlayerStates.ATTACKING:

				selectedTurnAnimation = "SwordHighSwordStraightDown";
				attackedThisSwing = false;
				
				// The dominant gesture axis picks the move list; for example, (3, -1) picks the
				// right-side moves, and a tie falls to the vertical lists.
				if (Mathf.Abs(playerGesture.x) > Mathf.Abs(playerGesture.y)){
					if (playerGesture.x > 0){
						string[] moves = new string[]{"SwordParryLowRighjt","SwordParryMidRight","SwordSwingHighRight","SwordSwingLowRight"};
						selectedTurnAnimation = moves[Random.Range(0,moves.Length )];
						
					}else {
						string[] moves = new string[]{"SwordParryLowLeft","SwordParryMidLeft","SwordSwingHightLeft","SwordSwingLowLeft" };
						selectedTurnAnimation = moves[Random.Range(0 ,moves.Length )];
					}
				}else {
					if (playerGesture.y > 0 ){
						string[] moves = new string[]{"SwordThrustHigh","SwordThrustLow","SwordThrustMid","SwordShieldBlockHIghRight","SwordparryLowFront"};
						selectedTurnAnimation = moves[Random.Range(0 ,moves.Length  )];
						
					}else {
						string[] moves = new string[]{"SwordHighSwordStraightDown","SwordShieldBlockHighFront","SwordBlockHighLeft"};
						selectedTurnAnimation = moves[Random.Range( 0,moves.Length  )];
					}

				}
				
				animation.CrossFade(selectedTurnAnimation, 0.21F);
				// Clearing the gesture keeps the same swipe from starting another attack.
				playerGesture = Vector3.zero;

				wooshSfx.clip = wooshSfxs[Random.Range(0, wooshSfxs.Length)];
				wooshSfx.Play();
					break;
			case PlayerStates.RUNNING :
				animation.Play("WizardRun");
				break;
			case PlayerStates.HIT : 
				lastHitTime = Time.time;

				// Hit sounds are optional; an empty array plays nothing.
				if (hitSounds.Length > 0){
					if (hitSounds.Length > 1){
						sfx.clip = hitSounds[Random.Range(0, hitSounds.Length)];
					}else {
						sfx.clip = hitSounds[0];
					}
					sfx.Play();
				}

				animation.CrossFade("SwordDodgeBackwards", .1f);
				break;
			case PlayerStates.DEAD:
				
				animation.wrapMode = WrapMode.Once;
				animation.Play("SwordDying");
				animation.GetClip("SwordDying").wrapMode = WrapMode.Once;
				animation.wrapMode = WrapMode.Once;
				
				// The restart is scheduled 0.1 seconds before the dying clip ends.
				Invoke("GameRestart", animation.GetClip("SwordDying").length - 0.1f);
				break;
			}

			playerState = newState;
		}

		void GameRestart(){
			HZVideoAd.fetch("default");
			HZInterstitialAd.fetch("default");
			_arena.GetComponent<Game>().adShowed = false;

			Application.LoadLevel(0);
		}
		
		public void OnSequenceCompleted(TweenEvent data){
			// parms[0] holds the PlayerStates passed to AppendCallback in OnEngageSequence.
			PlayerStates nextState = (PlayerStates)data.parms[0];

			OnChangeState(nextState );
			Debug.Log("End of the player animation");
			
			if (_arena != null){
				_arena.OnPlayerEndSequence(nextState);
			}
		}
		
		public void OnEngageSequence(Transform tParent, PlayerStates nowState, PlayerStates nextState){
			OnChangeState(nowState);

			// Without a parent, only the state changes; no tween runs and the Arena isn't
			// notified.
			if (tParent == null) return;

			currentSeq = new Sequence(new SequenceParms());
			
			for(int i = 0; i < tParent.childCount; i++){
				Transform tChild = tParent.GetChild(i).transform;
				
				// The first child is an instant start pose; each later leg lasts distance/4
				// seconds (4 units per second), so an 8-unit leg takes 2 seconds.
				if (i == 0){
					transform.position = tChild.position;
					transform.rotation = tChild.rotation;
				}else{
					Transform tPrevious = tParent.GetChild(i -1).transform;
  				currentSeq.Append (HOTween.To(transform,  Vector3.Distance( tPrevious.position, tChild.position)/4f,
					    new TweenParms()
						.Prop("position", tChild.position)
						.Prop("rotation", tChild.rotation)));
				}
			}
			currentSeq.AppendCallback(OnSequenceCompleted, new object[]{nextState});
			
			currentSeq.Play();
		}
		
		public PlayerStates GetState(){
			return playerState;
		}

		public void OnHit(int damage){

			// While a block or parry swing is playing, hits are ignored.
			if (playerState == PlayerStates.DEAD || playerState == PlayerStates.HIT || 
			    animation.IsPlaying(selectedTurnAnimation) && (selectedTurnAnimation.ToLower().Contains("block") ||
			    selectedTurnAnimation.ToLower().Contains("parry"))	){
				return;
			}

			// Hits within 2 seconds of entering HIT or AVOIDING are ignored; life is clamped at
			// zero, and reaching zero kills the player.
			if (Time.time - lastHitTime > 2f){
						// The life bar is shown when the first damage arrives.
						if (!_arena.playerLife.gameObject.activeSelf){
						_arena.playerLife.gameObject.SetActive(true);
						}
						_arena.playerLife.SetValueCurrent(Mathf.Max(0 , _arena.playerLife.valueCurrent-damage));
						if (_arena.playerLife.valueCurrent == 0){
							OnChangeState(PlayerStates.DEAD);
						}else{
							OnChangeState(PlayerStates.HIT);
			}
			
			}
		}
	}
