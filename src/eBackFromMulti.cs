/// <summary>
/// How a multiplayer match ended for the local player.
/// </summary>
public enum eBackFromMulti
{
	Victory,
	Fail,
	Draw
}
