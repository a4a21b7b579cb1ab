/// <summary>
/// The races a player can lead.
/// </summary>
public enum eRace
{
    human
}
