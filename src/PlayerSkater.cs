/*
 * Connects one skater to a network player and mirrors its state between two clients through Photon
 * RPCs. Awake decides whether the skater is the local or the opponent one and links it to the
 * matching NetworkPlayer. If no "Global" object exists, the skater marks itself invalid, which
 * makes OnPhotonInstantiate and FixedUpdate do nothing. The local side changes character, board,
 * turn, faint or trick state and calls a send method, and the other client's PunRPC handler writes
 * the same values into its Stick and Skateboard. FixedUpdate streams the board's airborne rotation
 * while the local player has the turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSkater : MonoBehaviour
{
	public void Awake()
	{
		// Without the Global object the skater cannot register with the game, so it is flagged
		// invalid and left unlinked.
		if (GameObject.Find("Global") == null)
		{
			this.invalid = true;
			Debug.LogError("INVALID PLAYERSKATER");
			return;
		}
		this.HideChatMessage();
		if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false))
		{
			this.photonView = base.GetComponent<PhotonView>();
			base.gameObject.name = "Skater_" + this.photonView.owner.NickName;
			if (this.photonView.isMine)
			{
				Global.global.game.localPlayerSkater = this;
				this.networkPlayer = GameEngineSingleton<NetworkManager>.Instance.localPlayer;
				this.networkPlayer.playerSkater = this;
			}
			else
			{
				Global.global.game.opponentPlayerSkater = this;
				this.networkPlayer = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer;
				this.networkPlayer.playerSkater = this;
				// The opponent takes the start slot the local player does not use: player 2 when
				// the local player is master client, otherwise player 1.
				if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient)
				{
					this.startPosition = Global.global.game.startPositionPlayer2;
				}
				else
				{
					this.startPosition = Global.global.game.startPositionPlayer1;
				}
			}
		}
		else
		{
			// In single player, photonView is not assigned here, so the send methods below return
			// early on their null check.
			Global.global.game.localPlayerSkater = this;
		}
	}

	private void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		if (this.invalid)
		{
			return;
		}
		Global.global.gameSynchronizer.OnPlayerInstantiated(this.photonView.ownerId);
	}

	public void SwitchToNextAnimatedCharacter()
	{
		this.skater.SwitchToNextAnimatedCharacter();
		this.SendSwitchedAnimatedCharacterMessage();
	}

	public void SwitchToPrevAnimatedCharacter()
	{
		this.skater.SwitchToPrevAnimatedCharacter();
		this.SendSwitchedAnimatedCharacterMessage();
	}

	private void SendSwitchedAnimatedCharacterMessage()
	{
		if (this.photonView == null)
		{
			return;
		}
		// The index is read back from storage under "SelectedAnimatedCharacter" (default 0), not
		// from the skater. OthersBuffered keeps the RPC on the server so a client that joins later
		// still receives the choice. The skateboard message below uses plain Others instead.
		int index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter", 0);
		this.photonView.RPC("OnSwitchedAnimatedCharacter", PhotonTargets.OthersBuffered, new object[]
		{
			index
		});
	}

	[PunRPC]
	public void OnSwitchedAnimatedCharacter(int index, PhotonMessageInfo info)
	{
		this.skater.SwitchToAnimatedCharacter(index);
		if (Global.global.hud.menuPrepare.IsOpen)
		{
			Global.global.hud.menuPrepare.UpdatePanelConfiguration();
		}
	}

	public void SwitchToNextSkateboard()
	{
		this.skateboard.SwitchToNextSkateboard();
		this.SendSwitchedSkateboardMessage();
	}

	public void SwitchToPrevSkateboard()
	{
		this.skateboard.SwitchToPrevSkateboard();
		this.SendSwitchedSkateboardMessage();
	}

	private void SendSwitchedSkateboardMessage()
	{
		if (this.photonView == null)
		{
			return;
		}
		int index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard", 0);
		this.photonView.RPC("OnSwitchedSkateboard", PhotonTargets.Others, new object[]
		{
			index
		});
	}

	[PunRPC]
	public void OnSwitchedSkateboard(int index, PhotonMessageInfo info)
	{
		this.skateboard.SwitchToSkateboard(index);
		if (Global.global.hud.menuPrepare.IsOpen)
		{
			Global.global.hud.menuPrepare.UpdatePanelConfiguration();
		}
	}

	public void SetTurn(bool turn, bool silent = false)
	{
		// A crashed skater is revived before the turn flips.
		if (this.skater.HasCrashed())
		{
			this.skater.EndFaint();
		}
		// The old value is captured before it is overwritten, so the round offset is updated only
		// on a real hand-over from true to false.
		bool hadTurn = this.networkPlayer.hasTurn;
		this.networkPlayer.hasTurn = turn;
		if (this.photonView.isMine)
		{
			if (turn)
			{
				Global.global.game.SetRoundStartTime();
				Global.global.hud.ShowOpponentConnectionIssue(false);
			}
			else if (hadTurn)
			{
				Global.global.game.UpdateRoundOffsetTime();
			}
		}
		// ChangeTurn passes silent, so its flip stays local and no OnSetTurn is sent.
		if (!silent)
		{
			this.photonView.RPC("OnSetTurn", PhotonTargets.Others, new object[]
			{
				turn
			});
		}
		this.skater.UpdateWatchState(false);
		this.UpdateEnvironment();
		if (this.skateboard != null)
		{
			this.skateboard.StopRailSparks();
		}
	}

	private void UpdateEnvironment()
	{
		// Score multipliers and the HUD turn flag follow only the non-opponent player, while ride
		// audio is checked for whichever player holds the turn.
		if (this.networkPlayer != null && !this.networkPlayer.isOpponent)
		{
			Global.global.game.ApplyTurnToMultipliers(this.networkPlayer.hasTurn);
			Global.global.hud.isOpponentTurn = !this.networkPlayer.hasTurn;
		}
		if (this.networkPlayer.hasTurn && this.skateboard != null)
		{
			this.skateboard.EnsureCorrectRideAudio();
		}
	}

	[PunRPC]
	public void OnSetTurn(bool turn, PhotonMessageInfo info)
	{
		this.networkPlayer.hasTurn = turn;
		this.UpdateEnvironment();
	}

	public void ChangeTurn()
	{
		this.SetTurn(!this.networkPlayer.hasTurn, true);
	}

	public void FaintCounterpart(Vector3 force)
	{
		this.photonView.RPC("OnFaint", PhotonTargets.Others, new object[]
		{
			force
		});
	}

	[PunRPC]
	public void OnFaint(Vector3 force)
	{
		this.skater.doMultiplayerFaint(force);
	}

	public void EndFaintCounterpart()
	{
		this.photonView.RPC("OnEndFaint", PhotonTargets.Others, new object[0]);
	}

	[PunRPC]
	public void OnEndFaint()
	{
		this.skater.EndFaint();
	}

	public void TrickDataCounterpart(int trick, int trickDefNr, bool boardToFeet, bool boardToHand, Vector3 boardRotation, int messagePoints = -66666666)
	{
		this.photonView.RPC("OnTrickData", PhotonTargets.Others, new object[]
		{
			trick,
			trickDefNr,
			boardToFeet,
			boardToHand,
			boardRotation,
			messagePoints
		});
	}

	[PunRPC]
	public void OnTrickData(int trick, int trickDefNr, bool boardToFeet, bool boardToHand, Vector3 boardRotation, int messagePoints)
	{
		this.skater.trick = trick;
		this.skater.boardToFeet = boardToFeet;
		this.skater.boardToHand = boardToHand;
		this.skater.boardRotation = boardRotation;
		// Trick 0 ends the current trick, and any other value loads the trick definition by
		// trickDefNr.
		if (trick == 0)
		{
			this.skater.EndTrick();
		}
		else
		{
			this.skater.trickDef = GameEngineSingleton<GameProfile>.Instance.GetTrickDefinition(trickDefNr);
		}
		if (messagePoints != -66666666)
		{
			Global.global.game.SetActiveMessagePoints(messagePoints);
		}
	}

	public void HideChatMessage()
	{
		// Cancels a pending Invoke of this method, and Awake calls it to clear any scheduled hide.
		base.CancelInvoke("HideChatMessage");
	}

	public void FixedUpdate()
	{
		if (this.invalid)
		{
			return;
		}
		// Sends only outside playback, when the board is locally owned in multiplayer, the local
		// player has the turn, the board is in the air and the rotation has moved more than 25
		// since the last send. Example: starting from the initial -10000, rotation 30 is sent,
		// then 50 is skipped (difference 20) and 56 is sent.
		if (!Game.playbackModeActive && Mathf.Abs(this.skateboard.rot3dnow - this.lastSentRotation) > 25f && GameEngineSingleton<NetworkManager>.Instance.GetPlayerState(this.skateboard.photonView) == PlayerState.MultiplayerMine && GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn && this.skateboard.inAir)
		{
			this.RotationCounterPart(this.skateboard.rot3dnow);
			this.lastSentRotation = this.skateboard.rot3dnow;
		}
	}

	public void RotationCounterPart(float rotation)
	{
		// The air-start rotation travels with the current rotation, so the receiver's OnRotation
		// overwrites both together.
		this.photonView.RPC("OnRotation", PhotonTargets.Others, new object[]
		{
			rotation,
			this.skateboard.inAirStartRot3d
		});
	}

	[PunRPC]
	public void OnRotation(float rotation, float rotAirStart)
	{
		this.skateboard.rot3dnow = rotation;
		this.skateboard.inAirStartRot3d = rotAirStart;
	}

	public Stick skater;

	public Skateboard skateboard;

	public StartPosition startPosition;

	public NetworkPlayer networkPlayer;

	private bool invalid;

	[HideInInspector]
	public PhotonView photonView;

	public float lastSentRotation = -10000f;
}
