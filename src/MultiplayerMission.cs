/// <summary>
/// The turn and the camera of a multiplayer mission. The turns come from the game's server, which
/// is not rebuilt here: whose turn it is is what the host sets.
/// </summary>
public class MultiplayerMission
{
	public static bool currentTurnOfLocalPlayer = true;
	static bool cameraLookAtOtherPlayers;

	public static bool IsCurrentTurnOfLocalPlayer()
	{
		return currentTurnOfLocalPlayer;
	}

	public static void OnSetCameraLookAtOtherPlayers(bool lookAtOtherPlayers)
	{
		cameraLookAtOtherPlayers = lookAtOtherPlayers;
	}

	public static bool IsCameraLookAtOtherPlayers()
	{
		return cameraLookAtOtherPlayers;
	}
}
