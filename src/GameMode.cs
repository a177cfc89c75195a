using UnityEngine;
using NetworkPlayer = uLink.NetworkPlayer;

/// <summary>
/// Base of the level's rules. The one in the loaded level is ActiveGameMode; it hears GameManager's
/// state changes and players through the Handle… hooks.
/// </summary>
public abstract class GameMode : uLink.MonoBehaviour
{
	public static GameMode ActiveGameMode { get; private set; }

	/// <summary>
	/// Whether a round is on, so marines may spawn and play.
	/// </summary>
	public virtual bool IsPlaying
	{
		get { return true; }
	}

	protected virtual void Awake()
	{
		ActiveGameMode = this;
		if (GameManager.Instance != null) {
			GameManager.Instance.BeforeGameStateChanged += HandleBeforeGameStateChanged;
			GameManager.Instance.GameStateChanged += HandleGameStateChanged;
			GameManager.Instance.PlayerJoined += HandlePlayerJoined;
			GameManager.Instance.PlayerLeft += HandlePlayerLeft;
		}
	}

	void OnDestroy()
	{
		if (GameManager.Instance != null) {
			GameManager.Instance.BeforeGameStateChanged -= HandleBeforeGameStateChanged;
			GameManager.Instance.GameStateChanged -= HandleGameStateChanged;
			GameManager.Instance.PlayerJoined -= HandlePlayerJoined;
			GameManager.Instance.PlayerLeft -= HandlePlayerLeft;
		}
		if (ActiveGameMode == this) {
			ActiveGameMode = null;
		}
	}

	// GameManager events

	protected virtual void HandleBeforeGameStateChanged(GameManager.GameState oldState, GameManager.GameState newState)
	{
	}

	protected virtual void HandleGameStateChanged(GameManager.GameState oldState, GameManager.GameState newState)
	{
	}

	protected virtual void HandlePlayerJoined(NetworkPlayer player, bool newPlayer)
	{
	}

	protected virtual void HandlePlayerLeft(NetworkPlayer player)
	{
	}

	// Controller events

	public virtual void PlayerInitialized(MarineController controller)
	{
	}

	public virtual void KillsChanged(MarineController controller)
	{
	}

	// GUI, drawn by GameUI

	public virtual void OnGameUI(bool showNames)
	{
	}
}
