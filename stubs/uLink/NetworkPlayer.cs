// Replacement for the uLink networking library (uLink): NetworkPlayer, NetworkViewID, NetworkMessageInfo.

namespace uLink
{
	/// <summary>A peer of the connection: the server is 0, clients 1 and up, unassigned -1 (not connected).</summary>
	public struct NetworkPlayer
	{
		public static readonly NetworkPlayer server = new NetworkPlayer(0);
		public static readonly NetworkPlayer unassigned = new NetworkPlayer(-1);

		public readonly int id;

		public NetworkPlayer(int id)
		{
			this.id = id;
		}

		/// <summary>Round trip in ms: in process a message takes a frame each way.</summary>
		public int averagePing
		{
			get { return id < 0 ? 0 : (int)(2 * UnityEngine.Host.FixedStep * 1000); }
		}

		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.id == rhs.id; }
		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.id != rhs.id; }
		public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return id.ToString(); }
	}

	/// <summary>Identifies a network view across the connection; 0 is unassigned.</summary>
	public struct NetworkViewID
	{
		public readonly int id;

		public NetworkViewID(int id)
		{
			this.id = id;
		}

		public override bool Equals(object other) { return other is NetworkViewID && ((NetworkViewID)other).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	/// <summary>What came with a message: who sent it, when (Network.time at the sender) and to which view.</summary>
	public class NetworkMessageInfo
	{
		public readonly NetworkPlayer sender;
		public readonly double timestamp;
		public readonly NetworkView networkView;

		public NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView networkView)
		{
			this.sender = sender;
			this.timestamp = timestamp;
			this.networkView = networkView;
		}
	}
}
