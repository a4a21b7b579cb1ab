/*
 * One offer of the offer wall as read from the config, with the state of its checks. Strings start
 * empty, as the config may leave them unset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OfferWallItem
{
	public string id = "";
	public string name = "";
	public string description = "";
	public string bundleID = "";
	public string installLink = "";
	public string iconFile = "";
	public Texture2D iconTexture;
	public bool iconTextureDownloadFailed;
	public int goldReward;
	public bool wwwClick;
	public bool gyroscopeRequired;
	public bool rewarded;
	public bool installedCheckReceived;
	public bool installed;
}
