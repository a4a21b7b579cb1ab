/*
 * Shows the open button only while an OfferWall exists and reports it visible, changing the
 * button's active state only on a change.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OfferWall_OpenButton : MonoBehaviour
{
	public GameObject button;

	public void Start()
	{
		button.SetActive(false);
	}

	public void Update()
	{
		bool isVisible = false;
		
		if (OfferWall.instance != null)
		{
			if (OfferWall.instance.IsOpenButtonVisible())
			    isVisible = true;
		}

		if (isVisible != button.activeSelf)
			button.SetActive(isVisible);
	}
}
