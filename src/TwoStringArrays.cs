/// <summary>
/// Two arrays of the same length, such as keys and their values.
/// </summary>
[System.Serializable]
public class TwoStringArrays
{
    public string[] array1;
    public string[] array2;
}
