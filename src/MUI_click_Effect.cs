using System;
using UnityEngine;

/// <summary>
/// The click effect of a button; a disabled button takes no clicks and shows its text faded.
/// </summary>
[Serializable]
public class MUI_click_Effect : MonoBehaviour
{
	public bool clickEnabled = true;

	public virtual void SetEnabled(bool enable)
	{
		clickEnabled = enable;
		TextMesh text = GetComponentInChildren<TextMesh>();
		if (text)
		{
			Color c = text.color;
			c.a = enable ? 1f : 0.5f;
			text.color = c;
		}
	}
}
