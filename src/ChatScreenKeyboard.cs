using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The on-screen keyboard for chat. While it is open the windows in hideShowWindows are hidden;
/// CancelKeyboard closes it and shows them again. A chat that arrives while it is open lights its
/// sign. It also wraps chat lines to the width of the chat.
/// </summary>
[Serializable]
public class ChatScreenKeyboard : MonoBehaviour
{
	/// <summary>
	/// The keyboard with only an input line, for devices whose keyboard covers the screen.
	/// </summary>
	public static bool showInputOnlyKeyboard;

	/// <summary>
	/// The width of a chat line, in world units.
	/// </summary>
	public static float chatLineWidth = 10f;

	public GameObject[] hideShowWindows = new GameObject[0];
	public GameObject receivedChatSign;

	public virtual void OnEnable()
	{
		for (int i = 0; i < hideShowWindows.Length; i++) hideShowWindows[i].SetActive(false);
		receivedChatSign.SetActive(false);
	}

	public virtual void CancelKeyboard()
	{
		gameObject.SetActive(false);
		for (int i = 0; i < hideShowWindows.Length; i++) hideShowWindows[i].SetActive(true);
	}

	public virtual void OnReceivedMultiplayerChat()
	{
		receivedChatSign.SetActive(true);
	}

	/// <summary>
	/// Breaks each line at spaces into pieces that fit chatLineWidth as the template shows them,
	/// each piece keeping its line's team flag, and keeps the newest lineCount pieces.
	/// </summary>
	public static void PrepareWrappedChatLines(TextMesh template, int lineCount, List<string> lines, List<bool> teamOnly, List<string> wrapped, List<bool> wrappedTeamOnly)
	{
		string shown = template.text;
		for (int i = 0; i < lines.Count; i++)
		{
			string piece = string.Empty;
			foreach (string word in lines[i].Split(' '))
			{
				template.text = piece.Length == 0 ? word : piece + " " + word;
				if (piece.Length > 0 && template.renderer.bounds.size.x > chatLineWidth)
				{
					wrapped.Add(piece);
					wrappedTeamOnly.Add(teamOnly[i]);
					template.text = word;
				}
				piece = template.text;
			}
			wrapped.Add(piece);
			wrappedTeamOnly.Add(teamOnly[i]);
		}
		template.text = shown;

		int extra = wrapped.Count - lineCount;
		if (extra > 0)
		{
			wrapped.RemoveRange(0, extra);
			wrappedTeamOnly.RemoveRange(0, extra);
		}
	}
}
