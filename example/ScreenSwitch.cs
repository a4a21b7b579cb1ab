using UnityEngine;

/// <summary>
/// Scene wiring of the buttons that open and close windows: Show(name) shows the child window of
/// that name and hides the others; an empty name hides them all.
/// </summary>
public class ScreenSwitch : MonoBehaviour
{
    public void Show(string window)
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(transform.GetChild(i).name == window);
    }
}
