/*
 * Saves the player data with Player.SaveToDisk or clears it with Player.ClearSave(true), then
 * shows a translated confirmation in textMessage.
 */
using UnityEngine;

[System.Serializable]
public class MenuWindow : MonoBehaviour
{
    public TextMesh textMessage;

    public void Start()
    {
    }

    public void Update()
    {
    }

    public void Save()
    {
        Player.SaveToDisk();
        textMessage.text = Trl.Get("tGameSavedInfo");
    }

    public void ClearSave()
    {
        Player.ClearSave(true);
        textMessage.text = Trl.Get("tSaveDeletedInfo");
    }
}
