/// <summary>
/// How multiplayer names are shown.
/// </summary>
public class MultiplayerConfig
{
	/// <summary>
	/// A clan tag in brackets, "WOLF" as "[WOLF]".
	/// </summary>
	public static string ClanTag(string tag)
	{
		return "[" + tag + "]";
	}
}
