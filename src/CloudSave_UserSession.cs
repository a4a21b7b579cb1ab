/// <summary>
/// The signed-in player's session. The sign-in service is not rebuilt here: what it saved is what
/// the host sets.
/// </summary>
public class CloudSave_UserSession
{
	/// <summary>
	/// The active tournament as saved by the session, empty when there is none.
	/// </summary>
	public static string active_tournament_info_saved = string.Empty;
}
