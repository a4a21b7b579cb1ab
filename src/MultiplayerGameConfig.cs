using System;

/// <summary>
/// The rules the match was set up with.
/// </summary>
[Serializable]
public class MultiplayerGameConfig
{
	public bool clansOnlyGame;
}
