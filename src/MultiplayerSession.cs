/// <summary>
/// What the multiplayer lobby needs to know when it opens again.
/// </summary>
public class MultiplayerSession
{
	/// <summary>
	/// Set by the mission screen on its way back to the lobby: whether the match was a quick start.
	/// </summary>
	public static bool comingBackFromMultiplayerMission;

	public static void SetIsComingBackFromMultiplayerMission(bool quickStart)
	{
		comingBackFromMultiplayerMission = quickStart;
	}
}
