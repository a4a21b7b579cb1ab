using System;
using UnityEngine;

/// <summary>
/// A check box; isChecked is its state.
/// </summary>
[Serializable]
public class CloudSave_Checkbox : MonoBehaviour
{
	public bool isChecked;
}
