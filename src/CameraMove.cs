/*
 * The mission camera; LookAt moves it over a point of the map, keeping its height.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CameraMove : MonoBehaviour
{
	[NonSerialized]
	private static CameraMove instance;

	public void Awake()
	{
		instance = this;
	}

	public static void LookAt(Vector3 position)
	{
		if (instance == null)
			return;
		position.z = instance.transform.position.z;
		instance.transform.position = position;
	}
}
