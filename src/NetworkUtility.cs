using System.Text;
using NetworkConnectionError = uLink.NetworkConnectionError;

/// <summary>
/// Readable text for uLink's network errors.
/// </summary>
public static class NetworkUtility
{
	/// <summary>
	/// The error's name as words, e.g. ConnectionFailed gives "Connection failed", and
	/// RSAPublicKeyMismatch "RSA public key mismatch".
	/// </summary>
	public static string GetErrorString(NetworkConnectionError error)
	{
		string name = error.ToString();
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < name.Length; ++i) {
			char c = name[i];
			bool upper = char.IsUpper(c);
			bool prevUpper = i > 0 && char.IsUpper(name[i - 1]);
			bool nextUpper = i + 1 < name.Length && char.IsUpper(name[i + 1]);
			bool nextLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
			// A new word: a capital after a small letter, or the capital after an acronym (P of RSAPublic).
			if (i > 0 && upper && (!prevUpper || nextLower)) {
				text.Append(' ');
			}
			// Acronyms (RSA, NAT, ID) keep their capitals; other words go small after the first.
			bool acronym = upper && !nextLower && (prevUpper || nextUpper);
			text.Append(i == 0 || acronym ? c : char.ToLowerInvariant(c));
		}
		return text.ToString();
	}
}
