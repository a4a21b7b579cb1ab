using System;
using UnityEngine;

/// <summary>
/// The mission's in-game interface; its window holds the game controls.
/// </summary>
[Serializable]
public class UI_Ingame : MonoBehaviour
{
	public GameObject window;

	[NonSerialized]
	static UI_Ingame instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public static GameObject GetWindow()
	{
		return instance ? instance.window : null;
	}
}
