using System;
using UnityEngine;

/// <summary>
/// The screen's fade overlay. Out shows it with its text and darkens it to black over the given
/// seconds; with no overlay in the scene the static calls do nothing.
/// </summary>
[System.Serializable]
public class MUI_Fade : MonoBehaviour
{
    public TextMesh text;

    static MUI_Fade instance;
    float fadeStart;
    float fadeTime;

    public void Awake()
    {
        instance = this;
        renderer.enabled = false;
        text.gameObject.SetActive(false);
    }

    public void OnDestroy()
    {
        if( instance == this )
            instance = null;
    }

    public static void SetText(string s)
    {
        if( instance )
            instance.text.text = s;
    }

    public static void Out(float seconds)
    {
        if( ! instance )
            return;
        instance.fadeStart = Time.time;
        instance.fadeTime = seconds;
        instance.renderer.enabled = true;
        instance.text.gameObject.SetActive(true);
        instance.Update();
    }

    public void Update()
    {
        if( renderer.enabled )
            renderer.material.color = new Color(0, 0, 0, fadeTime > 0 ? Math.Min((Time.time - fadeStart) / fadeTime, 1f) : 1f);
    }
}
