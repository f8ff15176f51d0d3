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

	/// <summary>The callbacks that PhotonNetwork sends by name to all live behaviours go to the methods its subclasses declare.</summary>
	public class PunBehaviour : MonoBehaviour
	{
	}
}
