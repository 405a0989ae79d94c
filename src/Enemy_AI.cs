/*
 * Drives one arena opponent through a timed state machine. Update moves it from AVOIDING to
 * ATTACKING after a second, lands one hit on the player a second into the attack, and returns it
 * to AVOIDING after two seconds; a received hit puts it in DAMAGED for two seconds. OnGetDamage
 * lowers the arena's shared enemy life bar. At zero, the DEAD state plays the death, removes this
 * enemy from the player's list and asks the arena for the next opponent, passing the experience
 * reward. OnChangeEnemyState does each state's entry work and only then stores the new state.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class Enemy_AI : MonoBehaviour {
	public Arena.EnemyType enemyType;
	public GameObject[] levelUpProps;
	
	public int	damage			= 6,
				maxHealth		= 100,
				expPoints		= 6;
	
	[SerializeField] public EnemyAttackModes[]	attackModes;
	
	public RomanPlayer 		_player;
	public GameObject		enemyHitFX;
	public bool 			isAnimated = false;
	
	[SerializeField] EnemyStates	enemyState = EnemyStates.IDLE;
	
	[SerializeField] AudioClip	explosionSound;
	[SerializeField] AudioClip	hitSound;
	[SerializeField] AudioClip	attackSound;

	AudioSource 	sfx;
	
	private float	lastAttack,
					lastDamaged;
	
	private bool	attacked;
	
	private Arena arena;

	static string[] soldierAttackAnims = new string[]{
		"SwordShieldSwordSwingHighLeft",
		"SwordShieldSwordSwingHIghRight",
		"SwordShieldSwordSwingStraightDown",
		"SwordShieldParryHighLeft",
		"SwordShieldParryLowFront",
		"SwordShieldParryLowLeft",
		"SwordShieldParryLowRight",
		"SwordShieldParryMidFront",
		"SwordShieldParryMidLeft",
		"SwordShieldParryMidRight"
	 };
	
	static string[] soldierHitAnims = new string[] {
		"SwordShieldDodgeToLeft",
		"SwordShieldDodgeToRight",
		"SwordShieldDuckBelow",
		"SwordShieldBlockHighFront"
	};
	
	// use this for initialization
	void Start () {
		if(_player == null) {
			GameObject go = GameObject.FindGameObjectWithTag("Player");
			if(go != null) {
				_player = go.GetComponent<RomanPlayer>();
			}
		}
		
		arena = GameObject.Find("Arena").GetComponent<Arena>();
		
		sfx = gameObject.AddComponent<AudioSource>();
		sfx.loop = false;
		sfx.volume = 0.6f;
		sfx.playOnAwake = false;
		
		lastAttack = Time.time - 1f;
		
		// Soldier props appear by player level: level 2 shows the first, level 4 the second, level
		// 6 the third, and above 6 the third prop's object is also activated.
		switch(enemyType) {
			case Arena.EnemyType.SOLDIER: {
				if(RomanPlayer.level > 1)
					levelUpProps[0].renderer.enabled 	= true;
				
				if(RomanPlayer.level > 3)
					levelUpProps[1].renderer.enabled 	= true;
				
				if(RomanPlayer.level > 5)
					levelUpProps[2].renderer.enabled 	= true;
				
				if(RomanPlayer.level > 6)
					levelUpProps[2].gameObject.SetActive(true);
			} break;
		}
		
		// The reward grows with level, so at level 3 the default of 6 becomes 36.
		expPoints += RomanPlayer.level*10;
	}
	
	/// <summary>
	/// Predicate for List.FindIndex that matches the entry holding this enemy's own transform.
	/// </summary>
	bool isTransform(Transform t) { return this.transform == t; }
	
	void DestroyMe() {
		arena.GenerateNextDummy(expPoints);
		Destroy(gameObject);
	}
	
	public void OnChangeEnemyState(EnemyStates newState) {
		switch(newState) {
			case EnemyStates.AVOIDING:
				if(isAnimated)
					animation.CrossFade("Idle",.1f);
				
				lastAttack = Time.time;
				// Clearing lastDamaged reopens OnGetDamage, which ignores hits while it is
				// non-zero.
				lastDamaged = 0;
				break;
			case EnemyStates.ATTACKING:
				lastAttack = Time.time;
				attacked = false;
				
				if(isAnimated) {
					switch(enemyType) {
						case Arena.EnemyType.TRAINER:
						case Arena.EnemyType.ANIMAL:
							animation.CrossFade("Attack",.1f);
							break;
						case Arena.EnemyType.SOLDIER:
							animation.CrossFade(soldierAttackAnims[UnityEngine.Random.Range(0,soldierAttackAnims.Length)],.1f);
							break;
					}
					
					if(attackSound != null) {
						if(sfx.clip != attackSound)
							sfx.clip = attackSound;
						
						sfx.Play();
					}
				}
				break;
			case EnemyStates.DAMAGED:
				if(isAnimated) {
					switch(enemyType) {
						case Arena.EnemyType.TRAINER:
							animation.CrossFade("Hit",.01f);
					        break;
						case Arena.EnemyType.SOLDIER:
							animation.CrossFade(soldierHitAnims[UnityEngine.Random.Range(0,soldierHitAnims.Length)],.1f);
							break;
						case Arena.EnemyType.ANIMAL:
							animation.CrossFade("Die",.1f);
							break;
					}
				}
				if(enemyHitFX != null) {
					Instantiate(enemyHitFX,
								transform.position + new Vector3(UnityEngine.Random.Range(0f,3f), UnityEngine.Random.Range(0,3), UnityEngine.Random.Range(0f,3f)), transform.rotation);
				}
				if(hitSound != null) {
					if(sfx.clip != hitSound)
						sfx.clip = hitSound;
					
					sfx.Play();
				}
				break;
			case EnemyStates.DEAD:
				if(isAnimated) {
					animation.CrossFade("Die",.1f);
					
					// Destruction waits for the Die clip's length so the animation can finish.
					Invoke("DestroyMe", animation.GetClip("Die").length);
				}
				else {
					// Without animation, the enemy sinks 11 units and turns by a random yaw over 3
					// seconds, both relative. It is then destroyed and the next dummy is spawned.
					HOTween.To(transform, 3, 
						new TweenParms()
							.Prop("position", new Vector3(0, -11f, 0), true)
							.Prop("rotation", new Vector3(0, UnityEngine.Random.Range(-90,90), 0), true)
							.Ease(EaseType.EaseInOutElastic)
							.OnComplete(delegate() {
								Destroy(gameObject);
								arena.GenerateNextDummy(expPoints);
						})
					);
				}
				
				Instantiate(Resources.Load<GameObject>("Explosions/EnemyExplosion"), transform.position + new Vector3(0, 0.266707f, 0), transform.rotation);
				if(explosionSound != null) {
					sfx.clip = explosionSound;
					sfx.Play();
				}
				if(_player != null) {
					// FindIndex returns -1 when this enemy is absent, so removal only happens on a
					// match.
					int idx = _player.enemies.FindIndex(isTransform);
					if(idx >= 0) {
						_player.enemies.RemoveAt(idx);
					}
				}
				break;
		}//enemystate switch
		enemyState = newState;
	}
	
	public bool OnGetDamage(int amount) {
		// Hits count only in IDLE or AVOIDING, after the damage cooldown has cleared and while the
		// player lives. Life is clamped at zero, so 10 minus 25 gives 0 and death. Returns true
		// only for the killing hit.
		if(enemyState != EnemyStates.DAMAGED && enemyState != EnemyStates.ATTACKING && enemyState != EnemyStates.DEAD && lastDamaged == 0 && arena.playerLife.valueCurrent > 0) {
			arena.enemyLife.SetValueCurrent(Mathf.Max(0, arena.enemyLife.valueCurrent - amount));
			if(arena.enemyLife.valueCurrent == 0) {
				OnChangeEnemyState(EnemyStates.DEAD);
				return true;
			}
			else {
				lastAttack = Time.time;
				lastDamaged = Time.time;
				
				OnChangeEnemyState(EnemyStates.DAMAGED);
			}
		}
		return false;
	}
	
	// Update is called once per frame
	void Update () {
		switch(enemyState) {
			case EnemyStates.AVOIDING:
				// An enemy with no attack modes never leaves AVOIDING.
				if(attackModes.Length > 0 && Time.time - lastAttack > 1.0f) {
					OnChangeEnemyState(EnemyStates.ATTACKING);
				}
				break;
			case EnemyStates.ATTACKING:
				// Attack
				
				float attackWaitTime = Time.time - lastAttack;
				
				// Within one attack, damage lands once after 1 second, guarded by attacked, and
				// the attack ends after 2 seconds.
				if(attackWaitTime > 2.0f) {
					OnChangeEnemyState(EnemyStates.AVOIDING);
				}
				else if(attackWaitTime > 1.0f && !attacked) {
					attacked = true;
					
					// The player is hurt only when a hit effect prefab is set.
					if(enemyHitFX != null && _player != null) {
						Instantiate(enemyHitFX, _player.transform.position + Vector3.up, _player.transform.rotation);
						_player.OnHit(damage);
					}
				}
				
				break;
			case EnemyStates.DAMAGED:
				// DAMAGED lasts two seconds from the hit; entering AVOIDING then resets
				// lastDamaged.
				if(Time.time - lastDamaged > 2.0f) {
					OnChangeEnemyState(EnemyStates.AVOIDING);
				}
				
				break;
		}
	}
	
	public enum EnemyAttackModes {
		SWORD,
		PUNCH,
		BOW
	}
	
	public enum EnemyStates {
		IDLE,
		AVOIDING,
		ATTACKING,
		DAMAGED,
		DEAD
	}
	
}
