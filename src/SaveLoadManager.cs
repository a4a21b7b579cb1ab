/// <summary>
/// Continues a saved game from the main menu.
/// </summary>
public class SaveLoadManager
{
    /// <summary>
    /// Loads the map of the saved current mission; false when no mission is saved.
    /// </summary>
    public static bool LoadLastMissionFromMainMenu()
    {
        if( Player.GetCurrentMission().Length == 0 )
            return false;
        LoadingLevel.LoadLevel(Player.GetMapSceneName(Player.GetCurrentRace()), false);
        return true;
    }

    public static eRace GetLastBaseRace()
    {
        return Player.GetCurrentRace();
    }
}
