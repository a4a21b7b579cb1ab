using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The multiplayer match in play: its config, its players as they were at the start, and the
/// figures of the match. The lobby creates it and it lives across scene loads until the network
/// shuts down. The game's server is not rebuilt here: what the other players do, like asking for
/// revenge or leaving, is what the host sets on their MultiplayerPlayer.
/// </summary>
[Serializable]
public class MultiplayerGame : MonoBehaviour
{
	[NonSerialized]
	public static MultiplayerGame instance;

	public MultiplayerGameConfig gameConfig = new MultiplayerGameConfig();
	public MultiplayerPlayer[] playersOnStart = new MultiplayerPlayer[0];
	public int localPlayerIndex;
	public bool quickStartGameMode;

	public float totalDealtDamage;
	public float totalReceivedDamage;
	public float damageRewardGold;
	public float victoryRewardGold;
	public float chestLootedGold;
	public int chestLootedScrollsCount;
	public int chestLootedPotionsCount;
	public float scorePoints;
	public float tournamentPoints;

	public virtual void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public static void ShutdownNetwork()
	{
		if (instance) Destroy(instance.gameObject);
	}

	public virtual MultiplayerGameConfig GetGameConfig() { return gameConfig; }
	public virtual MultiplayerPlayer[] GetAllPlayersOnStart() { return playersOnStart; }
	public virtual MultiplayerPlayer GetLocalPlayer() { return localPlayerIndex < playersOnStart.Length ? playersOnStart[localPlayerIndex] : null; }
	public virtual bool IsQuickStartGameMode() { return quickStartGameMode; }

	public virtual float GetTotalDealtDamage() { return totalDealtDamage; }
	public virtual float GetTotalReceivedDamage() { return totalReceivedDamage; }
	public virtual float GetFinishMissionDamageRewardGold() { return damageRewardGold; }
	public virtual float GetFinishMissionVictoryRewardGold() { return victoryRewardGold; }
	public virtual float GetFinishMissionChestLootedGold() { return chestLootedGold; }
	public virtual int GetFinishMissionChestLootedScrollsCount() { return chestLootedScrollsCount; }
	public virtual int GetFinishMissionChestLootedPotionsCount() { return chestLootedPotionsCount; }
	public virtual float GetFinishMissionScorePoints() { return scorePoints; }
	public virtual float GetFinishMissionTournamentPoints() { return tournamentPoints; }

	public virtual float GetFinishMissionTotalRewardGold()
	{
		return damageRewardGold + victoryRewardGold + chestLootedGold;
	}

	/// <summary>
	/// Whether the match earned points to send: tournament points, or else score points.
	/// </summary>
	public virtual bool HaveScorePointsToSend(bool tournament)
	{
		return (tournament ? tournamentPoints : scorePoints) > 0;
	}

	public virtual void RequestLocalPlayerRevenge()
	{
		GetLocalPlayer().revengeRequested = true;
	}

	public virtual void SetReadyLocalPlayerRevenge()
	{
		GetLocalPlayer().revengeReady = true;
	}

	public virtual bool IsRevengeRequestedByAnyPlayer()
	{
		return playersOnStart.Any(p => p.revengeRequested);
	}

	public virtual bool IsReadyStartRevengeByLocalPlayer()
	{
		return GetLocalPlayer().revengeReady;
	}

	/// <summary>
	/// A revenge match starts once every player is ready for it.
	/// </summary>
	public virtual bool IsRestartingRevenge()
	{
		return playersOnStart.All(p => p.revengeReady);
	}

	/// <summary>
	/// No revenge once a player has left.
	/// </summary>
	public virtual bool IsRevengePossible()
	{
		return !playersOnStart.Any(p => p.left);
	}
}
