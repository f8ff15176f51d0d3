// Stand-in for Photon PUN classic (1.x): PhotonView (RPCs by [PunRPC] method name) and the Photon.MonoBehaviour / Photon.PunBehaviour bases.
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;
	/// <summary>Actor number of the owning player; 0 for a view placed in the scene.</summary>
	public int ownerId;
	public object[] instantiationData;

	public PhotonPlayer owner { get { return PhotonServer.FindPlayer(ownerId); } }

	/// <summary>The local player owns it, or it is a scene view and the local player is the master client.</summary>
	public bool isMine
	{
		get { return (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (ownerId == 0 && PhotonNetwork.isMasterClient); }
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonServer.SendRpc(this, methodName, target, parameters ?? new object[0]);
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	/// <summary>Has each callback that PhotonNetwork sends by name to all live behaviours.</summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLobbyStatisticsUpdate() { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
	}
}
