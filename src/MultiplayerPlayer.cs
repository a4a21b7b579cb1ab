using System;

/// <summary>
/// A player of the match: the clan, the revenge flags, and whether the player has left.
/// </summary>
[Serializable]
public class MultiplayerPlayer
{
	public string clanTag = string.Empty;
	public bool revengeRequested;
	public bool revengeReady;
	public bool left;
}
