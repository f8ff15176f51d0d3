/*
 * Drives one skater: it builds the chosen character model, runs a per-tick action state machine
 * that fires Animator triggers, moves and turns the skater, and attaches the skateboard mesh to
 * hands or feet during tricks. FixedUpdate advances the timers and, for a locally simulated
 * skater, runs Player, Anim, LookAt and the yell check; LateUpdate then places and rotates the
 * root and draws the shadow and steering arrow. Each do* method starts an action the same way:
 * resetStats clears every action counter, one counter is set, and SetAnimationState is called.
 * Anim then watches that counter and the Animator to end the action. A crash switches to a ragdoll
 * through faint, with impact sounds and network counterpart calls for the owning player.
 */
using UnityEngine;
using System.Collections;
using VacuumShaders;

public class Stick : MonoBehaviour
{
	[Header("Assembling")]
	public Transform visualParts;
	public Transform shadow1;
	public Transform arrow;
	public Transform balanceBack;
	public Transform balanceBar;
	public Transform bodyCollider;
	public Transform cap;
    public Transform IKRightHand;
    public Transform IKLeftHand;
	public Quaternion capLocalRotation;
	public Vector3 capLocalPosition;
	public TrailRenderer trail;

	protected SpriteRenderer spriteRendererArrow;
	public Animator animator;
	public GameEngineAnimatedCharacter animatedCharacter;
	public ParticleSystem switchPlayerParticles;
	public Transform ghostFire;

	[Header("Configuration")]
	public Game game;
	public Skateboard skateboard;
	public int KI;
	public bool isSkating;
	[HideInInspector]
	public bool playbackAnimatorWasEnabled;

	public float speed;
	public bool active;
	public bool isWatching;
	public bool isGirl;
	public bool isGhost;
	public bool isSad;
	public bool dontRun;
	public bool dontMove;
	public bool dontWalk;
	public bool rotationFixed;

	public Vector3 pos3d;
	public Vector3 runTo;
	public Vector2 runDir;
	public Vector3 posShadow;
	
	/// <summary>
	/// pos3d is the logical position. runTo is the point the skater walks toward, and runDir is the
	/// normalized XZ direction to it. rot3d is the target yaw and rot3dnow the displayed yaw, which
	/// moves toward rot3d by rot3dspeed per deltaTimeFactor.
	/// </summary>
	public Quaternion rotation;
	public float rot3d;
	public float rot3dnow;
	public float rot3dhead;
	public float rot3dspeed;
	
	public float curSpeed;

	public float lookAtWeight;

	/// <summary>
	/// These ints are action states, and at most one is non-zero after resetStats. Some carry
	/// phases: faint 1 is rising and 2 is falling, push 1 is before the dust and sound and 2 after,
	/// land 1 is a normal landing and 2 a hard one, and trick holds the AnimationState value of the
	/// running trick.
	/// </summary>
	public int run;
	public int faint;
	public int standup;
	public int chearJump;
	public int dance;
	public int trip;
	public int waitMs;
    public int chear;
	public int push;
	public int ollie;
	public int land;
	public int trick;
	public TrickDefinition trickDef;
	public bool goofy;
	public bool boardToFeet;
	public bool boardToHand;
	public float boardToFeetYCorrection;
	public float boardToFeetYCorrectionNow;
	public Vector3 boardRotation;

	public AudioClip[] clipsYell;
	public AudioClip clipPush;

	private float timerLastYell;
	private float timeBeforeAllowYell;

    private float IKstartYpos;

    public PhotonView photonView;

    public float timer;
    public float timerTrick;
    public float life;
    public bool sendNewTrick = false;
    private float timeSinceCollisionSound;
    private float timeSinceBoneSound;
    private bool canRequestTurnChange = false;

    /// <summary>
    /// Member names double as Animator trigger names through ToString. resetTriggers walks the
    /// range from Stand up to, but not including, End, so new trigger states must stay inside that
    /// range.
    /// </summary>
    public enum AnimationState
	{
        Unknown = -99,
        DanceAnimation = -2,
        StandUp = -1,
        None = 0,
		Stand,
		Run,
		Walk,
		Stumble,
		ChearJump,
		SkateStandStable,
		SkateStand,
		SkateAir,
		SkatePush,
		OllieDown,
		OllieUp,
		OllieLand,
		OllieAir,
		Grind,
		TrickNosegrab,
		TrickMethod,
		TrickTailgrab,
		TrickStiffy,
		TrickPopShoveIt,
		TrickKickflip,
		TrickHardflip,
		TrickAirChrist,
		TrickAirChristEnd,
		TrickIndy,
		TrickAirwalk,
		TrickAirwalkEnd,
		TrickRocketAir,
		TrickRocketAirEnd,
		TrickBackflip,
		HardLanding,
		End
	}
	
	/// <summary>
	/// Caches Animator.StringToHash results by state name, so repeated IsAnimationRunning checks do
	/// not rehash strings every tick.
	/// </summary>
	private Hashtable animationHashes = new Hashtable();
	public int colliding;
	public string lastCollision;

	private string gizmo;

	Vector3 scaleArrow;
	public AnimationState animationState;

    private Joypad joypad;

    [Header("Audio Clips")]
    public AudioClip audioClipPain;
    public AudioClip audioClipPaingirl;
    public AudioClip[] clipsImpactBody;
    public AudioClip[] clipsImpactBone;
    public AudioSource audioImpactBody;
    public AudioSource audioImpactBone;

    public GameSynchronizer gameSynchronizer;
	public int skaterIndex;

    /// <summary>
    /// When no "Global" object exists, invalid is set, and every Unity callback below then returns
    /// at once, so the component stays inert.
    /// </summary>
    void Awake()
    {
        animator = GetComponent<Animator>();
		animationState = AnimationState.Unknown;
		spriteRendererArrow = arrow.GetComponent<SpriteRenderer>();

		if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
		{
			photonView = GetComponent<PhotonView>();
		}

        if (GameObject.Find("Global") == null)
        {
            invalid = true;
        }
        else
        {
            gameSynchronizer = Global.global.gameSynchronizer;
            game = Global.global.game;
            joypad = game.joypad;
        }
    }

	void Start()
	{
        if (invalid)
        {
            return;
        }

		// scaleArrow is read from the arrow's local scale here.
		scaleArrow = arrow.transform.localScale;

		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;

        // For a network-instantiated skater, the first instantiation data entry is the character
        // index. Otherwise -1 makes CreateAnimatedCharacter read the stored selection.
        int indexOfCharacter = -1;
        if (photonView != null && photonView.instantiationData != null
            && photonView.instantiationData.Length > 0)
        {
            indexOfCharacter = (int)photonView.instantiationData[0];
        }

        CreateAnimatedCharacter(indexOfCharacter);

        // Each ragdoll part gets its collider enabled and a CollisionForwarder, and continuous
        // dynamic detection is used so fast-moving limbs are less likely to pass through geometry.
        foreach (Rigidbody rb in animatedCharacter.ragdollBodyParts)
        {
            if (rb != null)
            {
                rb.isKinematic = false;
                Collider partCollider = rb.GetComponent<Collider>();
                if (partCollider != null)
                {
                    partCollider.enabled = true;
                    rb.gameObject.AddComponent<CollisionForwarder>();
                }

                rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
        }

        UpdateWatchState();
    }

    /// <summary>
    /// Unlike isPhysics, which tests faint != 0, this only counts positive faint values.
    /// </summary>
    public bool HasCrashed()
    {
        return faint > 0;
    }

	/// <summary>
	/// The owner of the PhotonView watches when the local player does not have the turn. For every
	/// other skater the test is reversed, so the skater is watched while the local player has the
	/// turn.
	/// </summary>
	public void UpdateWatchState(bool switchTurn = false)
	{
		if (photonView != null)
		{
			NetworkPlayer localPlayer = GameEngineSingleton<NetworkManager>.Instance.localPlayer;
			if (localPlayer != null)
			{
				bool localPlayerHasTurn = localPlayer.hasTurn;
				if (localPlayer.id == photonView.ownerId)
				{
					isWatching = !localPlayerHasTurn;
				}
				else
				{
					isWatching = localPlayerHasTurn;
				}
			}
		}
	}

    /// <summary>
    /// Returns the skater to a fresh attempt. runTo is set to the current position so Anim does not
    /// start walking, and canRequestTurnChange is re-armed so the next faint can request one turn
    /// change.
    /// </summary>
    public void Reset(bool enableTrails = true)
	{
		runTo = pos3d;
		life = 0f;
		this.faint = 0;
		playedPain = false;
		animationState = AnimationState.Unknown;

		// With int arguments the upper bound is exclusive, so this gives 2 seconds.
		timeBeforeAllowYell = UnityEngine.Random.Range(2, 3);

		if (animatedCharacter != null)
		{
			animatedCharacter.EnableAnimation();
			ResetCap();
		}

		ResetCollision();
		timeSinceCollisionSound = 0;
		timeSinceBoneSound = 0;

		canRequestTurnChange = true;
		sendNewTrick = true;

		allowTrails = enableTrails;
		trail.gameObject.SetActive(allowTrails);
	}

	/// <summary>
	/// The tutorial always uses the first definition. An index of -1 means the stored
	/// "SelectedAnimatedCharacter" value, and an index outside the list is logged before the
	/// lookup.
	/// </summary>
	public CharacterDefinition GetCharacterDefinition(int index = -1)
	{
		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		if (game.isTutor)
		{
			return gameProfile.characterDefinitions[0];
		}

		if (index == -1)
		{
			index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter");
		}

		if (index < 0 || index >= gameProfile.characterDefinitions.Count)
		{
			Debug.LogError("Trying to set index: " + index);
		}

		return gameProfile.characterDefinitions[index];
	}

	public void SwitchToAnimatedCharacter(int index)
	{
        if (invalid)
        {
            return;
        }

		CreateAnimatedCharacter(index);

		// doStand puts the freshly created character into the Stand trigger, since the new model
		// starts with animationState unchanged.
		doStand();

		switchPlayerParticles.Play();
		if (game != null && gameSynchronizer.isIntroSkipped)
		{
			AudioSource.PlayClipAtPoint(game.audioClipScoreAdded, Vector3.zero);
		}
	}

	public void SwitchToNextAnimatedCharacter()
	{
		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		
		int index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter");
		
		// Steps forward with wraparound until an unlocked definition is found. For example, with 4
		// definitions and a stored index of 3, the next candidate is 0. If only the current one is
		// unlocked, the loop wraps back to it.
		bool done = false;
		while (!done)
		{
			index++;
			if (index >= gameProfile.characterDefinitions.Count)
			{
				index = 0;
			}
			done = gameProfile.characterDefinitions[index].unlocked;
		}
		
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("SelectedAnimatedCharacter", index);

		SwitchToAnimatedCharacter(index);
	}
	
	public void SwitchToPrevAnimatedCharacter()
	{
		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		
		int index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter");
		
		// Mirrors the forward search: when the index goes below 0 it wraps to the last definition.
		bool done = false;
		while (!done)
		{
			index--;
			if (index < 0)
			{
				index = gameProfile.characterDefinitions.Count - 1;
			}
			done = gameProfile.characterDefinitions[index].unlocked;
		}
		
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("SelectedAnimatedCharacter", index);

		SwitchToAnimatedCharacter(index);
	}

	void CreateAnimatedCharacter(int index = -1)
	{
		if (index == -1)
		{
			index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter");
		}

        skaterIndex = index;

		// The cap is re-parented to the root first so that destroying the old character does not
		// destroy the cap holder. Its previous hat child is destroyed instead. Destroy is deferred
		// to the end of the frame, so childCount stays stable while the loop runs.
		cap.parent = transform;
		for(int i = 0; i < cap.childCount; i++)
		{
			GameObject.Destroy (cap.GetChild(i).gameObject);
		}

		if (animatedCharacter != null)
		{
			GameObject.Destroy(animatedCharacter.gameObject);
		}

		// The root Animator is disabled before the new character is instantiated with it. The new
		// character's Animator state is then left to the character component.
		animator.enabled = false;

		animatedCharacter = GetCharacterDefinition(index).prefabAnimatedCharacter.InstantiateCharacter(transform, null, transform.position, transform.rotation, GetComponent<Animator>());

		// Every transform under the skater, including the new model, is moved to the skater's
		// layer, and both mesh renderer kinds stop receiving shadows.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			t.gameObject.layer = gameObject.layer;

			MeshRenderer meshRenderer = t.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				meshRenderer.receiveShadows = false;
			}
			
			SkinnedMeshRenderer skinnedMeshRenderer = t.GetComponent<SkinnedMeshRenderer>();
			if (skinnedMeshRenderer != null)
			{
				skinnedMeshRenderer.receiveShadows = false;
			}
		}

		isGirl = GetCharacterDefinition(index).isGirl;
		{
			// The headwear child is searched under several names in order. When one is found, its
			// head-relative pose is saved, and the object is moved under cap with an identity pose
			// so that ResetCap and LoseCap can move the whole holder.
			Transform tCap = animatedCharacter.bodyHead.transform.Find("Cap");
			if (tCap == null)
			{
				tCap = animatedCharacter.bodyHead.transform.Find("cap");
				if (tCap == null)
				{
					tCap = animatedCharacter.bodyHead.transform.Find("Hat");
					if (tCap == null)
					{
						tCap = animatedCharacter.bodyHead.transform.Find("hat");
						if (tCap == null)
						{
							tCap = animatedCharacter.bodyHead.transform.Find("PoliceHat");
						}
					}
				}
			}
			
			if (tCap != null)
			{
				cap.gameObject.SetActive(true);
				capLocalRotation = tCap.localRotation;
				capLocalPosition = tCap.localPosition;
				tCap.parent = cap;
				tCap.localPosition = Vector3.zero;
				tCap.localRotation = Quaternion.Euler(0, 0, 0);
				ResetCap();
			}
			else
			{
				cap.gameObject.SetActive(false);
			}
			
			// ghostFire follows the new head and is shown only for ghost characters.
			isGhost = GetCharacterDefinition(index).isGhost;
			if (ghostFire != null)
			{
				ghostFire.GetComponent<GhostFire>().ghostHead = animatedCharacter.bodyHead.transform;
				ghostFire.gameObject.SetActive(isGhost);
			}
		}
	}

    public Game globalGame()
	{
		return game;
	}

	public bool isPhysics()
	{
		return faint != 0;
	}

    private bool invalid = false;
    private bool allowTrails = false;
	private bool playedPain;
	
	public void Update()
	{
        if (invalid)
        {
            return;
        }

        // The trail shows only while skating without a crash, moving faster than 2 by either speed
        // reading, and outside playback. ShowTrail changes the active state only when it differs.
        ShowTrail(allowTrails && isSkating && faint == 0 && (skateboard.currentSpeed > 2f || skateboard.lastSpeedXZ > 2f) && !Game.playbackModeActive);

		// These sound cooldowns use real frame time, while the gameplay timers in FixedUpdate use
		// Game.deltaTime.
		timeSinceCollisionSound += Time.deltaTime;
        timeSinceBoneSound += Time.deltaTime;
	}

	void ShowTrail(bool show)
	{
		if (trail.gameObject.GetActive() != show)
		{
			trail.gameObject.SetActive(show);
		}
	}

	public void FixedUpdate()
	{
        if (invalid)
        {
            return;
        }

		if (Game.playbackModeActive)
		{
			return;
		}

		// timer measures time since the last resetStats that reset it. timerTrick measures trick
		// progress, and life measures time since Reset.
		timer += Game.deltaTime;
        life += Game.deltaTime;
        timerTrick += Game.deltaTime;

		// A remote skater in a running match is not simulated here. It only mirrors the skating
		// flag, spins a flipped board, and may yell. Its position and animation come from
		// elsewhere.
		if (gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerRemote
			&& gameSynchronizer.isMatchRunning)
		{
			bool gameOver = GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasFinished
				&& GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.hasFinished;

			this.isSkating = faint == 0 && !gameOver;

			MultiplayerTrick();

			CheckYell();
			return;
		}

		Player();

		Anim();

		LookAt();

		CheckYell();
	}

	void PlayYell()
	{
		audioImpactBody.Stop();
		audioImpactBody.volume = 0.9f;
		audioImpactBody.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		int rndClip = UnityEngine.Random.Range(0, clipsYell.Length);
		audioImpactBody.PlayOneShot(clipsYell[rndClip]);

		// Ints give 2 or 3 seconds, counted from this yell.
		timeBeforeAllowYell = UnityEngine.Random.Range(2, 4);
		timerLastYell = 0f;
	}

	/// <summary>
	/// Outside multiplayer, yelling is always allowed. In multiplayer it is allowed only for the
	/// skater whose player currently has the turn. Any other player state keeps the default of
	/// true.
	/// </summary>
	bool PlayerStateAllowsYell()
	{
		bool allowYell = true;
		if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
		{
			switch (gameSynchronizer.GetPlayerState(photonView))
			{
				case PlayerState.MultiplayerMine:
					allowYell = GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn;
					break;
				
				case PlayerState.MultiplayerRemote:
					allowYell = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null
						&& GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.hasTurn;
					break;
			}
		}
		return allowYell;
	}

	/// <summary>
	/// After the cooldown, each tick has a 1 in 20 chance to test for a yell. The test passes after
	/// 0.2 s in the air while rising faster than 10, or after 0.75 s in the air while falling
	/// gently, between -1.5 and 0. One in ten yells schedules a second yell 0.3 to 0.6 s later.
	/// </summary>
	void CheckYell()
	{
		if (isGirl || isGhost || !isSkating)
		{
			return;
		}

		timerLastYell += Time.deltaTime;
		if (timerLastYell > timeBeforeAllowYell &&
		    skateboard != null &&
		    UnityEngine.Random.Range(0, 20) == 1)
		{
			float velocityY = skateboard.GetVelocityY();

			if ((skateboard.timerInAir > 0.2f && velocityY > 10
			    || (skateboard.timerInAir > 0.75f && velocityY > -1.5f && velocityY < 0f))
				&& PlayerStateAllowsYell())
			{
				PlayYell();

				if (UnityEngine.Random.Range(0, 10) == 1)
				{
					Invoke("PlayYell", UnityEngine.Random.Range(0.3f, 0.6f));
				}
			}
		}
	}
	
	public void LateUpdate()
	{
		if (invalid)
		{
			return;
		}

		if (Game.playbackModeActive)
		{
			return;
		}
		
		Position();
		Rotations();
		DrawShadowsArrows();
	}
	
	/// <summary>
	/// The body collider and root rigidbody follow the active flag every tick.
	/// </summary>
	public void Player()
	{
		SetBodyColliderActive(active);
	}

	public void Position()
	{
		// When a trick that moved the board has been cleared by resetStats, the board is released
		// once the skater lands, crashes, or the trick animation stops. Then the skater returns to
		// the air pose.
		if (boardToFeet || boardToHand)
		{
			if (trick == 0)
			{
				if (!skateboard.inAir || isPhysics() || !IsAnimationRunning(trickDef.animationState))
				{
					EndTrick();

					doSkateAir();
				}
			}
		}
		
		if (isSkating)
		{
			// While skating, the root follows the board deck. The Y correction eases 20% of the
			// remaining gap toward the trick's target each frame.
			pos3d = skateboard.deck.position;
			transform.position = pos3d;
			runTo = pos3d;
			boardToFeetYCorrectionNow = Mathf.Lerp(boardToFeetYCorrectionNow, boardToFeetYCorrection, 0.2f);
			if (boardToHand) 
			{
				Vector3 pos = animatedCharacter.transformRightHand.position;
				// The board is held 0.2 below the right hand and shifted 0.2 along its forward
				// axis, with the direction depending on stance.
				skateboard.mesh.position = pos - skateboard.mesh.up * 0.2f + (!goofy ? -skateboard.mesh.forward * 0.2f : skateboard.mesh.forward * 0.2f);
			} 
			else if (boardToFeet)
			{
				// The board sits at the midpoint between the feet, lowered by 0.09 plus the
				// current Y correction.
				Vector3 pos = Vector3.Lerp(animatedCharacter.transformRightFoot.position, animatedCharacter.transformLeftFoot.position, 0.5f);
				skateboard.mesh.position = pos + skateboard.mesh.up * (-0.09f - boardToFeetYCorrectionNow);
			} 
			else 
			{
				transform.position = pos3d;
			}
		}
		else if (!animatedCharacter.isRagdoll)
		{
			transform.position = pos3d - new Vector3(0f, 0.05f, 0f);
		}
		else
		{
			// During a ragdoll, the logical position follows the pelvis so that a later stand-up
			// starts where the body landed.
			pos3d = animatedCharacter.bodyPelvis.position;
		}
	}

	public void Rotations()
	{
		// Brings rot3dnow within 180 degrees of rot3d so it turns the short way. For example,
		// rot3dnow 350 with rot3d 10 becomes -10. Then rot3dnow moves by at most one step toward
		// rot3d, or snaps to it once the remaining gap is smaller than the step.
		while (Mathf.Abs(rot3dnow - rot3d) > 180f && rot3dnow > 0)
		{
			rot3dnow -= 360;
		}
		while (Mathf.Abs(rot3dnow - rot3d) > 180f && rot3dnow < 0)
		{
			rot3dnow += 360;
		}
		float step = rot3dspeed * Game.deltaTimeFactor;
		if (Mathf.Abs(rot3dnow - rot3d) >= step)
		{
            rot3dnow += ((rot3dnow >= rot3d) ? (-step) : step);
		}
		else
		{
			rot3dnow = rot3d;
		}

		if (isSkating)
		{
			transform.rotation = skateboard.deck.rotation;
			if (boardToHand) 
			{
				skateboard.mesh.rotation = animatedCharacter.transformRightHand.rotation;
				skateboard.mesh.Rotate(!goofy ? 180f : -180f, 0, 0);
			} 
			else if (boardToFeet && boardRotation == Vector3.zero)
			{
				// The mesh is turned 90 degrees about X into the foot frame, blended 10% toward
				// the average foot rotation, then turned back. This only happens for tricks that
				// do not spin the board.
				skateboard.mesh.Rotate(goofy ? 90f : -90f, 0, 0);
				skateboard.mesh.rotation = Quaternion.Lerp(skateboard.mesh.rotation, Quaternion.Lerp(animatedCharacter.transformRightFoot.rotation, animatedCharacter.transformLeftFoot.rotation, 0.5f), 0.1f);
                skateboard.mesh.Rotate(!goofy ? 90f : -90f, 0, 0);
            }
		}
		else if (!animatedCharacter.isRagdoll)
		{
			// The +90 makes the model's forward face runTo. For a target on +X, rot3d is 0, the
			// yaw is 90, and forward points along +X.
			transform.rotation = Quaternion.Euler(0f, rot3dnow + 90f, 0);
		}

		// Before the start, or in the first half second after it, pitch and roll are removed and
		// only yaw is kept.
		if (game.start == 0 || (game.start == 1 && game.life < 0.5f))
		{
			transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
		}
	}

	public void MultiplayerTrick()
	{
		if (trick == 0)
		{
			return;
		}

		if (boardRotation != Vector3.zero)
		{
			AnimFlipTrickBoard();
		}
	}

	/// <summary>
	/// Switching stance mirrors the model along its local Z and the cap along X. ResetCap reapplies
	/// the same X sign from goofy.
	/// </summary>
	public void SwitchGoofy()
	{
		goofy = !goofy;

		animatedCharacter.transform.localScale = new Vector3(
			animatedCharacter.transform.localScale.x, 
			animatedCharacter.transform.localScale.y, 
			-animatedCharacter.transform.localScale.z);
		
		cap.localScale = new Vector3(-cap.localScale.x, cap.localScale.y, cap.localScale.z);
	}

	public void LookAt()
	{
        runTo.y = 0f;
        SetRot3d(new Vector3(runTo.x, 0, runTo.z));
    }

    public void SetRot3d(Vector3 lookAt)
    {
		if (rotationFixed)
		{
			return;
		}

        // -57.29578 is minus degrees per radian. A target on +Z gives atan2 of 90 degrees, so
        // rot3d is -90, and Rotations turns that into a yaw of 0.
        rot3d = -57.29578f * Mathf.Atan2(lookAt.z - pos3d.z, lookAt.x - pos3d.x);
    }

    public void DrawShadowsArrows()
	{
		// The steering arrow is hidden for a remote skater and for the local skater when it is not
		// their turn.
		PlayerState playerState = gameSynchronizer.GetPlayerState(photonView);
		if (playerState == PlayerState.MultiplayerRemote
		    || (playerState == PlayerState.MultiplayerMine
		        && !GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn))
		{
			spriteRendererArrow.enabled = false;
			return;
		}

		if (skateboard == null || skateboard.inAir)
		{
			spriteRendererArrow.enabled = false;
			return;
		}

		// The shadow and visual parts are placed just above the ground under the skater. The
		// shadow object is shown only while the skater is inactive.
		posShadow = pos3d;
        posShadow.y = 0.01f;

		shadow1.gameObject.SetActive(!active);
        visualParts.position = posShadow;

		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		
		spriteRendererArrow.enabled = active;

		if (joypad == null)
		{
			return;
		}

		if (spriteRendererArrow.enabled)
		{
			float rot3dArrow = 0;
			// The arrow points along the left stick, using the same angle mapping as SetRot3d. It
			// is faint grey while the stick is deflected during skating, and fully transparent
			// otherwise.
			if ((joypad.joyL.x != 0 || joypad.joyL.y != 0) && isSkating)
			{
				rot3dArrow = -57.29578f * Mathf.Atan2(joypad.joyL.y, joypad.joyL.x);
				arrow.rotation = Quaternion.Euler(90, rot3dArrow, 0);
				arrow.position = transform.position + new Vector3(0f, 0.1f, 0f);
				spriteRendererArrow.color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
			}
			else
			{
				spriteRendererArrow.color = new Color(0f, 0f, 0f, 0f);
			}
		}
	}

	void LoseCap()
	{
		// The cap is detached to the root and becomes physical. It inherits a tenth of the pelvis
		// velocity horizontally and a fifth vertically, plus a random spin of up to 10 on each
		// axis.
		cap.parent = transform;

		Rigidbody rb = cap.GetComponent<Rigidbody>();
		
		rb.isKinematic = false;
		rb.velocity = new Vector3(animatedCharacter.bodyPelvis.velocity.x * 0.1f, animatedCharacter.bodyPelvis.velocity.y * 0.2f, animatedCharacter.bodyPelvis.velocity.z * 0.1f);
		rb.angularVelocity = new Vector3(UnityEngine.Random.value * 10f, UnityEngine.Random.value * 10f, UnityEngine.Random.value * 10f);
		
		rb.GetComponent<BoxCollider>().enabled = true;
	}
	
	/// <summary>
	/// The reverse of LoseCap: the cap becomes kinematic again and goes back under the head with
	/// the saved pose. Scale X takes its sign from stance. An inactive cap just stays inactive.
	/// </summary>
	void ResetCap()
	{
		if (cap.gameObject.activeSelf)
		{
			cap.GetComponent<BoxCollider>().enabled = false;

			Rigidbody rb = cap.GetComponent<Rigidbody>();

			rb.isKinematic = true;
			cap.parent = animatedCharacter.bodyHead.transform;
			cap.localScale = new Vector3(Mathf.Abs(cap.localScale.x) * ((!goofy) ? 1f : -1f), Mathf.Abs(cap.localScale.y), Mathf.Abs(cap.localScale.z));
			cap.localRotation = capLocalRotation;
			cap.localPosition = capLocalPosition;
		}
		else
		{
			cap.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The Animator's enabled flag is saved when playback starts and restored when it ends.
	/// </summary>
	public void OnPlayback(bool playbackMode)
	{
		if (playbackMode)
		{
			playbackAnimatorWasEnabled = GetComponent<Animator>().enabled;
			GetComponent<Animator>().enabled = false;
		}
		else
		{
			GetComponent<Animator>().enabled = playbackAnimatorWasEnabled;
		}
	}

	public void SetBodyColliderActive(bool active)
	{
		bodyCollider.gameObject.SetActive(active);
		
		GetComponent<Rigidbody>().isKinematic = !active;

		if (!active)
		{
			ResetCollision();
		}
	}

	public void ResetCollision()
	{
		colliding = 0;
		lastCollision = "";
	}

	/// <summary>
	/// Counts current contacts, ignoring wheel materials, and in the tutorial also cone materials.
	/// OnCollisionExit applies the same filter, so the count stays balanced. When the count reaches
	/// zero or below, the name is cleared as well.
	/// </summary>
	void OnCollisionEnter(Collision other)
	{
		if (other.collider.material.name.StartsWith("Wheel"))
		{
			return;
		}

		if (game.isTutor && other.collider.material.name.StartsWith("Cone"))
		{
			return;
		}

		colliding++;
		lastCollision = other.collider.material.name;
	}

	void OnCollisionExit(Collision other)
	{
		if (!other.collider.material.name.StartsWith("Wheel")
			&& !(game.isTutor && other.collider.material.name.StartsWith("Cone")))
		{
			colliding--;
		}

		if (colliding <= 0)
		{
			ResetCollision();
		}
	}

	void PrepareTrick()
	{
		// TrickRocketAir and TrickRocketAirEnd do not snap the board to the feet.
		bool isRocketAir = trick == (int)AnimationState.TrickRocketAir || trick == (int)AnimationState.TrickRocketAirEnd;
		if (!isRocketAir)
		{
			EventBoardToFeet();
		}
	}

	/// <summary>
	/// Clears every board override and puts the board mesh back at its identity local pose. It also
	/// restores the board's turn speed to rot3dspeedAir, which doTrick sets per trick. The owning
	/// player sends a zeroed trick update.
	/// </summary>
	public void EndTrick()
	{
        sendNewTrick = true;
		boardRotation = Vector3.zero;
		boardToFeet = false;
		boardToHand = false;
		boardToFeetYCorrection = 0;
		skateboard.mesh.localPosition = Vector3.zero;
		skateboard.mesh.localRotation = Quaternion.Euler(0, 0, 0);
		skateboard.rot3dspeed = skateboard.rot3dspeedAir;

		if (photonView != null && photonView.isMine)
		{
			game.localPlayerSkater.TrickDataCounterpart(
				0, 0, false, false, Vector3.zero, game.GetActiveMessagePoints());
        }

        game.audioSourceScore.Stop();
	}

	/// <summary>
	/// These only set flags. Position and Rotations read them in LateUpdate to move the board mesh.
	/// </summary>
	void EventBoardToFeet()
	{
		boardToFeet = true;
	}

	void EventBoardToHand()
	{
		boardToHand = true;
	}

	void EventBoardToHandEnd()
	{
		boardToHand = false;
	}

	void OnAnimatorIK()
	{
		float leanover = skateboard.leanover;

		// The look-at weight rises or falls by 0.02 per IK pass and is clamped between 0 and 0.5.
		// It rises only while rolling horizontally on the ground faster than 1 and not grinding.
		if (skateboard.currentSpeed > 1f && skateboard.horizontal && !skateboard.inAir && !skateboard.isGrinding)
		{
			lookAtWeight += 0.02f;
		} else {
			lookAtWeight -= 0.02f;
		}

		lookAtWeight = Mathf.Clamp(lookAtWeight, 0f, 0.5f);

		animator.SetLookAtWeight (lookAtWeight);		

		// The head yaw is left alone within 10 degrees of the board. Beyond that, a strong lean of
		// more than 1 either way steps it by 10 degrees. Otherwise it closes 10% of the gap, so a
		// 40 degree gap shrinks by 4.
		var angle = Mathf.DeltaAngle(rot3dhead, skateboard.rot3d);
		var maxChange = 10f;
		
		if (Mathf.Abs(angle) > maxChange)
		{
			if (leanover > 1f)
			{
				rot3dhead -= maxChange;
			}
			else if (leanover < -1f)
			{
				rot3dhead += maxChange;
			}
			else
			{
				rot3dhead += angle * 0.1f;
			}
		}

        // This is the inverse of SetRot3d's mapping: a point 500 units out
        // along rot3dhead, level with the skater.
        Vector3 lookAtPosition = transform.position + new Vector3(Mathf.Cos(rot3dhead * Mathf.Deg2Rad) * 500, 0, -Mathf.Sin(rot3dhead * Mathf.Deg2Rad) * 500);
        animator.SetLookAtPosition(lookAtPosition);
	}
	
	/// <summary>
	/// A hashtable lookup of a missing key gives null, which triggers hashing and caching. A boxed
	/// int unboxes through int?.
	/// </summary>
	int getHash(string anim)
	{
		int hash = 0;
		var lookup = animationHashes[anim] as int?;
		if (lookup == null) {
			hash = Animator.StringToHash(anim);
			animationHashes.Add(anim, hash);
		}
		else
		{
			hash = (int)lookup;
		}
		return hash;
	}

	bool IsAnimationRunning(AnimationState state)
	{
		return IsAnimationRunning(state.ToString(), true);
	}

	/// <summary>
	/// The Animator state is checked only when the logical state matches anim, or during a
	/// transition. For 0.3 s after timer is reset, the animation counts as running, which gives the
	/// Animator time to enter the new state.
	/// </summary>
	bool IsAnimationRunning(string anim, bool checkAnimationState = true)
	{
		if (checkAnimationState && !animator.IsInTransition(0) && animationState.ToString() != anim)
		{
			return false;
		}

		if (timer < 0.3f)
		{
			return true;
		}

		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == getHash(anim);
	}
	
	/// <summary>
	/// Tests the current layer 0 state against "Taunt 1" through "Taunt 20".
	/// </summary>
	public bool IsTauntRunning()
	{
		int shortNameHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		for (int i = 1; i <= 20; i++)
		{
			if (shortNameHash == getHash("Taunt " + i.ToString()))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True once the named state is playing and no transition is pending. Anim uses it to clear the
	/// dance integer so the dance does not start again.
	/// </summary>
	bool CanResetAnimation(string anim)
	{
		return !animator.IsInTransition(0) && animator.GetCurrentAnimatorStateInfo(0).shortNameHash == getHash(anim);
	}
	
	void resetTriggers()
	{
		if (animator != null)
		{
			for (AnimationState animState = AnimationState.Stand; animState != AnimationState.End; animState++)
			{
				animator.ResetTrigger(animState.ToString());
			}
			animator.SetInteger(AnimationState.DanceAnimation.ToString(), 0);
		}
	}

	void SetAnimationState(AnimationState newState, int param = 0)
	{
		// Setting the same state twice is ignored. Callers that need to fire a trigger again first
		// set animationState to Stand or Unknown.
		if (animationState == newState || animator == null)
		{
			return;
		}

        animationState = newState;
		resetTriggers();

        switch (animationState)
        {
			case AnimationState.StandUp:
                // The StandUp case both sets the trigger and plays the state directly on layer 0.
                // param 1 selects the back variant, and any other value selects the front.
                if (param == 1)
                {
                    animator.SetTrigger("StandUpBack");
                    animator.Play("StandUpBack", 0);
                }
				else
                {
                    animator.SetTrigger("StandUpFront");
                    animator.Play("StandUpFront", 0);
                }
				break;
            
			case AnimationState.DanceAnimation:
                animator.SetInteger(animationState.ToString(), param);
                break;
            
			default:
                animator.SetTrigger(animationState.ToString());
                break;
        }
	}

	public void EndFaint()
	{
		faint = 0;
		timer = 0;

		Reset();
	}

	void Anim()
	{
		// The lowest of both feet and the head minus 0.3 sets the height correction. Adding half
		// of feetFloorY to pos3d.y halves the gap each tick toward the lowest point sitting at
		// 0.1. For example, with a lowest point at 0.3, feetFloorY is -0.2, so pos3d.y drops by
		// 0.1.
		float[] feetPositionY =
		{
			animatedCharacter.transformLeftFoot.position.y,
			animatedCharacter.transformRightFoot.position.y,
			animatedCharacter.bodyHead.position.y - 0.3f
		};
		
		float feetFloorY = -Mathf.Min(feetPositionY) + 0.1f;
		
		float deltaTimeFactor = Game.deltaTimeFactor;

		if (faint != 0)
		{
			// Phase 1 lifts the arms while the pelvis still rises. Once it falls, phase 2 pulls
			// the pelvis and arms down every tick.
			if (faint == 1)
			{
				if (animatedCharacter.bodyPelvis.velocity.y > 0)
				{
					animatedCharacter.bodyRightArm.AddForce(0f, 100f, 0f);
					animatedCharacter.bodyLeftArm.AddForce(0f, 100f, 0f);
				}
                else
                {
                    faint = 2;
                }
			}
			if (faint == 2)
			{
				animatedCharacter.bodyPelvis.AddForce(0f, -1000f, 0f);
				animatedCharacter.bodyRightArm.AddForce(0f, -100f, 0f);
				animatedCharacter.bodyLeftArm.AddForce(0f, -100f, 0f);
			}

			// Two seconds after the faint started, a single-player or ended match stands up at
			// once, as does a skater that is not the local owner. The owner stands up if the
			// opponent is done or time has run out. Otherwise the owner requests one turn change
			// and stays down.
			if (faint == 2 && timer > 2f)
			{
                bool endFaint = false;
                if (photonView == null)
                {
                    endFaint = true;
                }
                // has a match already ended
                else if (!gameSynchronizer.isMatchRunning)
                {
                    endFaint = true;
                }
                else if(photonView.isMine)
                {
                    if (gameSynchronizer.HasOpponentFinishedOrDisconnected() || game.time <= 0)
                    {
                        endFaint = true;

                        GameEngineSingleton<NetworkManager>.Instance.localPlayer.playerSkater.EndFaintCounterpart();
                    }
                    else
                    {
                        if (canRequestTurnChange)
                        {
                            gameSynchronizer.RequestTurnChange();
                            canRequestTurnChange = false;
                        }
                    }
                }
                else
                {
                    endFaint = true;
                }

                if (endFaint)
                {
					EndFaint();
                }
			}
		}
		else if (trip > 0)
		{
			// The step uses the previous curSpeed before it is set to 0.05. The skater then moves
			// back along runDir, which doTrip reversed.
			pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
			pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			curSpeed = 0.05f;
			pos3d.y += feetFloorY * 0.5f;
			if (!IsAnimationRunning(AnimationState.Stumble.ToString()))
            {
				trip = 0;
            }
		}
		else if (standup != 0)
		{
			pos3d.y += feetFloorY * 0.5f;
			if (!IsAnimationRunning("StandUpBack") && !IsAnimationRunning("StandUpFront"))
			{
				doStand();
			}
		}
		else if (chearJump != 0)
		{
			// For the first 0.8 s the skater drifts at 0.025 per tick factor. After that, the
			// skater stands once the jump animation ends.
			if (timer <= 0.8f)
			{
				curSpeed = 0.025f;
				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			}
			else if (!IsAnimationRunning(AnimationState.ChearJump.ToString()))
			{
				doStand();
			}
		}
		else if (dance != 0)
		{
			pos3d.y += feetFloorY * 0.5f;

			if (CanResetAnimation("Dancing" + dance))
            {
				animator.SetInteger(AnimationState.DanceAnimation.ToString(), 0);
            }

			if (!IsAnimationRunning("Dancing" + dance, false))
			{
				// Dances cycle 1, 2, 3, then back to 1. doStand clears dance first, because
				// doDance ignores calls while a dance is set.
				int newDance = dance + 1;
				if (newDance >= 4)
				{
					newDance = 1;
				}

				doStand();

				doDance(newDance);
			}
		}
		else if (waitMs != 0)
		{
			// waitMs is compared with timer times 100, so a value of 150 clears after 1.5 s.
			if (timer * 100 > waitMs)
			{
				waitMs = 0;
			}
		}
		else if (push != 0)
		{
			// The dust and push sound fire once, 0.4 s into the push. Phase 2 then waits for the
			// push animation to end.
			if (push == 1 && timer > 0.4f)
			{
				skateboard.PlayDust();
				game.PlayPushSound(clipPush);
				push = 2;
			}

			if (push == 2)
			{
				if (!IsAnimationRunning(AnimationState.SkatePush.ToString()))
				{
					push = 0;
				}
			}
		}
		else if (ollie != 0)
		{
			if (ollie == 2)
			{
				if (!IsAnimationRunning(AnimationState.OllieUp.ToString()))
				{
					ollie = 3;
				}
			}
		}
		else if (land == 1)
		{
			if (!IsAnimationRunning(AnimationState.OllieLand.ToString()))
			{
				doSkateStand();
			}
		}
		else if (land == 2)
		{
			if (!IsAnimationRunning(AnimationState.HardLanding.ToString()))
			{
				doSkateStand();
			}
		}
		else if (trick != 0)
		{
			// A board-spinning trick ends 0.5 s into timerTrick. A trick with an end animation
			// ends once doTrickEnd has switched to the end state: that sets timerTrick to 1, so
			// the end comes 0.35 s later.
			if (boardRotation != Vector3.zero)
			{
				AnimFlipTrickBoard();

				float sec = 0.5f;
				if (timerTrick > sec)
				{	
					EndTrick();
					
					doSkateAir();
				}
			}
			else if (animationState != trickDef.animationState && trickDef.animationStateTrickEnd != AnimationState.None)
			{
				float extra = 0.35f;
				
				if (timerTrick > 1f + extra)
				{
					EndTrick();
					
					doSkateAir();
				}
			}
		}
		else
		{
			// Default movement: outside 0.1 of runTo, the skater walks or runs. Writing Stand
			// before SetAnimationState re-fires the trigger if the Animator has left the state.
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			float magnitude = runDir.magnitude;
			runDir.Normalize();

			if (magnitude > 0.1f && !dontMove)
			{
				pos3d.y += feetFloorY * 0.5f;

                float speedMod = 0.1f;
				
				if (dontRun && !dontWalk)
				{
					if (!IsAnimationRunning(AnimationState.Walk.ToString()))
					{
						animationState = AnimationState.Stand;
					}
					SetAnimationState(AnimationState.Walk);
                    speedMod = 0.07f;
                }
				else
				{
					if (!IsAnimationRunning(AnimationState.Run.ToString()))
					{
						animationState = AnimationState.Stand;
                    }
					SetAnimationState(AnimationState.Run);
                }

				// curSpeed moves a fifth of the way to speed times speedMod each tick. With speed
				// 1 and running, it goes 0, 0.02, 0.036, and so on toward 0.1. When a step would
				// pass runTo, the skater snaps onto it.
				curSpeed = (speed * speedMod + curSpeed * 4f) / 5f;

				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;

				if (curSpeed > magnitude)
				{
					pos3d.x = runTo.x;
					pos3d.z = runTo.z;
				}
				
				doRun();
			}
			else
            {
				// At rest while skating, the pose follows the board. Grinding comes first, then
				// air. The stand pose is set only when the board was on the ground last tick as
				// well, and it is the stable variant below speed 1.
				if (isSkating)
				{
					if(game.skateboard.isGrinding)
                    {
						doGrind();
					}
					else if (game.skateboard.inAir)
					{
						doSkateAir();
					}
					else if (!game.skateboard.inAirPrev)
					{
						bool stable = game.skateboard.currentSpeed < 1f;
						doSkateStand(stable);
					}
				}
				else
				{
					doStand();
				}
				
				run = 0;
				curSpeed = 0;
			}
		}
	}

	public void AnimFlipTrickBoard()
	{
		float flipSec = 0.5f;
		
		// d is twice the frame time, with its sign set by stance. Over the 0.5 s flip the board
		// turns by exactly boardRotation: X about its own axis and Y about the board's up. A
		// boardRotation.x of 360 makes one full turn.
		float d = Game.deltaTime * (1f / flipSec) * (!goofy ? 1f : -1f);
		
		skateboard.mesh.transform.Rotate(-boardRotation.x * d, 0f, 0f, Space.Self);
		skateboard.mesh.transform.Rotate(skateboard.transform.up, boardRotation.y * d, Space.World);
	}
	
	/// <summary>
	/// Clears every action counter. Callers that pass false keep timer running across the change.
	/// </summary>
	public void resetStats(bool resetTimer = true)
	{
		run = faint = standup = trip = chear = dance = chearJump = waitMs = push = ollie = land = trick = 0;
		
		if (resetTimer)
        {
			timer = 0;
        }
	}
	
	/// <summary>
	/// True only for an active skater that is not fainted, standing up, jumping or tripping.
	/// </summary>
	public bool canRun()
	{
		return faint == 0 && standup == 0 && chearJump == 0 && trip == 0 && active;
	}
	
	public void doRun()
	{
		if (isPhysics())
		{
			return;
		}

		if (run != 0)
		{
			return;
		}

		resetStats();
		
		run = 1;
		// rot3dspeed is in degrees per deltaTimeFactor step of Rotations.
		rot3dspeed = 10f;
	}
	
	/// <summary>
	/// Type 0 is the jump, and any other value is a dance number.
	/// </summary>
	public void doChear(int type)
	{
		if (type == 0)
		{
			doChearJump();
		}
		else
		{
			doDance(type);
		}
	}
	
	public void doDance(int type)
	{
		if (dance != 0)
		{
			return;
		}

		resetStats();

		dance = type;
		SetAnimationState(AnimationState.DanceAnimation, dance);
	}
	
	public void doChearJump()
	{
		if (chearJump != 0 || isPhysics() || !canRun())
		{
			return;
		}

		resetStats();
		
		chearJump = 1;

		// The jump adds a random turn of up to 180 degrees either way, then aims runDir at runTo.
		rot3d += game.rnd(-180, 180);
		rot3dspeed = 10f;
		
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();

		SetAnimationState(AnimationState.ChearJump);
	}

	public void doSkating()
	{
		doSkateStand(true);
		isSkating = true;
	}

	/// <summary>
	/// Plays at most once between Reset calls, and only when crash sounds are allowed for this
	/// skater.
	/// </summary>
	public void PlayPainSound()
	{
		if (CanPlayCrashSounds() && !playedPain)
		{
			if (!isGirl)
			{
				Game.PlayRecordableAudioClip(audioClipPain, Vector3.zero);
			}
			else
			{
				Game.PlayRecordableAudioClip(audioClipPaingirl, Vector3.zero);
			}
			playedPain = true;
		}
	}

	public void doFaint (bool onSide = false)
	{
		if (isPhysics())
		{
			return;
		}
		
		resetStats();
		faint = 1;
		isSkating = false;
		
		if (!isGirl)
		{
			Game.PlayRecordableAudioClip(audioClipPain, Vector3.zero);
		}
		else
		{
			Game.PlayRecordableAudioClip(audioClipPaingirl, Vector3.zero);
		}
		
		animatedCharacter.EnableRagdoll();

        // The body sound may play 0.1 s after the fall. Starting the bone timer at 1.4 makes a
        // bone sound possible just as soon, against its 1.5 s threshold.
        timeSinceCollisionSound = 0;
        timeSinceBoneSound = 1.4f;

        // The pelvis is launched upward at 30 plus three times the board's last XZ speed. A side
        // fall keeps the horizontal velocity, and other falls triple it.
        if (onSide)
        {
            animatedCharacter.bodyPelvis.velocity = new Vector3(skateboard.lastVelocity.x * 1f, 30f + skateboard.lastSpeedXZ * 3f, skateboard.lastVelocity.z * 1f);
        }
        else
        {
            animatedCharacter.bodyPelvis.velocity = new Vector3(skateboard.lastVelocity.x * 3f, 30f + skateboard.lastSpeedXZ * 3f, skateboard.lastVelocity.z * 3f);
        }

        // The cap comes off in three falls out of four.
        bool shouldLoseCap = UnityEngine.Random.value < 0.75f;
        if (shouldLoseCap)
        {
            LoseCap();
        }

        if (photonView != null && photonView.isMine)
		{
			game.localPlayerSkater.FaintCounterpart(
				animatedCharacter.bodyPelvis.velocity);
        }
	}

	/// <summary>
	/// Faint driven by the network: the velocity comes from the owner, and no sound, cap loss or
	/// counterpart message is produced.
	/// </summary>
	public void doMultiplayerFaint(Vector3 force)
	{
		resetStats();
		faint = 1;
		isSkating = false;
		animatedCharacter.EnableRagdoll();
		animatedCharacter.bodyPelvis.velocity = force;
	}
	
	public void doStandUp()
	{
		if (standup > 0)
		{
			return;
		}
		
		resetStats();
		standup = 1;
		
		runTo = pos3d;

		// Only acts while the Animator is off, that is, after a ragdoll. A pelvis forward axis
		// pointing up or level picks the back variant, and the facing comes from the pelvis up
		// axis flattened onto XZ. Subtracting 90 from the yaw inverts the +90 used in Rotations.
		if(!animator.enabled)
		{
			Quaternion rotation;

			if (animatedCharacter.bodyPelvis.transform.forward.y >= 0)
			{
				var newUp = -animatedCharacter.bodyPelvis.transform.up;
				newUp.y = 0f;
				rotation = Quaternion.LookRotation(newUp, Vector3.up);

				SetAnimationState(AnimationState.StandUp, 1);
			}
			else
			{
				var newUp = animatedCharacter.bodyPelvis.transform.up;
				newUp.y = 0f;
				rotation = Quaternion.LookRotation(newUp, Vector3.up);
				
				SetAnimationState(AnimationState.StandUp, 0);
			}

			animatedCharacter.transform.rotation = rotation;

			transform.position = pos3d;
			rot3d = rot3dnow = rotation.eulerAngles.y - 90f;

			animatedCharacter.EnableAnimation();
			ResetCollision();			
		}
	}

	public void doTrip(bool randomType = true)
	{
		if (trip > 0)
		{
			return;
		}
		
		resetStats();
		
		float rnd = UnityEngine.Random.value;
		if (!randomType)
		{
			rnd = 1f;
		}
		
		trip = 1;

		// runTo is placed 2 units behind the skater, and runDir is recomputed toward it.
		runTo = new Vector3(pos3d.x - runDir.x * 2f, 0, pos3d.z - runDir.y * 2f);
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();

		SetAnimationState(AnimationState.Stumble);
	}
	
	public void doStand()
	{
		isSkating = false;
		resetStats();
		
		rot3dspeed = 10f;
		
		SetAnimationState(AnimationState.Stand);
	}
	
	public void doSkateStand(bool stable = false)
	{
		if (isPhysics())
		{
			return;
		}

		// Keeps timer so that switching between skate stand variants does not restart timing.
		resetStats(false);

		SetAnimationState((stable ? AnimationState.SkateStandStable : AnimationState.SkateStand));
	}

	public void doSkateAir()
	{
		if (isPhysics())
		{
			return;
		}
		
		resetStats();

		SetAnimationState(AnimationState.SkateAir);
	}
	
	public void doGrind()
	{
		if (isPhysics())
		{
			return;
		}
		
		resetStats();
		
		SetAnimationState(AnimationState.Grind);
	}

	public void doSkatePush()
	{
		if (push != 0)
		{
			return;
		}

		if (isPhysics())
		{
			return;
		}

		resetStats();
		push = 1;
		// Writing Unknown makes SetAnimationState fire the push trigger again, even during a push
		// animation.
		animationState = AnimationState.Unknown;
		
		SetAnimationState(AnimationState.SkatePush);
	}
	
	public void doOllieDown()
	{
		if (ollie == 1)
		{
			return;
		}

		if (isPhysics())
		{
			return;
		}

		resetStats();

		ollie = 1;
		
		SetAnimationState(AnimationState.OllieDown);
	}
	
	public void doOllieUp()
	{
		if (ollie == 2)
		{
			return;
		}

		if (isPhysics())
		{
			return;
		}

		resetStats();

		ollie = 2;
		
		SetAnimationState(AnimationState.OllieUp);
	}
	
	public void doOllieLand(bool hardLanding)
	{
		if (land != 0)
		{
			return;
		}

		if (isPhysics())
		{
			return;
		}

		resetStats();

		land = (!hardLanding) ? 1 : 2;

		if (hardLanding)
		{
			SetAnimationState(AnimationState.HardLanding);
		}
		else
		{
			SetAnimationState(AnimationState.OllieLand);
		}
	}
	
	public void doOllieAir()
	{
		if (isPhysics())
		{
			return;
		}

		resetStats();

		SetAnimationState(AnimationState.OllieAir);
	}
	
	public void doTrick(TrickDefinition trickDefinition)
	{
		if (trickDefinition == null)
		{
			return;
		}
		
		// Re-requesting the trick already shown is ignored.
		if (trickDefinition.animationState == animationState)
		{
			return;
		}

		if (isPhysics())
		{
			return;
		}

		resetStats();

		if (trick == 0)
        {
			timerTrick = 0;
        }

		trick = (int)trickDefinition.animationState;
		trickDef = trickDefinition;

		// EndTrick clears the previous trick's board pose before the new definition's turn speed,
		// Y correction and board rotation are applied. The owner then sends the new trick data.
		EndTrick();
		skateboard.rot3dspeedAir = trickDef.boardRotateSpeed;
		boardToFeetYCorrection = trickDef.boardToFeetYCorrection;
		boardRotation = trickDef.boardRotation;
		PrepareTrick();
        if (boardRotation != Vector3.zero)
        {
            Game.PlayRecordableAudioClip(game.audioClipJump, Vector3.zero, 0.5f);
        }
        SetAnimationState(trickDefinition.animationState);

		if (photonView != null && photonView.isMine)
		{
			game.localPlayerSkater.TrickDataCounterpart(
				trick, trickDef.trickNo, boardToFeet, boardToHand, boardRotation, -66666666);
        }
	}
	
	public void doTrickEnd()
	{
		// A trick with an end animation switches to it. Setting timerTrick to 1 leaves Anim 0.35 s
		// before ending. Once already in the end state, the call does nothing. Otherwise the
		// skater goes back to the air pose.
		if (animationState == trickDef.animationState && trickDef.animationStateTrickEnd != AnimationState.None)
		{
			resetStats();

			trick = (int)trickDef.animationStateTrickEnd;
			timerTrick = 1f;

			SetAnimationState(trickDef.animationStateTrickEnd);
		}
		else if (animationState == trickDef.animationStateTrickEnd)
		{
			return;
		}
		else
		{
			doSkateAir();
		}
	}

	void PlayImpactBody(float volume = 1f)
	{
		audioImpactBody.volume = volume;
		audioImpactBody.pitch = UnityEngine.Random.Range(0.925f, 1.075f);
		int rndClip = UnityEngine.Random.Range(0, clipsImpactBody.Length);
		audioImpactBody.PlayOneShot(clipsImpactBody[rndClip]);

        timeSinceCollisionSound = 0;
	}

    void PlayImpactBone(int chance)
	{
        // Range(1, 101) gives 1 to 100, so chance is a percentage. With 10, one call in ten plays.
        int rnd = UnityEngine.Random.Range(1, 101);
        if (rnd > chance)
        {
            return;
        }

		audioImpactBone.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
		AudioClip clip = clipsImpactBone[UnityEngine.Random.Range(0, clipsImpactBone.Length)];
		audioImpactBone.PlayOneShot(clip);

        timeSinceBoneSound = 0;
	}

	bool CanPlayCrashSounds()
	{
		if (!GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
		{
			return true;
		}

		if (photonView.isMine)
		{
			return GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn;
		}

		return GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null
			&& GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.hasTurn;
	}

    /// <summary>
    /// Only acts during a ragdoll, for skaters allowed crash sounds. A body sound needs an impulse
    /// above 2 and 0.1 s since the last one, with volume scaled from impulses of 2 to 10 onto 0.25
    /// to 0.8. A bone sound needs an impulse above 200 and 1.5 s since the last one.
    /// </summary>
    void OnChildCollision(Collision collision)
    {
        if (!isPhysics())
        {
            return;
		}

		if (!CanPlayCrashSounds())
		{
			return;
		}

        float magnitude = collision.impulse.magnitude;

        if (timeSinceCollisionSound > 0.1f && magnitude > 2)
        {
			float v = GameEngineMath.ScaleValueWithSourceClamped(
				magnitude, 2, 10, 0.25f, 0.8f);
		
            PlayImpactBody(v);
        }

        if (timeSinceBoneSound > 1.5f && magnitude > 200)
        {
            PlayImpactBone(10);
        }
    }
}
