/// <summary>
/// Where the cloud-save screens live.
/// </summary>
public class CloudSave_Config
{
    public static string cloudSaveSceneName = "CloudSave";
}
