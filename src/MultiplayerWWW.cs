/// <summary>
/// Reads what the multiplayer server sent.
/// </summary>
public class MultiplayerWWW
{
	/// <summary>
	/// The tournament from its saved text, "id|name".
	/// </summary>
	public static TournamentInfo ParseTournamentInfo(string text)
	{
		string[] parts = text.Split('|');
		return new TournamentInfo { id = parts[0], name = parts.Length > 1 ? parts[1] : string.Empty };
	}
}
