/*
 * Finds out whether the app with bundleID is installed, reports once through resultCallback and
 * then removes its object. A desktop has no list of installed apps, so the answer comes from
 * OfferWall's editor test installs.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CheckAppInstalled : MonoBehaviour
{
	public string bundleID;
	public string customParam;
	public Action<CheckAppInstalled> resultCallback;
	public bool isInstalled;

	public void Start()
	{
		isInstalled = OfferWall.IsEditorFakeInstalled(bundleID);
		if (resultCallback != null)
			resultCallback(this);
		Destroy(gameObject);
	}
}
