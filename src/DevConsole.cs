using UnityEngine;

/// <summary>
/// The developer console: its lines go to the log.
/// </summary>
public class DevConsole
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
