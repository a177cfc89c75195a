// Replacement for uLobby's accounts: the account this client logged in to the lobby with
// (AccountManager), and the lobby-side view of the peers' accounts (AccountManager.Master). The lobby
// server stand-in (StandIns.LobbyServerStandIn) keeps the accounts and answers the login requests.
using System;

namespace uLobby
{
	public enum LoginError
	{
		AccountNotFound,
		WrongPassword,
		AlreadyLoggedIn,
		LoginTimeout
	}

	public class AccountID
	{
		public readonly string value;

		public AccountID(string value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			return value;
		}
	}

	public interface IAccount
	{
		AccountID id { get; }
	}

	public class Account : IAccount
	{
		internal Account(AccountID id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public AccountID id { get; private set; }
		public string name { get; private set; }

		/// <summary>The account's name (the game server stand-in takes it as the player's name).</summary>
		public override string ToString()
		{
			return name;
		}
	}

	public static class AccountManager
	{
		public static event Action<Account> OnAccountLoggedIn;
		public static event Action<Account> OnAccountLoggedOut;

		public static bool isLoggedIn { get { return loggedInAccount != null; } }

		/// <summary>The account this client is logged in with; null when none.</summary>
		public static Account loggedInAccount { get; private set; }

		internal static void HostLoggedIn(Account account)
		{
			loggedInAccount = account;
			if (OnAccountLoggedIn != null)
				OnAccountLoggedIn(account);
		}

		internal static void HostLoggedOut()
		{
			var account = loggedInAccount;
			if (account == null)
				return;
			loggedInAccount = null;
			if (OnAccountLoggedOut != null)
				OnAccountLoggedOut(account);
		}

		internal static void HostReset()
		{
			loggedInAccount = null;
			OnAccountLoggedIn = null;
			OnAccountLoggedOut = null;
		}

		/// <summary>The lobby's side: the accounts its peers are logged in with.</summary>
		public static class Master
		{
			/// <summary>Null when the peer has no logged-in account.</summary>
			public static Account GetLoggedInAccount(LobbyPeer peer)
			{
				return peer != null && peer.server != null ? peer.server.AccountOf(peer) : null;
			}

			public static void LogOut(LobbyPeer peer)
			{
				if (peer != null && peer.server != null)
					peer.server.LogOut(peer);
			}
		}
	}
}
