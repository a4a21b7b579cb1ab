/// <summary>
/// The platform and edition the game is built for. This is the desktop build: it has a keyboard
/// and none of the store, phone or console platforms.
/// </summary>
public class Platform
{
    public static bool iOS = false;
    public static bool android = false;
    public static bool google = false;
    public static bool amazonAppstore = false;
    public static bool amazonUnderground = false;
    public static bool androidAppsClub = false;
    public static bool androidLeTang = false;
    public static bool androidXiaomi = false;
    public static bool cafeBazaar = false;
    public static bool steam = false;
    public static bool winStore = false;
    public static bool winPhone = false;
    public static bool macOsStandalone = false;
    public static bool keyboardAvailable = true;
    public static bool testVersionWithoutSaves = false;
}
