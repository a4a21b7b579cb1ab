using UnityEngine;

/// <summary>
/// The settings, kept in PlayerPrefs: each slider's value under "MUI_" and its name, full when
/// never set.
/// </summary>
public class MUI_data
{
    public static float GetFloat(eSlider slider)
    {
        return PlayerPrefs.GetFloat("MUI_" + slider, 1f);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
