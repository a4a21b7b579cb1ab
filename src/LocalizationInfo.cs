/// <summary>
/// One language the game is translated into: its code and its name in that language.
/// </summary>
[System.Serializable]
public class LocalizationInfo
{
    public string languageCode;
    public string name;
}
