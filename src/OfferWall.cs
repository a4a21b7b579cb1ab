/*
 * Builds the offer list from downloaded config keys, works out which offers are already rewarded,
 * installed or opened, and decides when the open button should show. A single persistent instance
 * drives this from Update. Once the config download succeeds, it reads the offers and starts a
 * check coroutine. Native offers are answered through CheckAppInstalled callbacks, and web offers
 * are answered from stored clicked flags. Opening an offer clears the state, so the next Update
 * rereads the config and rechecks everything, and then calls the stored refresh callback. Reward,
 * click and test-install flags live in ObscuredPrefs under a prefix plus the offer id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class OfferWall : MonoBehaviour
{
	[NonSerialized]
	public static OfferWall instance;

	/// <summary>
	/// Starts empty so callers never see null; it is replaced wholesale on every (re)read of the
	/// config.
	/// </summary>
	protected OfferWallItem[] offerItems = new OfferWallItem[0];
	protected bool openButtonIsVisible;

	/// <summary>
	/// Started and finished mark the two phases of one check cycle; clearing both makes Update run
	/// a full new cycle.
	/// </summary>
	protected bool appInstalledCheckStarted;
	protected bool appInstalledCheckFinished;
	/// <summary>
	/// Called once when the current check cycle finishes, then cleared, so each InstallApp refresh
	/// fires at most once.
	/// </summary>
	protected ICallable callbackAfterRefresh;

	[NonSerialized]
	protected static System.Collections.Generic.List<OfferTextureCache> textureCache = new System.Collections.Generic.List<OfferTextureCache>();

	/// <summary>
	/// While true, Update does nothing, so no offers are read and the button never shows.
	/// </summary>
	protected bool firstCheckDateNotShow;

	public virtual bool IsOpenButtonVisible()
	{
		if (!Player.HaveGameSave())
			return false;
		return openButtonIsVisible;
	}

	public virtual OfferWallItem[] GetOfferItems()
	{
		return offerItems;
	}

	public virtual bool IsInitializationFinished()
	{
		return appInstalledCheckFinished;
	}

	public virtual void GiveAppReward(OfferWallItem offer, bool addReward)
	{
		// The stored value is the gold amount, but IsAppRewardGiven tests only that the key
		// exists, so any stored value counts as rewarded.
		ObscuredPrefs.SetInt("OfferRewarded_" + offer.id, offer.goldReward);
		offer.rewarded = true;
		
		// Hides the open button once the last unrewarded offer has been claimed.
		if (!IsAnyNotRewardedOffer())
			openButtonIsVisible = false;
	}

	public static bool IsEditorFakeInstalled(string bundleID)
	{
		// Creates a zero entry on first query, so an unknown bundle reads as not installed.
		if (!ObscuredPrefs.HasKey("TestAppInstalled_" + bundleID))
			ObscuredPrefs.SetInt("TestAppInstalled_" + bundleID, 0);
		
		return ObscuredPrefs.GetInt("TestAppInstalled_" + bundleID) != 0;
	}

	public static void FakeEditorInstall(string bundleID)
	{
		ObscuredPrefs.SetInt("TestAppInstalled_" + bundleID, 1);
	}

	public static bool IsWWWOfferClicked(string id)
	{
		// A missing key means never clicked.
		if (ObscuredPrefs.HasKey("WWWOfferClicked_" + id))
		    return (ObscuredPrefs.GetInt("WWWOfferClicked_" + id) != 0);
		return false;
	}

	public static void SetWWWOfferClicked(string id)
	{
		ObscuredPrefs.SetInt("WWWOfferClicked_" + id, 1);
	}

	public virtual IEnumerator InstallApp(OfferWallItem offer, ICallable callbackRefresh)
	{
		Application.OpenURL(offer.installLink);

		// Scaled game time passes before the offer's state is touched.
		yield return new WaitForSeconds(0.5f);

		// A web offer counts as done as soon as its link has been opened; the next check reads
		// this flag as installed.
		if (offer.wwwClick)
			SetWWWOfferClicked(offer.id);

		// Resetting the list and both phase flags makes the next Update reread the config and
		// recheck every offer; the callback runs when that finishes.
		offerItems = new OfferWallItem[0];
		openButtonIsVisible = false;
		appInstalledCheckStarted = false;
		appInstalledCheckFinished = false;
		callbackAfterRefresh = callbackRefresh;
	}

	public void Awake()
	{
	    // Only the first instance lives and persists across scene loads; later copies destroy
	    // their whole GameObject.
	    if (instance == null)
        {
		    instance = this;

		    DontDestroyOnLoad(gameObject);
		}
	    else
		    Destroy(gameObject);
	}

	public void OnDestroy()
	{
		// Only the current singleton clears the static, so destroying a rejected duplicate leaves
		// the live instance in place.
		if (instance == this)
			instance = null;
	}

	public void Start()
	{

	}

	public void Update()
	{
		if (firstCheckDateNotShow)
			return;

		if (!appInstalledCheckStarted)
		{
			// Waits until the config download has both finished and succeeded; a failed download
			// leaves the offer wall idle.
			if (!GameConfig.IsConfigDownloadAttemptFinished())
				return;
			
			if (!GameConfig.IsCurrentConfigDownloadConnectionSucceeded())
				return;
			
			appInstalledCheckStarted = true;
			
			offerItems = ReadOffersFromConfig();
			// The coroutine runs up to its first yield right here, so every offer's rewarded flag
			// is set before the check below.
			StartCoroutine_Auto(StartCheckOfferInstalledRewarded());
			
			// With no unrewarded offers (including an empty list), the cycle ends at once with the
			// button hidden, and there are no checks to wait for.
			if (!IsAnyNotRewardedOffer())
			{
				openButtonIsVisible = false;

				appInstalledCheckFinished = true;
				if (callbackAfterRefresh != null)
				{
					callbackAfterRefresh.Call(new object[0]);
					callbackAfterRefresh = null;
				}
			}
		}

		// Otherwise the cycle ends on the first frame when every unrewarded offer has an answer,
		// and only then does the button appear.
		if (appInstalledCheckStarted && !appInstalledCheckFinished && AreAllInstallCheckReceived())
		{
			appInstalledCheckFinished = true;
			openButtonIsVisible = true;
			
			if (callbackAfterRefresh != null)
			{
				callbackAfterRefresh.Call(new object[0]);
				callbackAfterRefresh = null;
			}
		}
	}

	protected virtual bool IsAppRewardGiven(OfferWallItem offer)
	{
		// Presence of the key alone marks the offer as rewarded.
		if (ObscuredPrefs.HasKey("OfferRewarded_" + offer.id))
		    return true;
		
		return false;
	}

	/// <summary>
	/// Config keys are read in order: an ID key starts a new offer and every later key fills that
	/// offer until the next ID. Name and description use the current language and fall back to EN
	/// only while empty. For example, EN then the current language gives the localized text, and
	/// the current language then EN keeps the localized text too.
	/// </summary>
	protected virtual OfferWallItem[] ReadOffersFromConfig()
	{
		var keyPrefix = "OfferWall_";
		var keyPrefix_Name = "Name_";
		var keyPrefix_Description = "Description_";

		TwoStringArrays keysAndValues = GameConfig.GetConfigKeysAndValuesStartingWith(keyPrefix);
		string[] configKeys = keysAndValues.array1;
		string[] configValues = keysAndValues.array2;

		OfferWallItem offer = null;
		var offerNotFilteredList = new System.Collections.Generic.List<OfferWallItem>();
		int i;
		var language = Trl.GetLanguage();
		for (i=0; i<configKeys.Length; i++)
		{
			// Strips the prefix, leaving for example Name_EN or GoogleLink.
			string keyPart = configKeys[i].Substring(keyPrefix.Length);
			// Keys before the first ID are only logged, because there is no offer to attach them
			// to.
			if (offer == null && !string.Equals(keyPart, "ID", StringComparison.OrdinalIgnoreCase))
				Debug.LogError("Missing OfferWall_ID in GameConfig");
			else if (string.Equals(keyPart, "ID", StringComparison.OrdinalIgnoreCase))
			{
				offer = new OfferWallItem();
				offerNotFilteredList.Add(offer);
				offer.id = configValues[i];
			}
			else if (keyPart.StartsWith(keyPrefix_Name, StringComparison.OrdinalIgnoreCase))
			{
				string lang = keyPart.Substring(keyPrefix_Name.Length);
				if (string.Equals(lang, language, StringComparison.OrdinalIgnoreCase) ||
				    (string.Equals(lang, "EN", StringComparison.OrdinalIgnoreCase) && offer.name.Length == 0))
					offer.name = configValues[i];
			}
			else if (keyPart.StartsWith(keyPrefix_Description, StringComparison.OrdinalIgnoreCase))
			{
				string lang = keyPart.Substring(keyPrefix_Description.Length);
				if (string.Equals(lang, language, StringComparison.OrdinalIgnoreCase) ||
				    (string.Equals(lang, "EN", StringComparison.OrdinalIgnoreCase) &&	offer.description.Length == 0))
					offer.description = configValues[i].Replace("\\n", "\n");
			}
			else if (string.Equals(keyPart, "GoogleBundleID", StringComparison.OrdinalIgnoreCase))
			{
				// Store-specific bundle IDs and links are kept only for the store the build
				// targets; the other stores' keys are ignored.
				if (Platform.google)
					offer.bundleID = configValues[i];
			}
			else if (string.Equals(keyPart, "GoogleLink", StringComparison.OrdinalIgnoreCase))
			{
				if (Platform.google)
					offer.installLink = configValues[i];
			}
			else if (string.Equals(keyPart, "AmazonAppstoreBundleID", StringComparison.OrdinalIgnoreCase))
			{
				if (Platform.amazonAppstore)
					offer.bundleID = configValues[i];
			}
			else if (string.Equals(keyPart, "AmazonAppstoreLink", StringComparison.OrdinalIgnoreCase))
			{
				if (Platform.amazonAppstore)
					offer.installLink = configValues[i];
			}
			else if (string.Equals(keyPart, "AmazonUndergroundBundleID", StringComparison.OrdinalIgnoreCase))
			{
				if (Platform.amazonUnderground)
					offer.bundleID = configValues[i];
			}
			else if (string.Equals(keyPart, "AmazonUndergroundLink", StringComparison.OrdinalIgnoreCase))
			{
				if (Platform.amazonUnderground)
					offer.installLink = configValues[i];
			}
			else if (string.Equals(keyPart, "Icon", StringComparison.OrdinalIgnoreCase))
			{
				offer.iconFile = configValues[i];

				// Reuses an icon from the static cache; a cached null means the download failed
				// before, so it is flagged and not retried.
				for (var t=0; t<textureCache.Count; t++)
				{
					if (string.Equals(offer.iconFile, textureCache[t].iconFile, StringComparison.OrdinalIgnoreCase))
					{
						offer.iconTexture = textureCache[t].iconTexture;
						if (!offer.iconTexture)
							offer.iconTextureDownloadFailed = true;
					}
				}
			}
			else if (string.Equals(keyPart, "Reward", StringComparison.OrdinalIgnoreCase))
			{
				// If parsing fails, TryParse leaves goldReward at 0.
				int.TryParse(configValues[i], out offer.goldReward);
			}
			else if (string.Equals(keyPart, "WWWLink", StringComparison.OrdinalIgnoreCase))
			{
				// A web link replaces the install link and turns the offer into a click-to-reward
				// offer, except on the listed platforms.
				if (!Platform.androidAppsClub && !Platform.androidLeTang && !Platform.androidXiaomi && !Platform.cafeBazaar)
				{
					offer.installLink = configValues[i];
					offer.wwwClick = true;
				}
			}
			else if (string.Equals(keyPart, "GyroRequired", StringComparison.OrdinalIgnoreCase))
			{
				int required;
				int.TryParse(configValues[i], out required);
				offer.gyroscopeRequired = required > 0;
			}
		}

		// Drops offers with no install link, for example those whose links are only for other
		// stores. It also drops offers that need a gyroscope when the device lacks a gyroscope or
		// an accelerometer. The index advances only when nothing was removed.
		for (i=0; i<offerNotFilteredList.Count; )
		{
			if (offerNotFilteredList[i].installLink.Length == 0 ||
				(offerNotFilteredList[i].gyroscopeRequired &&
				(!SystemInfo.supportsGyroscope || !SystemInfo.supportsAccelerometer)))
			{
				offerNotFilteredList.RemoveAt(i);
			}
			else
				i++;
		}

		return offerNotFilteredList.ToArray();
	}

	public virtual OfferWallItem GetOfferByID(string id)
	{
		// Linear search by exact id; returns null when the id is absent.
		for (var o=0; o<offerItems.Length; o++)
		{
			if (id == offerItems[o].id)
				return offerItems[o];
		}
		return null;
	}

	protected virtual IEnumerator StartCheckOfferInstalledRewarded()
	{
		int i;
		// First pass: marks rewarded offers and resets the others. It creates one
		// CheckAppInstalled object per native offer, which reports back through
		// OnCheckAppInstalledResult with the offer id as customParam.
		for (i=0; i<offerItems.Length; i++)
		{
			offerItems[i].rewarded = IsAppRewardGiven(offerItems[i]);
			if (offerItems[i].rewarded)
				continue;
			offerItems[i].installedCheckReceived = false;
			offerItems[i].installed = false;

			if (!offerItems[i].wwwClick)
			{
				GameObject checkInstalledGO = new GameObject();
				checkInstalledGO.name = "CheckAppInstalled " + offerItems[i].id;
				CheckAppInstalled checkInstalled = checkInstalledGO.AddComponent<CheckAppInstalled>();
				checkInstalled.bundleID = offerItems[i].bundleID;
				checkInstalled.customParam = offerItems[i].id;
				checkInstalled.resultCallback = this.OnCheckAppInstalledResult;
			}
		}

		// Second pass: answers web offers from their stored clicked flag, one per frame, because
		// of the yield before each.
		for (i=0; i<offerItems.Length; i++)
		{
			offerItems[i].rewarded = IsAppRewardGiven(offerItems[i]);
			if (offerItems[i].rewarded)
				continue;
			
			if (offerItems[i].wwwClick)
			{
				yield return null;
				
				offerItems[i].installedCheckReceived = true;
				offerItems[i].installed = IsWWWOfferClicked(offerItems[i].id);
			}
		}
	}

	protected virtual bool AreAllInstallCheckReceived()
	{
		for (var i=0; i<offerItems.Length; i++)
		{
			// Rewarded offers need no answer; any unrewarded offer still waiting keeps the cycle
			// open.
			if (!offerItems[i].rewarded && !offerItems[i].installedCheckReceived)
				return false;
		}
		return true;
	}

	protected virtual bool IsAnyNotRewardedOffer()
	{
		for (var i=0; i<offerItems.Length; i++)
		{
			if (!offerItems[i].rewarded)
				return true;
		}
		return false;
	}

	protected virtual void OnCheckAppInstalledResult(CheckAppInstalled check)
	{
		OfferWallItem offer = GetOfferByID(check.customParam);
		// An id that is no longer in offerItems (for example after a reread) is only logged.
		if (offer == null)
			Debug.LogError("OnCheckAppInstalledResult - invalid id=" + check.customParam);
		else
		{
			offer.installedCheckReceived = true;
			offer.installed = check.isInstalled;
		}
	}

	public virtual IEnumerator DownloadIconTexture(OfferWallItem offer)
	{
		// Without a GameConfig there is no server URL; the offer is flagged failed, but nothing is
		// cached.
		if (!GameConfig.instance)
		{
			offer.iconTextureDownloadFailed = true;
			yield break;
		}

		Debug.Log("Downloading offer texture from " + CloudSave_Utils.GetUrlWithSecureProtocol(GameConfig.instance.serverUrl) + "/" + offer.iconFile);
		WWW www = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(GameConfig.instance.serverUrl) + "/" + offer.iconFile);
		yield return www;

		if (!String.IsNullOrEmpty(www.error))
		{
			Debug.Log("Downloading offer texture " + GameConfig.instance.serverUrl + "/" + offer.iconFile + " failed");
			offer.iconTextureDownloadFailed = true;
			// Caching null makes later rereads flag this icon as failed instead of downloading it
			// again.
			textureCache.Add(new OfferTextureCache(offer.iconFile, null));
			www.Dispose();
			yield break;
		}
		
		Debug.Log("Texture " + GameConfig.instance.serverUrl + "/" + offer.iconFile + " downloaded");
		
		offer.iconTexture = www.texture;
		www.Dispose();
		textureCache.Add(new OfferTextureCache(offer.iconFile, offer.iconTexture));
	}
}
