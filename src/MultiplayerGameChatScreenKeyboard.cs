using System;

/// <summary>
/// The chat keyboard of a multiplayer match.
/// </summary>
[Serializable]
public class MultiplayerGameChatScreenKeyboard : ChatScreenKeyboard
{
}
