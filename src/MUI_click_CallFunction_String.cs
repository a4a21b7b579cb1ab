using UnityEngine;

/// <summary>
/// A button that, clicked, calls functionName on its target with its string parameter.
/// </summary>
[System.Serializable]
public class MUI_click_CallFunction_String : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public string param = string.Empty;

    public void SetParam(string newParam)
    {
        param = newParam;
    }

    public void Click()
    {
        target.SendMessage(functionName, param);
    }
}
