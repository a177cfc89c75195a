// Replacement for the uLink networking library (uLink): its enums.

namespace uLink
{
	/// <summary>
	/// uLink's connection errors. Values from UserDefined1 (128) to 255 are left to the game for its own
	/// codes (the game's GameConnectionError is a byte enum cast into this one).
	/// </summary>
	public enum NetworkConnectionError : byte
	{
		NoError = 0,
		InternalDirectConnectFailed = 1,
		EmptyConnectTarget = 2,
		IncorrectParameters = 3,
		CreateSocketOrThreadFailure = 4,
		AlreadyConnectedToAnotherServer = 5,
		ConnectionFailed = 15,
		AlreadyConnectedToServer = 16,
		TooManyConnectedPlayers = 18,
		RSAPublicKeyMismatch = 21,
		ConnectionBanned = 22,
		InvalidPassword = 23,
		DetectedDuplicatePlayerID = 24,
		NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71,
		NATPunchthroughFailed = 73,
		IncompatibleVersions = 74,
		ConnectionTimeout = 75,
		LimitedPlayers = 76,
		IsAuthoritativeServer = 77,
		ApprovalDenied = 78,
		UserDefined1 = 128,
	}

	public enum NetworkDisconnection : byte
	{
		Disconnected = 0,
		LostConnection = 1,
	}

	public enum NetworkStatus : byte
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Disconnecting = 3,
	}

	public enum NetworkStateSynchronization : byte
	{
		Off = 0,
		Reliable = 1,
		Unreliable = 2,
		ReliableDeltaCompressed = 3,
	}

	public enum RPCMode : byte
	{
		Server = 0,
		Others = 1,
		All = 2,
		Owner = 3,
		OthersExceptOwner = 4,
		AllExceptOwner = 5,
	}
}
