/*
 * Drives a skateboard's Rigidbody each physics step. It samples speed and height above ground,
 * decides whether the board is airborne, turns the board toward a target heading, rebuilds ground
 * velocity along that heading and steers it onto rails while grinding. Collision and trigger
 * callbacks count contacts and special zones by physics-material name prefix, and those counters
 * pick FixedUpdate's branches. The skater calls the action methods (push, ollie, brake, rail
 * attach/detach), and rot3d (target yaw) and rot3dnow (applied yaw) are shared between them,
 * Grinding, Rotations and Velocity. Remote multiplayer copies only run sound after the sampling,
 * local rail state is sent through the synchronizer, and switching boards saves the selected index
 * and rebuilds the visual mesh.
 */
using UnityEngine;
using System;

public class Skateboard : MonoBehaviour {
	public Game game;
	public Stick skater;
	public Transform mesh;
	public Transform deck;
	public Transform shadow;
	public ParticleSystem dustParticles;
	public ParticleSystem railSparks;
	public ParticleSystem switchBoardParticles;
	public TrailRenderer trail;
	/// <summary>
	/// Each timer counts seconds; FixedUpdate advances most of them, but timerOllie only advances
	/// inside Velocity and timerHardLanding counts down from 0.2 after a fast fall.
	/// </summary>
	public float timer;
	public float timerSlowdown;
	public float timerOllie;
	public float timerGrinding;
	public float timerInAir;
	public float timerLastJumpSound;
	public float timerHardLanding;
	/// <summary>
	/// Target yaw in degrees; rot3dnow below is the yaw actually applied and steps toward it in
	/// Rotations, while rot3dnowSync is read instead for remote players.
	/// </summary>
	public float rot3d;
	public float rot3dnow;
	public float rot3dnowSync;
	public float rot3dspeed;
	public float rot3dspeedAir;
	public float rot3dspeedAirNoTrick;
	public float rot3dspeedGround;
	/// <summary>
	/// Smaller of two raycast distances to the ground, 999 when neither ray hits.
	/// </summary>
	public float height;
	/// <summary>
	/// Deck roll in degrees, kept within -20..20 by Rotations and read by DrawSkidMarks.
	/// </summary>
	public float leanover;

	/// <summary>
	/// Number of colliders currently touching, sorted by material prefix in OnCollisionEnter/Exit.
	/// </summary>
	public int floorCollide;
	public int rampUpCollide;
	public int railCollide;

	/// <summary>
	/// Trigger counters go up on enter and down on exit, so overlapping zones of one kind keep the
	/// count above zero until the last is left.
	/// </summary>
	public int stabalizeTrigger;
	public int groundContactTrigger;
	public int noCrashTrigger;
	public int airSpeedTrigger;
    public int cameraMoveUpTrigger;
    public int cameraMaxXTrigger;
	public int fallOffCubeTrigger;
	public int[] tutorTrigger;

	/// <summary>
	/// Vector3.zero here means no usable entry point, and Velocity then skips the stabilize pull.
	/// </summary>
	public Vector3 stabalizeEntryPoint;
	public Vector3 currentVelocity;
	public Vector3 lastVelocity;
	public Vector3 currentPosition;
	public Vector3 lastPosition;
	public Vector3 lastGroundPosition;

	public float currentSpeed;
	public float currentSpeedXZ;
	public float lastSpeedXZ;
	/// <summary>
	/// Eight-step XZ speed history; index 0 is the newest.
	/// </summary>
	public float[] lastSpeedsXZ;
	public float speedLimit;
	public float maxSpeed;
	public float crashSpeed;
	public float pushPower;
	public float olliePower;
	public float olliePowerLow;
	public float olliePowerRampUp;
	public float ollieTorque;
	public float rampUpPower;
	public float grindingSpeed;
	public bool inAir;
	public bool inAirPrev;
	/// <summary>
	/// Set when Velocity restores speed after a sudden drop; edgeHelpTrys allows one such restore
	/// until the drop condition clears.
	/// </summary>
	public bool edgeHelp;
	public int edgeHelpTrys;
	public float inAirStartRot3d;
	public bool horizontal;
	public bool doingBackflip;

	public Rigidbody rigid;
	public GameObject colliderDeck;
	public GameObject colliderWheels;
	public RailController attachedRail;
	public RailController lastAttachedRail;
	public int railingStep;
	public Vector3 railStartVelocity;
	public SkateboardDefinition currentBoard;
	public GameObject lastTouchedRamp;
	public PhotonView photonView;
	public GameSynchronizer gameSynchronizer;

	float fallOffY = Defs.kFallOffY;
	private bool invalid = false;
	public int skateboardIndex = 0;
	/// <summary>
	/// -1 until a board has been chosen by Start or SwitchToSkateboard.
	/// </summary>
	int switchedSkateboardIndex = -1;
	bool allowTrails;
	public bool isHover = false;
	public float pushFactor;

	public AudioClip clipSkateStd;
	public AudioClip clipSkateHover;

	public bool isGrinding
	{
		get { return attachedRail != null; }
	}

	/// <summary>
	/// Without a "Global" object the component marks itself invalid and every update path returns
	/// early; rigid and game then stay unset.
	/// </summary>
	public void Awake() {
		tutorTrigger = new int[5];
		lastSpeedsXZ = new float[8];

		speedLimit = 25f;

		// photonView is only looked up in multiplayer, so it stays null in single player.
		if (NetworkManager.Instance.IsMultiPlayer())
		{
			photonView = GetComponent<PhotonView>();
		}

		if (GameObject.Find("Global") == null) {
			invalid = true;
		} else {
			gameSynchronizer = Global.global.gameSynchronizer;
			rigid = GetComponent<Rigidbody>();
			game = Global.global.game;
		}
	}

	/// <summary>
	/// A second instantiation parameter, when present, picks the board; -1 lets CreateMesh fall
	/// back to the saved selection.
	/// </summary>
	private void Start()
	{
		if (invalid)
			return;
		
		int skateboardIndexParam = -1;

		if (photonView != null)
		{
			if (photonView.instantiationData != null && photonView.instantiationData.Length > 1)
			{
				skateboardIndexParam = (int)photonView.instantiationData[1];
			}
		}

		switchedSkateboardIndex = skateboardIndexParam;

		CreateMesh(skateboardIndexParam);
	}

	/// <summary>
	/// Base constants are scaled by the board and character attribute multipliers; for example
	/// attributeMaxSpeed 1.2 gives maxSpeed 15.6.
	/// </summary>
	public void SetAttributes(SkateboardDefinition board, CharacterDefinition character)
    {
        currentBoard = board;
        maxSpeed = 13f * board.attributeMaxSpeed.value;
        crashSpeed = 10f;
        pushPower = 24f * character.attributeAcceleration.value;
        olliePower = 500f * character.attributeOllieJumpHeight.value;
        olliePowerLow = 350f * character.attributeOllieJumpHeight.value;
        olliePowerRampUp = 200f * character.attributeOllieJumpHeight.value;
        ollieTorque = 50f;
        rampUpPower = 30f;
        grindingSpeed = 3f;
        rot3dspeedAir = 7f;
        rot3dspeedAirNoTrick = 8f * currentBoard.attributeRotationAir.value;
        rot3dspeedGround = 5f * board.attributeRotationGround.value;
		isHover = board.hover;

		// In multiplayer the ride clip is left for EnsureCorrectRideAudio or ApplyRideAudio
		// callers.
		if (!NetworkManager.Instance.IsMultiPlayer())
			ApplyRideAudio(isHover);
    }

	public void ApplyRideAudio(bool hover)
	{
		Global.global.game.audioSourceRide.clip = !hover ? this.clipSkateStd : this.clipSkateHover;
		Global.global.game.audioSourceRide.Play();
	}

	/// <summary>
	/// Prefers the board given to SetAttributes, else the definition at the last switched index.
	/// </summary>
	public void EnsureCorrectRideAudio()
	{
		if (currentBoard != null)
		{
			ApplyRideAudio(currentBoard.hover);
		}
		else if (switchedSkateboardIndex != -1)
		{
			var board = GetSkateboardDefinition(switchedSkateboardIndex);

			if (board != null)
				ApplyRideAudio(board.hover);
		}
	}

	/// <summary>
	/// With a zero position the heading fields are left alone, so this only snaps rot3dnow to the
	/// target rot3d and removes any turn still in progress.
	/// </summary>
	public void Reset() {
		var sliderRotation = rot3d;
		Reset(Vector3.zero, 0);

		rot3d = rot3dnow = sliderRotation;
	}

	/// <summary>
	/// A zero position means keep the current place; then the board is only righted and lifted
	/// 0.625 when tilted or on a ramp, and a rotation of 0 keeps its current yaw.
	/// </summary>
	public void Reset(Vector3 resetPosition, float rotation, bool enableTrails = true) {
		if (resetPosition != Vector3.zero) {
			transform.rotation = Quaternion.Euler(0, rotation, 0);
			transform.position = resetPosition;
			rot3d = rot3dnow = rotation;
		} else if (!horizontal || rampUpCollide > 0) {
			transform.rotation = Quaternion.Euler(0, rotation != 0 ? rotation : transform.rotation.eulerAngles.y, 0);
			transform.position = new Vector3(transform.position.x, transform.position.y + 0.625f, transform.position.z);
		}

		currentSpeed = 0;
		currentSpeedXZ = 0;
		lastSpeedXZ = 0;

		// rigid is null on an invalid board, so only the speed fields are reset.
		if (rigid == null)
			return;

		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		timerOllie = 1f;
		timerHardLanding = 0f;
		allowTrails = enableTrails;
		this.trail.gameObject.SetActive(allowTrails);
	}

	/// <summary>
	/// Yaw turned since takeoff, cut to whole degrees; for example rot3dnow 370.6 and start 10 give
	/// 360.
	/// </summary>
	public float GetRotationSinceAirStart() {
		if (gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerRemote)
			return Mathf.Abs((int)(rot3dnowSync - inAirStartRot3d));
		else
			return Mathf.Abs((int)(rot3dnow - inAirStartRot3d));
	}

	public void DisableTrails() {
		allowTrails = false;

		if (trail != null && trail.gameObject != null)
			trail.gameObject.SetActive(false);
	}

	/// <summary>
	/// Remote copies leave their trail untouched; local trails show only above 2 m/s, while skating
	/// and outside playback.
	/// </summary>
	public void Update() {
		if (invalid)
			return;

		if (gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerRemote)
			return;

		this.trail.gameObject.SetActive(
			allowTrails &&
			skater.isSkating &&
			(currentSpeed > 2f || lastSpeedXZ > 2f)
			&& !Game.playbackModeActive);
	}

	public bool hasGroundContact() {
		return rampUpCollide > 0 || floorCollide > 0 || railCollide > 0;
	}

	/// <summary>
	/// Four or more contacts of one kind count as full contact, used for skid marks.
	/// </summary>
	public bool hasFullGroundContact() {
		return rampUpCollide >= 4 || floorCollide >= 4;
	}

	public float GetVelocityY() {
		if (rigid != null)
			return rigid.velocity.y;

		return 0;
	}

	/// <summary>
	/// Order matters: timers and histories first, then clamp, sampling, ground rays and air state,
	/// and only then grinding, turning and velocity, which all read the values sampled here.
	/// </summary>
	public void FixedUpdate() {
		if (invalid) {
			return;
		}

        if (Game.playbackModeActive)
            return;

		if (skater.isWatching) {
			rigid.velocity = new Vector3(0, rigid.velocity.y, 0);
			rigid.angularVelocity = Vector3.zero;
		}
		timer += Game.deltaTime;
		timerSlowdown += Game.deltaTime;
		timerGrinding += Game.deltaTime;
		timerInAir += Game.deltaTime;
		timerLastJumpSound += Game.deltaTime;
		timerHardLanding -= Game.deltaTime;
		lastPosition = currentPosition;
		lastVelocity = currentVelocity; 

		lastSpeedXZ = currentSpeedXZ;
		// Shift the history one slot toward the end so slot 0 can take the speed of the step just
		// finished.
		for (int i = 7; i >= 1; i--) {
			lastSpeedsXZ[i] = lastSpeedsXZ[i - 1];
		}
		lastSpeedsXZ[0] = lastSpeedXZ;

		// Uses the speed sampled last step; at 30 the velocity is divided by 1.2, bringing it back
		// to 25.
		if (currentSpeed > speedLimit) {
			rigid.velocity /= currentSpeed / speedLimit;
		}

		currentPosition = rigid.position;
		currentVelocity = rigid.velocity;
		currentSpeed = rigid.velocity.magnitude;
		currentSpeedXZ = new Vector2(rigid.velocity.x, rigid.velocity.z).magnitude;

		// Before the start or after the run has ended, speed reads as zero, so ride sound, ramp
		// assists and push scaling act as if stopped.
		if (game.start == 0 || game.endRun >= 3) {
			currentSpeed = 0;
		}

		RaycastHit hit;
		float height1 = 999;
		float height2 = 999;

		// One ray straight down and one along the board's own down axis; taking the smaller keeps
		// a tilted board on a ramp measuring its short distance.
		if (Physics.Raycast(transform.position, Vector3.down, out hit, 999f, -257, QueryTriggerInteraction.Ignore)) {
			height1 = transform.position.y - hit.point.y;
		}

		if (Physics.Raycast(transform.position, -transform.up, out hit, 999f, -257, QueryTriggerInteraction.Ignore)) {
			height2 = (transform.position - hit.point).magnitude;
		}

		this.height = Mathf.Min(height1, height2);
		inAirPrev = inAir;
		// Hysteresis: the board must rise above 0.3 to count as airborne but stays airborne down
		// to 0.1, which avoids flicker near the ground.
		inAir = !this.hasGroundContact() && height > (!inAir ? 0.3f : 0.1f);
		doingBackflip = skater.trick != 0 && skater.trickDef != null && skater.trickDef.animationState == Stick.AnimationState.TrickBackflip;
		// True while the board's up axis is within about 53 degrees of world up.
		horizontal = Vector3.Dot(transform.up, Vector3.up) > 0.6f;

		if (floorCollide > 0 && horizontal) {
			lastGroundPosition = transform.position;
		}

		// Air time only resets after two grounded steps in a row.
		if (!inAir && !inAirPrev) {
			timerInAir = 0f;
		}

		// A fast fall while moving primes a 0.2 s hard-landing window that drives grind sound,
		// sparks and skid marks on touchdown.
		if (inAir && horizontal && lastVelocity.y < -11f && lastSpeedXZ > 8f) {
			timerHardLanding = 0.2f;
		}

		if (isHover && skater.isSkating && !inAir)
			AnimHover();

		// Remote copies take their pose from the network, so they only update sound here.
		if (gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerRemote) {
			Sound();
			return;
		}

		// Grinding runs before Rotations so the heading it sets is applied in the same step, and
		// Velocity is skipped so it does not overwrite rail velocity.
		if (isGrinding) {
			Grinding();
		}

		if (skater.isSkating) {
			Rotations();
		}

		if (isGrinding == false) {
			Velocity();
		}

		if (isHover == false) {
			DrawSkidMarks();
		}

		Sound();
	}

	/// <summary>
	/// The tutorial always uses the first board; -1 reads the saved selection.
	/// </summary>
	public SkateboardDefinition GetSkateboardDefinition(int index = -1)
	{
		GameProfile gp = GameProfile.Instance;

		if (game.isTutor)
		{
			return gp.skateboardDefinitions[0];
		}

		if (index == -1)
			index = GameEngineStorage.Instance.plist.getInt("SelectedSkateboard", 0);

		return gp.skateboardDefinitions[index];
	}

	/// <summary>
	/// Steps forward with wraparound until it lands on an unlocked board that is not a test board
	/// with an unlocked original; continue keeps repeat true so those are skipped.
	/// </summary>
	public void SwitchToNextSkateboard() {
        var gp = GameProfile.Instance;
        int index = GameEngineStorage.Instance.plist.getInt("SelectedSkateboard", 0);

        bool repeat = true;
        while (repeat) {
            index++;
            if (index >= gp.skateboardDefinitions.Count) {
                index = 0;
            }

            var board = gp.skateboardDefinitions[index];

            if (board.IsTestBoardWithUnlockedOriginal())
            {
                continue;
            }

            repeat = !board.unlocked;
           
        }
		GameEngineStorage.Instance.plist.setInt("SelectedSkateboard", index);
        SwitchToSkateboard(index);
    }

	/// <summary>
	/// Same walk as SwitchToNextSkateboard but backwards, wrapping from 0 to the last index.
	/// </summary>
	public void SwitchToPrevSkateboard() {
        var gp = GameProfile.Instance;
        int index = GameEngineStorage.Instance.plist.getInt("SelectedSkateboard", 0);
		bool repeat = true;
		while (repeat) {
			index--;
			if (index < 0) {
				index = gp.skateboardDefinitions.Count - 1;
			}

			repeat = !gp.skateboardDefinitions[index].unlocked || gp.skateboardDefinitions[index].IsTestBoardWithUnlockedOriginal();
		}
		GameEngineStorage.Instance.plist.setInt("SelectedSkateboard", index);
		SwitchToSkateboard(index);
    }

	/// <summary>
	/// Rebuilds the mesh and plays the switch effect; the sound only plays once the intro is
	/// skipped.
	/// </summary>
	public void SwitchToSkateboard(int index) {
		if(invalid)
		{
			return;
		}

		CreateMesh(index);

		switchBoardParticles.Play();
		if (gameSynchronizer.isIntroSkipped) {
			AudioSource.PlayClipAtPoint(game.audioClipScoreAdded, Vector3.zero, 1f);
		}

		switchedSkateboardIndex = index;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so old meshes are still children while the new
	/// one is added; CreateMesh never reads them again.
	/// </summary>
	private void CreateMesh(int index)
	{
		//clear all skateboard meshes
		for (int i = 0; i < mesh.childCount; i++) {
			Destroy(mesh.GetChild(i).gameObject);
		}

		skateboardIndex = index;

		if (skateboardIndex == -1)
			skateboardIndex = GameProfile.Instance.GetSelectedBoardIndexSave(0);

		var boardObj = Instantiate(GetSkateboardDefinition(skateboardIndex).prefabSkateboard, mesh);
		// The board takes its parent's layer so it renders and is raycast like the rest of the
		// skateboard.
		boardObj.layer = gameObject.layer;

		//disable shadow receiving (interferes custom shadow freezed in the air)
		var renderer = boardObj.GetComponent<MeshRenderer>();
		if (renderer != null)
		{
			renderer.receiveShadows = false;
		}

		boardObj.transform.localPosition = Vector3.zero;
		boardObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
	}

	/// <summary>
	/// Only the client in control drives sounds; for example speed 10 gives ride volume 0.55 and
	/// pitch 1.3.
	/// </summary>
	public void Sound() {
		if (gameSynchronizer.HasControl(photonView)) {
			float rideVolume = 0.3f + currentSpeed * 0.025f;
			if (inAir || currentSpeed < 0.05f) {
				game.audioSourceRide.volume = 0f;
			} else {
				game.audioSourceRide.volume = rideVolume;
			}

			game.audioSourceRide.pitch = 0.8f + currentSpeed * 0.05f;

			// Grind loop and sparks run on rail contact without floor above 3 m/s, or during the
			// hard-landing window after touching down.
			if ((railCollide > 0 && floorCollide == 0 && currentSpeed > 3f)	|| (!inAir && timerHardLanding>0f)) {
				if (!game.audioSourceGrind.isPlaying) {
					game.audioSourceGrind.Play();
				}

				game.audioSourceGrind.volume = rideVolume;
				game.audioSourceGrind.pitch = 0.8f + currentSpeed * 0.05f;

				if (!railSparks.isPlaying) {
					railSparks.Play();
				}
			} else {
				game.audioSourceGrind.Stop();
				railSparks.Stop();
			}

			// Jump sound on the first airborne step when an ollie was just done or inside a
			// stabilize zone, throttled to once per 0.3 s.
			if (inAir && !inAirPrev && !isGrinding) {
				if (timerOllie < 0.2f || stabalizeTrigger > 0) {
					if (this.groundContactTrigger == 0 || this.skater.ollie != 0) {
						if (timerLastJumpSound > 0.3f) {
							if (!this.isHover)
								Game.PlayRecordableAudioClip(game.audioClipJump, transform.position, 1f);

							timerLastJumpSound = 0f;
						}
					}
				}
			}

			// Land sound after at least 0.3 s airborne; dust only when not landing on a ramp.
			if (!inAir && inAirPrev && !isGrinding && groundContactTrigger == 0 && timerInAir > 0.3f) {
				if (!this.isHover)
					Game.PlayRecordableAudioClip(game.audioClipLand, transform.position, rideVolume * 1.5f);

				if (rampUpCollide == 0) {
					PlayDust();
				}
			}
		}
	}

	public void StopRailSparks() {
		if (railSparks != null) {
			railSparks.Stop();
		}
	}

	public bool NearMaxSpeed() {
		return currentSpeed > maxSpeed * 0.9f;
	}

	/// <summary>
	/// Force along the board's forward axis, scaled by (max - speed/2)/max; with max 13 and speed
	/// 10 that is 8/13, about 0.62 of full push. Pushing also resets timerSlowdown.
	/// </summary>
	public void doPush(float multiplier = 1f) {
		if (currentSpeed < maxSpeed) {			
			var pushDir = transform.right;
			rigid.AddForceAtPosition(pushDir * pushPower * pushFactor * multiplier * ((maxSpeed - currentSpeed * 0.5f) / maxSpeed), transform.position);
		}
		timerSlowdown = 0f;
	}

	/// <summary>
	/// Each call removes 20 percent of the velocity, so repeated calls shrink it geometrically.
	/// </summary>
	public void doBrake() {
		rigid.velocity = rigid.velocity * 0.8f;
	}

	/// <summary>
	/// A fifth of push power, scaled by a factor computed from Time.timeScale, applied only below
	/// max speed.
	/// </summary>
	public void doKeepSpeed() {
		if (currentSpeed < maxSpeed) {
			Vector3 pushDir = transform.right;
			float timeScaleCompensation = GameEngineMath.ScaleValueInvertedWithSource (Time.timeScale, 0.5f, 1f, 2f, 1f);
			rigid.AddForceAtPosition(pushDir * pushPower * 0.2f * timeScaleCompensation, transform.position);
		}
		timerSlowdown = 0f;
	}

	/// <summary>
	/// Half-second cooldown. On a high ollie, upward velocity times 50 is moved from the up force
	/// into a forward force, clamped to 0..power; with vy 4 and power 500, 200 goes forward and 300
	/// up. A low ollie pushes straight up.
	/// </summary>
	public void doOllie(bool lowOllie) {
		if (timerOllie < 0.5f) {
			return;
		}

		float ollieCurPower = !lowOllie ? olliePower : olliePowerLow;

		float torqueExtraDefly = !lowOllie ? rigid.velocity.y * 50f : 0f;
		torqueExtraDefly = Mathf.Clamp(torqueExtraDefly, 0f, ollieCurPower);

		{
			float timeScaleCompensation = GameEngineMath.ScaleValueInvertedWithSource (Time.timeScale, 0.5f, 1f, 2f, 1f);
			rigid.AddForceAtPosition(Vector3.up * (ollieCurPower-torqueExtraDefly) * timeScaleCompensation, transform.position);
			rigid.AddForceAtPosition(transform.right * torqueExtraDefly * timeScaleCompensation, transform.position);
			timerOllie = 0f;
		}
	}

	public void doOllieRampUp() {
		if (timerOllie < 0.5f) {
			return;
		}
		rigid.AddForceAtPosition(Vector3.up * olliePowerRampUp, transform.position);
		timerOllie = 0f;
	}

	/// <summary>
	/// Re-attaching the same rail is ignored; step 1 is the approach phase and keeps the entry
	/// velocity for tricks.
	/// </summary>
	public void AttachRail(RailController rail) {
		if (rail == attachedRail) {
			return;
		}

		timerGrinding = 0;
		railStartVelocity = rigid.velocity;

		attachedRail = rail;
		railingStep = 1;

		if (NetworkManager.Instance.IsMultiPlayer() && gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerMine)
		{
			gameSynchronizer.SendAttachingRail(true, transform.position);
		}
	}

	/// <summary>
	/// timerGrinding -1 keeps Velocity from rebuilding ground velocity for about half a second
	/// after leaving the rail.
	/// </summary>
	public void ResetRail() {
		lastAttachedRail = attachedRail;
		attachedRail = null;

		timerGrinding = -1;

		if (NetworkManager.Instance.IsMultiPlayer() && gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerMine)
		{
			gameSynchronizer.SendAttachingRail(false, transform.position);
		}
	}

	/// <summary>
	/// Side exit adds 2 m/s sideways in the stick's direction plus 5 up; a plain exit sets 1 up.
	/// The target heading is then taken from the new velocity and rot3dnow is rebased onto the
	/// board's actual yaw.
	/// </summary>
	public void DetachRail(bool detachToSide) {
		if (rigid != null) {
			if (attachedRail != null) {
				if (detachToSide) {
					rigid.velocity = new Vector3(rigid.velocity.x + (!attachedRail.horizontal ? (game.joypad.joyL.x < 0f ? -2f : 2f) : 0), 5f, rigid.velocity.z + (!attachedRail.horizontal ? 0 : (game.joypad.joyL.y < 0f ? -2f : 2f)));
				} else {
					rigid.velocity = new Vector3(rigid.velocity.x, 1f, rigid.velocity.z);
				}
			}
			ResetRail();

			// Negative atan2 in degrees matches Velocity, which builds x from cos and z from -sin
			// of the heading.
			rot3d = -57.29578f * Mathf.Atan2(rigid.velocity.z, rigid.velocity.x);
			rot3dnow += Mathf.DeltaAngle(rot3dnow, transform.rotation.eulerAngles.y);
		}
	}

	/// <summary>
	/// Remote board during approach: colliders are off while it is moved to the sent position.
	/// </summary>
	public void OpponentAttachingRail(bool attaching, Vector3 position)
	{
		colliderDeck.SetActive(!attaching);
		colliderWheels.SetActive(!attaching);
		transform.position = position;
	}

	/// <summary>
	/// Step 1 pulls the board toward the rail; step 2 (over the rail) keeps it sliding along it.
	/// NextPosition gives the direction, and its speed is the current XZ speed.
	/// </summary>
	public void Grinding() {
		rigid.angularVelocity = Vector3.zero;

		Vector3 attachedPoint = transform.position;
		Vector3 nextAttachedPoint = attachedRail.NextPosition(transform.position, currentVelocity, currentSpeedXZ, railingStep > 1);
		Vector3 direction, velocity = (nextAttachedPoint - attachedPoint).normalized * currentSpeedXZ;

		// In step 1 the board drops the rail when no longer near it, advances once over it, keeps
		// its entry XZ velocity during a trick, or else is steered on.
		if (railingStep == 1) {
            if (!attachedRail.isNearRail(transform.position, currentVelocity))
            {
                ResetRail();
            }
            else if (attachedRail.isOverRail(transform.position)) {
				railingStep++;

				if (NetworkManager.Instance.IsMultiPlayer() && gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerMine)
				{
					gameSynchronizer.SendAttachingRail(false, transform.position);
				}
			} else if (skater.trick != 0) {
				rigid.velocity = new Vector3(railStartVelocity.x, rigid.velocity.y, railStartVelocity.z);
			} else {							
				float yVelocity = rigid.velocity.y;
				float attachedRailY = attachedRail.GetRailHeight(transform.position);
				// Once above the rail by 0.1, upward velocity is cancelled so the board settles
				// onto it.
				if (transform.position.y > attachedRailY + 0.1f && yVelocity > 0) {
					yVelocity = 0f;
				}
				if (attachedRail.horizontal) {
					// Speed along the steered axis is forced to at least 4 and at most 7.5 m/s in
					// either direction.
					if (Mathf.Abs(velocity.z) < 4f) {
						velocity.z = velocity.z < 0f ? -4f : 4f;
					}
					rigid.velocity = new Vector3(rigid.velocity.x, yVelocity, Mathf.Clamp(velocity.z, -7.5f, 7.5f));
				} else {
					if (Mathf.Abs(velocity.x) < 4f) {
						velocity.x = velocity.x < 0f ? -4f : 4f;
					}
					rigid.velocity = new Vector3(Mathf.Clamp(velocity.x, -7.5f, 7.5f), yVelocity, rigid.velocity.z);
				}
			}
		} else {
			// Grinding always happens in the regular stance, so a goofy skater and board are
			// flipped together.
			if (skater.goofy) {
				skater.SwitchGoofy();
				SwitchGoofy();
			}

			// Without rail contact the board sinks 0.8 m/s per step back onto the rail.
			float slideGravity = railCollide > 0 ? 0 : -0.8f;

			if(attachedRail.horizontal) {
				// The axis steered in step 1 is replaced by a tenth of the rail-direction value;
				// the other horizontal component carries the slide.
				rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y + slideGravity, velocity.z * 0.1f);
			} else {
				rigid.velocity = new Vector3(velocity.x * 0.1f, rigid.velocity.y + slideGravity, rigid.velocity.z);
			}
			
			if (rigid.velocity.y >= -0.05f) { //When a slope is coming up, this will inhibit the slow deceleration between points when not falling downhill
				rigid.velocity *= 0.99f;
			}

			// Target heading is set 90 degrees from the direction of travel, side depending on
			// stance.
			float rail3dGrindRot = -57.29578f * Mathf.Atan2(rigid.velocity.z, rigid.velocity.x) + (skater.goofy ? 90 : -90);
			rot3d += Mathf.DeltaAngle(rot3d, rail3dGrindRot);
		}
	}

	/// <summary>
	/// True when the current and the two previous XZ speeds are all below 0.1.
	/// </summary>
	public bool StoppedNoEdge() {
		return currentSpeedXZ < 0.1f && lastSpeedsXZ[1] < 0.1f && lastSpeedsXZ[2] < 0.1f;
	}

	public bool IsGoingUpHalfpipe() {
		return rampUpCollide > 0 && IsGoingUpRamp();
	}

	public bool IsGoingUpRamp() {
		return currentVelocity.y > 1f && transform.rotation.eulerAngles.z > 20f;
	}

	/// <summary>
	/// Rebuilds ground velocity only after two grounded steps and once timerGrinding has passed
	/// -0.5, so takeoffs and rail exits keep their physics velocity.
	/// </summary>
	public void Velocity() {
		if (inAir == false && inAirPrev == false && timerGrinding > -0.5f) {
			edgeHelp = false;
			float xzSpeed = currentSpeedXZ;
			float yVelocity = rigid.velocity.y - 0.1f * Time.timeScale;
			// A sudden halving of speed while skating level, not up a ramp, is treated as catching
			// an edge: speed is restored once with a small lift, unless the rider has actually
			// stopped.
			if (skater.isSkating && horizontal && currentSpeedXZ < lastSpeedXZ * 0.5f && lastSpeedXZ > 1f && !IsGoingUpRamp()) {
				if (StoppedNoEdge() || edgeHelpTrys >= 1) { //Dont stabalize when user stops
					edgeHelp = false;
				} else {
					edgeHelp = true;
					edgeHelpTrys++;

					xzSpeed = lastSpeedXZ;
					yVelocity = 0.5f;
				}
			} else {
				edgeHelpTrys = 0;
			}

			// Velocity follows the applied heading, so turning the board turns its motion.
			rigid.velocity = new Vector3(Mathf.Cos(rot3dnow * Mathf.Deg2Rad) * xzSpeed, yVelocity, -Mathf.Sin(rot3dnow * Mathf.Deg2Rad) * xzSpeed);

			if (edgeHelp) {
				// After an edge catch the board is placed one 1/60 s step ahead of last step's
				// position.
				rigid.position = lastPosition + rigid.velocity / 60;
				currentPosition = rigid.position;
			}
		}

		// When not skating, horizontal velocity is clamped to 5 per axis and the heading follows
		// the board's physical yaw.
		if (skater.isSkating == false) {
			Vector3 limit = rigid.velocity;
			limit.x = Mathf.Clamp (limit.x, -5f, 5f);
			limit.z = Mathf.Clamp (limit.z, -5f, 5f);
			rigid.velocity = limit;
			rot3dnow += Mathf.DeltaAngle (rot3dnow, transform.rotation.eulerAngles.y);
		} else {
			if (game.start == 0 || game.endRun >= 3) {
				return;
			}

			// Ramp assist: above half max speed and not rolled beyond 30 degrees, upward force is
			// rampUpPower minus (max - speed)*5 clamped to 0..rampUpPower; with max 13, speed 8
			// gives 30-25 = 5, speed 12 gives 25. Inside more than five stabilize triggers another
			// ten times rampUpPower is added.
			float rampUpRightLean = Mathf.Abs (Mathf.DeltaAngle (0f, transform.rotation.eulerAngles.x));
			if (rampUpCollide > 0 && currentSpeed > maxSpeed * 0.5f) {
				if (rigid.velocity.y > 1f && rampUpRightLean < 30) {
					float antiFatLanding = (stabalizeTrigger <= 5 ? 0 : rampUpPower * 10);
					float newPower = (maxSpeed - currentSpeed) * 5;
					newPower = Mathf.Clamp (newPower, 0, rampUpPower);
					if (Mathf.Abs (rigid.velocity.y) < maxSpeed && !game.exitRamp) {
						rigid.AddForceAtPosition (new Vector3 (0, rampUpPower - newPower + antiFatLanding, 0), transform.position);
					}
				}
			}

			// Going down a ramp the board is pushed into the surface and forward.
			if (rampUpCollide > 0 && rigid.velocity.y < -1f && rampUpRightLean < 30) {
				if (Mathf.Abs (rigid.velocity.y) < maxSpeed) {
					rigid.AddForceAtPosition (new Vector3 (rigid.velocity.x * 2, -rampUpPower, rigid.velocity.z * 2), transform.position);
				}
			}

			// GroundContact zones press the board down at speed unless an ollie is in progress;
			// above 1.2 times max only downward force is used.
			if (groundContactTrigger > 0 && skater.ollie == 0 && currentSpeed > maxSpeed * 0.5f) {
				if (currentSpeed < maxSpeed * 1.2f) {
					rigid.AddForceAtPosition (new Vector3 (rigid.velocity.x, -rampUpPower, rigid.velocity.z), transform.position);
				} else {
					rigid.AddForceAtPosition (new Vector3 (0, -rampUpPower, 0), transform.position);
				}
			}

			// timerOllie only advances here, so it freezes outside skating or before the start.
			timerOllie += Game.deltaTime;

			if (inAir) {
				rigid.angularVelocity = Vector3.zero;

				// Inside a stabilize zone with a recorded entry, a slow tilted board drifts back
				// over the entry point with no horizontal velocity.
				if (stabalizeTrigger > 0 && skater.ollie == 0 && stabalizeEntryPoint != Vector3.zero && !game.exitRamp && !horizontal && currentSpeedXZ < 5) {
					transform.position = Vector3.Lerp (transform.position, new Vector3 (stabalizeEntryPoint.x, transform.position.y, stabalizeEntryPoint.z), 0.1f * Game.deltaTimeFactor);

					rigid.velocity = new Vector3 (0, rigid.velocity.y, 0);
				} else {
					//Tweak Rotation
					Vector3 eulerAngles = transform.rotation.eulerAngles;
					// First 0.1 s of an ollie keeps at least 5 m/s upward, then a forward torque
					// tips the board in two windows with tilt limits of 20 and 50 degrees.
					if (timerOllie < 0.1f) {
						if (rigid.velocity.y < 5f) {
							rigid.velocity = new Vector3 (rigid.velocity.x, 5, rigid.velocity.z);
						}
					} else if (inAir && timerOllie < 0.15f && eulerAngles.z < 20f) {
						rigid.AddTorque (transform.forward * ollieTorque);
					} else if (inAir && timerOllie < 0.2f && eulerAngles.z < 50f) {
						rigid.AddTorque (transform.forward * ollieTorque);
					}

					// Euler angles are moved into -180..180 so the lerp to level does not go the
					// long way; levelling is faster below height 2.5.
					if (timerOllie > 0.3f && !doingBackflip) {
						if (eulerAngles.x > 180) {
							eulerAngles.x -= 360;
						}
						if (eulerAngles.z > 180) {
							eulerAngles.z -= 360;
						}
						eulerAngles.y = rot3dnow;
						float speedLerp = height < 2.5f ? 0.1f : 0.02f;
						transform.rotation = Quaternion.Euler (Vector3.Lerp (eulerAngles, new Vector3 (0f, eulerAngles.y, 0f), speedLerp * Game.deltaTimeFactor));
					}
					// An AirSpeed zone nudges speed and height toward its target, only for motion
					// close to one axis, and never slows the board down.
					if (airSpeedTrigger > 0 && skater.ollie != 0 && timerInAir < 0.5f && rigid.velocity.y > 0f && airSpeedComponent!=null) {
						if (airSpeedComponent.targetVelocity.x > 0f && Mathf.Abs (rigid.velocity.x) > 8f && Mathf.Abs (rigid.velocity.z) < 4f) {
							float vel = airSpeedComponent.targetVelocity.x;
							float height = airSpeedComponent.targetVelocity.y;
							float lerp = Mathf.Abs (rigid.velocity.x) < vel ? 0.2f : 0f;
							rigid.velocity = new Vector3 (Mathf.Lerp (rigid.velocity.x, rigid.velocity.x < 0f ? -vel : vel, lerp), Mathf.Lerp (rigid.velocity.y, height, 0.2f), rigid.velocity.z);
						} else if (airSpeedComponent.targetVelocity.z > 0f && Mathf.Abs (rigid.velocity.z) > 8f && Mathf.Abs (rigid.velocity.x) < 4f) {
							float vel = airSpeedComponent.targetVelocity.z;
							float height = airSpeedComponent.targetVelocity.y;
							float lerp = Mathf.Abs (rigid.velocity.z) < vel ? 0.2f : 0f;
							rigid.velocity = new Vector3 (rigid.velocity.x, Mathf.Lerp (rigid.velocity.y, height, 0.2f), Mathf.Lerp (rigid.velocity.z, rigid.velocity.z < 0f ? -vel : vel, lerp));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// On the ground rot3d is kept in -180..180 and rot3dnow within 180 of it, so turning always
	/// goes the short way.
	/// </summary>
	public void Rotations() {
		if (inAir == false) {
			while (rot3d > 180f) {
				rot3d -= 360;
			}
			while (rot3d < -180f) {
				rot3d += 360;
			}
			while (Mathf.Abs (rot3dnow - rot3d) > 180f && rot3dnow > 0) {
				rot3dnow -= 360f;
			}
			while (Mathf.Abs (rot3dnow - rot3d) > 180f && rot3dnow < 0) {
				rot3dnow += 360f;
			}
		}

		float speedScale = Game.deltaTimeFactor;		
		Vector3 angles = transform.rotation.eulerAngles;		
		if (inAir) {
			if (skater.trick == 0) {
				rot3dspeed = rot3dspeedAirNoTrick;
			} else {
				rot3dspeed = rot3dspeedAir * currentBoard.attributeRotationAir.value;
			}
			if (!inAirPrev) {
				inAirStartRot3d = rot3dnow;
			}
		}

		float useRot3dSpeed = rot3dspeed;

		if (!inAir) {
			rot3dspeed = rot3dspeedGround;
			// Turn rate drops slightly with speed, to 0.9 of its base at max speed; grinding
			// doubles it and land state 2 halves it.
			useRot3dSpeed = rot3dspeed * (maxSpeed - currentSpeed * 0.1f) / maxSpeed;
			if (isGrinding) {
				useRot3dSpeed *= 2f;
			} else if (skater.land == 2) {
				useRot3dSpeed *= 0.5f;
			}
		}
		useRot3dSpeed = useRot3dSpeed * speedScale;

		float rot3dPrev = rot3dnow;
		// While far from the target the heading moves one step and lean builds 1 per scaled step
		// up to 20; once within a step it snaps and the lean decays back to 0.
		if (Mathf.Abs (rot3dnow - rot3d) >= useRot3dSpeed) {
			if (!doingBackflip)
				rot3dnow += rot3dnow < rot3d ? useRot3dSpeed : -useRot3dSpeed;
			leanover += (rot3dnow < rot3d ? 1 : -1) * speedScale;
			leanover = Mathf.Clamp (leanover, -20, 20);
		} else {
			rot3dnow = rot3d;
			if (leanover < -speedScale) {
				leanover += speedScale;
			} else if (leanover > speedScale) {
				leanover -= speedScale;
			} else {
				leanover = 0;
			}
		}

		// In the air the board turns only by this step's heading change, clamped; a backflip also
		// rolls about world forward each step.
		if (inAir && !isGrinding) {
			rigid.maxAngularVelocity = 30;
			transform.Rotate (Vector3.up, Mathf.Clamp (rot3dnow - rot3dPrev, -useRot3dSpeed, useRot3dSpeed), Space.World);

			if (doingBackflip)
				transform.Rotate (Vector3.forward, useRot3dSpeed, Space.World);
		} else if (isGrinding) {
			if (angles.x > 180) {
				angles.x -= 360;
			}
			if (angles.z > 180) {
				angles.z -= 360;
			}
			angles.y = rot3dnow;
			// While grinding, pitch and roll are eased to level with yaw set to the applied
			// heading.
			transform.rotation = Quaternion.Euler (Vector3.Lerp (angles, new Vector3 (0f, angles.y, 0f), 0.1f));
		} else if (horizontal) {
			// Level ground snaps yaw straight to the applied heading; on slopes the turn is
			// clamped to the ground rate.
			transform.Rotate (Vector3.up, Mathf.DeltaAngle (transform.rotation.eulerAngles.y, rot3dnow), Space.World);
		}	else {
			transform.Rotate(Vector3.up, Mathf.Clamp(rot3dnow - rot3dPrev, -rot3dspeedGround, rot3dspeedGround), Space.World);
		}

		// Lean is shown by rolling only the deck, not the physics body.
		deck.localRotation = Quaternion.Euler(leanover, deck.localRotation.eulerAngles.y, deck.localRotation.eulerAngles.z);
	}

	public void PlayDust() {
		dustParticles.transform.position = transform.position;
		dustParticles.Play();
	}

	#region skidmarks
	public SkidMark skidMarkRearRight;
	public SkidMark skidMarkRearLeft;

	/// <summary>
	/// Sharp leans at speed leave marks on one wheel each; a hard landing in land state 2 marks
	/// both.
	/// </summary>
	private void DrawSkidMarks() {
		bool skid = skater.land == 2 && timerHardLanding > 0f;
		skidMarkRearLeft.shouldMark = hasFullGroundContact() && currentSpeed > 5f && (leanover < -2f || leanover > 15f) ? true : skid;
		skidMarkRearRight.shouldMark = hasFullGroundContact() && currentSpeed > 5f && (leanover > 2f || leanover < -15f) ? true : skid;
	}
	#endregion

	/// <summary>
	/// Bob of 0.05 at 6 radians per second, held flat during tricks, with the deck kept 0.1 above
	/// the mesh.
	/// </summary>
	private void AnimHover() {
		float hoverOffset = 0f;

		if (skater.trick == 0)
		{
			hoverOffset = Mathf.Sin(Time.timeSinceLevelLoad * 6) * 0.05f;
		}

		mesh.localPosition = new Vector3(mesh.localPosition.x, hoverOffset, mesh.localPosition.z);
		deck.localPosition = new Vector3(deck.localPosition.x, hoverOffset + 0.1f, deck.localPosition.z);
	}

	/// <summary>
	/// Negating both x and z scale equals a 180-degree turn of the mesh, so only the body and
	/// heading flip while the board looks unchanged.
	/// </summary>
	public void SwitchGoofy() {
		rot3d += 180f;
		rot3dnow += 180f;
		transform.Rotate(0, 180, 0);
		mesh.localScale = new Vector3(-mesh.localScale.x, mesh.localScale.y, -mesh.localScale.z);
	}

	/// <summary>
	/// "GroundCar" also starts with "Ground", so cars count as floor and are shaken on contact.
	/// </summary>
	void OnCollisionEnter(Collision other) {
		if (other.collider.material.name.StartsWith("RampUp")) {
			rampUpCollide++;
		} else if (other.collider.material.name.StartsWith("Ground") || other.collider.material.name.StartsWith("Default")) {
			floorCollide++;
		} else if(other.collider.material.name.StartsWith("Rail")) {
			railCollide++;
		}
		if (other.collider.material.name.StartsWith("GroundCar")) {
			if (other.transform.parent.GetComponent<Car>() != null) {
				other.transform.parent.GetComponent<Car>().Shake();
			}
		}
	}

	void OnCollisionExit(Collision other) {
		if (rampUpCollide > 0 && other.collider.material.name.StartsWith("RampUp")) {
			rampUpCollide--;
		} else if (floorCollide > 0 && other.collider.material.name.StartsWith("Ground") || other.collider.material.name.StartsWith("Default")) {
			floorCollide--;
		} else if (railCollide > 0 && other.collider.material.name.StartsWith("Rail")) {
			railCollide--;
		}
	}

	/// <summary>
	/// Off the course when inside a FallOffCube zone, or when low, falling fast and airborne long
	/// enough.
	/// </summary>
	public bool IsOffCube() {
		return fallOffCubeTrigger > 0 || (rigid.position.y < Defs.kFallOffY && rigid.velocity.y < Defs.kFallOffSpeedY && (timerInAir > Defs.kFallOffAirTime));
	}

	/// <summary>
	/// Last AirSpeed zone entered; it is not cleared on exit, so Velocity also checks
	/// airSpeedTrigger.
	/// </summary>
	AirSpeedTrigger airSpeedComponent;
	void OnTriggerEnter(Collider other) {
		if (other.material.name.StartsWith("AirStabalize")) {
			// The entry point is only taken on the first of nested zones, and only when rising
			// with pitch under 30 degrees.
			if (stabalizeTrigger == 0) {
				float xrotation = Mathf.Abs (Mathf.DeltaAngle (0f, transform.rotation.eulerAngles.x));
				if (rigid.velocity.y > 0.1f && xrotation < 30) {
					stabalizeEntryPoint = transform.position;
				} else {
					stabalizeEntryPoint = Vector3.zero;
				}
			}
			stabalizeTrigger++;
		} else if (other.material.name.StartsWith("FallOffCube")) {
			fallOffCubeTrigger++;
		} else if (other.material.name.StartsWith("GroundContact")) {
			groundContactTrigger++;
		} else if (other.material.name.StartsWith("NoCrash")) {
			noCrashTrigger++;
		} else if (other.material.name.StartsWith("CameraMoveUp")) {
			cameraMoveUpTrigger++;
		} else if (other.material.name.StartsWith("CameraMaxX")) {
			cameraMaxXTrigger++;
		} else if(other.material.name.StartsWith("AirSpeed")) {
			airSpeedTrigger++;
			airSpeedComponent = other.transform.GetComponent<AirSpeedTrigger>();
		}

		if (game.isTutor && other.material.name.StartsWith("TutorialTrigger")) {
			// The character after the 15-character "TutorialTrigger" prefix picks one of the five
			// counters.
			int iTrigger = int.Parse(other.material.name.Substring(15, 1));
			tutorTrigger[iTrigger]++;
		}

		bool skaterIsSkating = skater.isSkating;

		// Remote copies cannot activate multipliers, so each is only triggered by its own player.
		if (NetworkManager.Instance.IsMultiPlayer() && gameSynchronizer.GetPlayerState(photonView) == PlayerState.MultiplayerRemote)
		{
			skaterIsSkating = false;
		}

		if (skaterIsSkating && other.material.name.StartsWith("Multiplier") && other.transform.GetComponent<Multiplier>() != null) {
			Multiplier multiplier = other.transform.GetComponent<Multiplier>();
			game.ActivateMultiplier(multiplier, false);
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.material.name.StartsWith("AirStabalize")) {
			stabalizeTrigger--;
		} else if (other.material.name.StartsWith("FallOffCube")) {
			fallOffCubeTrigger--;
		} else if (other.material.name.StartsWith("GroundContact")) {
			groundContactTrigger--;
		} else if (other.material.name.StartsWith("NoCrash")) {
			noCrashTrigger--;
		} else if (other.material.name.StartsWith("CameraMoveUp")) {
			cameraMoveUpTrigger--;
		} else if (other.material.name.StartsWith("CameraMaxX")) {
			cameraMaxXTrigger--;
		} else if(other.material.name.StartsWith("AirSpeed")) {
			airSpeedTrigger--;
		}

		if (game.isTutor && other.material.name.StartsWith("TutorialTrigger")) {
			int iTrigger = int.Parse(other.material.name.Substring(15, 1));
			tutorTrigger[iTrigger]--;
		}

		// Records the parent of the last DominationTrigger left.
		if (other.material.name.StartsWith("DominationTrigger")) {
			lastTouchedRamp = other.gameObject.transform.parent.gameObject;
		}
	}
}
