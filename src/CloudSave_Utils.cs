/*
 * Helpers for the addresses of the game's servers.
 */
using System;

public class CloudSave_Utils
{
	/// <summary>
	/// An http:// address becomes https://; any other stays as it is.
	/// </summary>
	public static string GetUrlWithSecureProtocol(string url)
	{
		if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			return "https://" + url.Substring("http://".Length);
		return url;
	}
}
