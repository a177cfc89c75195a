/// <summary>
/// The game's own reasons to refuse a connection. They travel in uLink's NetworkConnectionError
/// byte, in the range uLink leaves for user-defined codes, so GameUI reads them back with
/// (GameConnectionError)(byte)error.
/// </summary>
public enum GameConnectionError : byte
{
	PlayerNameInvalid = (byte)uLink.NetworkConnectionError.UserDefined1,
	IncompatibleGameVersion,
	InvalidServerSignature,
	AlreadyConnected,
	SteamUnavailable,
}
