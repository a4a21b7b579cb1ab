/// <summary>
/// Stand-in for the cloud-save sign-in, whose service is not rebuilt here: a login runs only
/// while the host sets loggingIn.
/// </summary>
public class CloudSave_Controller
{
    public static readonly CloudSave_Controller Instance = new CloudSave_Controller();

    public bool loggingIn;

    public bool IsLoggingIn()
    {
        return loggingIn;
    }
}
