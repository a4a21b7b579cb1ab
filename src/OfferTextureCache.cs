/*
 * An offer icon downloaded once, by its file name; a null texture marks a failed download.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OfferTextureCache
{
	public string iconFile;
	public Texture2D iconTexture;

	public OfferTextureCache(string iconFile, Texture2D iconTexture)
	{
		this.iconFile = iconFile;
		this.iconTexture = iconTexture;
	}
}
