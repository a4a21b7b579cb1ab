/*
 * The dialogue window of the missions: Show opens it with a text in the current language, and a
 * click on its button closes it. Without a dialogue in the scene nothing opens.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Dialogue : MonoBehaviour
{
	public GameObject window;
	public TextMesh text;

	[NonSerialized]
	private static Dialogue instance;

	public void Awake()
	{
		instance = this;
		window.SetActive(false);
	}

	public static void Show(string key)
	{
		if (instance == null)
			return;
		instance.text.text = Trl.Get(key);
		instance.window.SetActive(true);
	}

	public static bool IsOpen()
	{
		return instance != null && instance.window.activeSelf;
	}

	public void OnClickClose()
	{
		window.SetActive(false);
	}
}
