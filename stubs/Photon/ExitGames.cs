// Stand-in for ExitGames.Client.Photon (Photon's client library): the Hashtable that carries properties, and the protocol and debug-level enums.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's Hashtable: a missing key reads as null rather than throwing.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}

	public enum ConnectionProtocol { Udp }

	public enum DebugLevel { ERROR, WARNING }
}
