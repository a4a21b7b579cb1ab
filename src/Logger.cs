/*
 * Log and Error take a message and do nothing with it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Logger : MonoBehaviour
{
	public static void Log(string s)
	{
	}

	public static void Error(string s)
	{
	}
}
