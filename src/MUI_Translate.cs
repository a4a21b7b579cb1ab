using UnityEngine;

/// <summary>
/// A label that shows the text of its key in the current language.
/// </summary>
[System.Serializable]
public class MUI_Translate : MonoBehaviour
{
    public string key;

    public void Start()
    {
        Translate();
    }

    public void Translate()
    {
        GetComponent<TextMesh>().text = Trl.Get(key);
    }
}
