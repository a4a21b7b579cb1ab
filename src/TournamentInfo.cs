using System;

/// <summary>
/// The tournament the player takes part in.
/// </summary>
[Serializable]
public class TournamentInfo
{
	public string id;
	public string name;
}
