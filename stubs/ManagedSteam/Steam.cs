// Stand-in for the Steam client through ManagedSteam (the managed Steamworks wrapper): no native
// library, no Steam. Whether the client "runs" and the persona name are settings:
//   Steam.ClientRunning (static, stand-in's own): false makes Steam.Initialize throw
//     SteamInitializeFailedException; it starts from the environment variable STEAM_RUNNING
//     ("0", "false", "no" or "off" mean not running; unset means running).
//   Steam.Persona (static, stand-in's own): what Friends.GetPersonaName returns; it starts from the
//     environment variable STEAM_PERSONA, else "SteamUser".
using System;

namespace ManagedSteam
{
	public class Steam
	{
		static bool? clientRunning;
		static string persona;
		static bool loaded;

		/// <summary>Stand-in's own: whether a Steam client runs on this machine.</summary>
		public static bool ClientRunning
		{
			get {
				if (clientRunning == null) {
					string v = (Environment.GetEnvironmentVariable("STEAM_RUNNING") ?? string.Empty).Trim().ToLowerInvariant();
					clientRunning = !(v == "0" || v == "false" || v == "no" || v == "off");
				}
				return clientRunning.Value;
			}
			set { clientRunning = value; }
		}

		/// <summary>Stand-in's own: the persona name of the user logged in to the client.</summary>
		public static string Persona
		{
			get {
				if (persona == null) {
					string v = Environment.GetEnvironmentVariable("STEAM_PERSONA");
					persona = string.IsNullOrEmpty(v) ? "SteamUser" : v;
				}
				return persona;
			}
			set { persona = value; }
		}

		readonly Friends friends = new Friends();
		bool available;

		Steam()
		{
		}

		/// <summary>Loads the API; once loaded, a second call without Shutdown or
		/// ReleaseManagedResources throws AlreadyLoadedException.</summary>
		public static Steam Initialize()
		{
			if (loaded)
				throw new Exceptions.AlreadyLoadedException();
			if (!ClientRunning)
				throw new Exceptions.SteamInitializeFailedException();
			loaded = true;
			var steam = new Steam();
			steam.available = true;
			return steam;
		}

		public bool IsAvailable { get { return available; } }

		public Friends Friends { get { return friends; } }

		/// <summary>Raised for exceptions thrown inside Steam callbacks; the stand-in has none.</summary>
		public event Action<Exception> ExceptionThrown;

		/// <summary>Pumps the Steam callbacks: the stand-in has none to run.</summary>
		public void Update()
		{
		}

		public void Shutdown()
		{
			Release();
		}

		public void ReleaseManagedResources()
		{
			Release();
		}

		void Release()
		{
			if (available) {
				available = false;
				loaded = false;
				ExceptionThrown = null;
			}
		}
	}

	public class Friends
	{
		internal Friends()
		{
		}

		public string GetPersonaName()
		{
			return Steam.Persona;
		}

		/// <summary>The overlay's browser opens the page: the stand-in prints it.</summary>
		public void ActivateGameOverlayToWebPage(string url)
		{
			UnityEngine.Host.Output("[Steam] Overlay opens web page: " + url);
		}
	}
}

namespace ManagedSteam.Exceptions
{
	public class AlreadyLoadedException : Exception
	{
		public AlreadyLoadedException() : base("The Steam API is already loaded.") { }
	}

	public class SteamInitializeFailedException : Exception
	{
		public SteamInitializeFailedException() : base("SteamAPI_Init failed: the Steam client is not running.") { }
	}

	/// <summary>Thrown by the real wrapper on a Steamworks SDK version mismatch; never by the stand-in.</summary>
	public class SteamInterfaceInitializeFailedException : Exception
	{
	}
}
