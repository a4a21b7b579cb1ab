/*
 * Builds the scrolling list of unrewarded offers from OfferWall's current items and handles its
 * buttons. Each row is a clone of the template row and is stepped down by the offset between the
 * template group and nextPos. The row's index in itemsObjects is sent to its buttons as the click
 * parameter. Icons missing a texture are hidden while a download runs, and Update shows them once
 * the texture arrives. Claiming a reward refreshes the list at once. Opening an offer refreshes it
 * only after OfferWall finishes its recheck, and an empty list triggers the back button.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class OfferWallItemObject
{
	/// <summary>
	/// Holds either the scene template row or a live clone; nextPos exists only on the template to
	/// give the row spacing.
	/// </summary>
	public GameObject group;
	public GameObject button;
	public GameObject icon;
	public TextMesh name;
	public TextMesh installInfo;
	public GameObject descriptionButton;
	public GameObject nextPos;

	[NonSerialized]
	[HideInInspector]
	public OfferWallItem offer;
}

[System.Serializable]
public class OfferWall_List : MonoBehaviour
{
	public OfferWallItemObject itemPrefab;
	public GameObject descriptionGroup;
	public TextMesh descriptionText;

	public GameObject anchorItems;
	public GameObject anchorCenter;
	public GameObject buttonBack;

	protected System.Collections.Generic.List<OfferWallItemObject> itemsObjects = new System.Collections.Generic.List<OfferWallItemObject>();
	/// <summary>
	/// The anchor's world position before InitAnchorItems moved it.
	/// </summary>
	protected Vector3 posAnchorStart = Vector3.zero;
	protected Vector3 posAnchorLocalStart = Vector3.zero;
	/// <summary>
	/// Set by InitAnchorItems; FillOfferItems calls it only while this is false.
	/// </summary>
	protected bool anchorItemsInitialised;
    
    protected bool resetScrollPos;

	/// <summary>
	/// Wraps a plain Action as a Boo ICallable for OfferWall's refresh callback; arguments are
	/// ignored and null is returned.
	/// </summary>
	private sealed class RefreshCallable : ICallable
	{
		private readonly Action action;

		public RefreshCallable(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	public void Start()
	{
		// The template row stays hidden; only its clones are shown.
		itemPrefab.group.SetActive(false);
		itemPrefab.nextPos.SetActive(false);
		if (descriptionGroup)
			descriptionGroup.SetActive(false);
	}

    public void OnEnable()
    {
		anchorItems.SetActive(true);
		if (descriptionGroup)
			descriptionGroup.SetActive(false);
        
        // Opening the list scrolls back to the top, while refreshes after a claim keep the
        // position and only clamp it.
        resetScrollPos = true;

		FillOfferItems();
    }
    
    public void OnDisable()
    {
		for (var i=0; i<itemsObjects.Count; i++)
			Destroy(itemsObjects[i].group);
		itemsObjects.Clear();
    }

	public virtual void DestroyAllItems()
	{
		for (var i=0; i<itemsObjects.Count; i++)
			Destroy(itemsObjects[i].group);
		itemsObjects.Clear();
	}

	public void Update()
	{
		CheckDownloadedTextures();
	}

	public virtual void InitAnchorItems()
	{
    	Vector3 off = Vector3.zero;
	    // The row step with z dropped; the anchor is moved back by half a step. For example,
	    // nextPos 2 units below the group moves the anchor 1 unit down.
	    off = itemPrefab.group.transform.position - itemPrefab.nextPos.transform.position;
	    off.z = 0;
		posAnchorStart = anchorItems.transform.position;
		anchorItems.transform.position = anchorItems.transform.position - off/2;
		posAnchorLocalStart = anchorItems.transform.localPosition;
		anchorItemsInitialised = true;
	}

	public virtual void FillOfferItems()
	{
		int i = 0;
		OfferWallItemObject itemObject;
		Vector3 newPos = Vector3.zero;
		Vector3 off = Vector3.zero;
		GameObject child = null;

		// Runs once, because InitAnchorItems sets anchorItemsInitialised.
		if (!anchorItemsInitialised)
			InitAnchorItems();

		for (i=0; i<itemsObjects.Count; i++)
			Destroy(itemsObjects[i].group);
		itemsObjects.Clear();
		
		// Scale is reset before the UpdateScale message below, so the size maths uses the scale
		// that message produces.
		anchorItems.transform.localScale = new Vector3(1, 1, 1);
		newPos = itemPrefab.group.transform.position;
		off = itemPrefab.group.transform.position - itemPrefab.nextPos.transform.position;
		off.z = 0;

		if (!OfferWall.instance)
		{
			Debug.LogError("no OfferWall.instance");
			return;
		}

		OfferWallItem[] offerItems = OfferWall.instance.GetOfferItems();
		for (i=0; i<offerItems.Length; i++)
		{
			// Rewarded offers get no row, so row indexes differ from offerItems indexes.
			if (offerItems[i].rewarded)
				continue;
			
		    itemObject = new OfferWallItemObject();
		    itemsObjects.Add(itemObject);
			itemObject.offer = offerItems[i];

			itemObject.group = (GameObject)GameObject.Instantiate(itemPrefab.group, newPos, itemPrefab.group.transform.rotation);
			newPos = newPos - off;
			itemObject.group.SetActive(true);
			itemObject.group.transform.parent = anchorItems.transform;

			// Children of the clone are found by the template children's names, so those names
			// must stay unique in a row.
			itemObject.button = itemObject.group.transform.Find(itemPrefab.button.gameObject.name).gameObject;
			itemObject.icon = itemObject.group.transform.Find(itemPrefab.icon.gameObject.name).gameObject;
			child = itemObject.group.transform.Find(itemPrefab.name.gameObject.name).gameObject;
			itemObject.name = child.GetComponent<TextMesh>();
			child = itemObject.group.transform.Find(itemPrefab.installInfo.gameObject.name).gameObject;
			itemObject.installInfo = child.GetComponent<TextMesh>();
			itemObject.descriptionButton = itemObject.group.transform.Find(itemPrefab.descriptionButton.gameObject.name).gameObject;

			// The index passed is this row's position in itemsObjects, which the click handlers
			// use.
			UpdateItem(itemObject, itemsObjects.Count-1);
		}

		newPos += off;
		anchorItems.SendMessage("UpdateScale");

		var scrollItems = anchorItems.GetComponent<MUI_Scroll>();
		scrollItems.ResetOrgPos(posAnchorLocalStart);

		// Scroll range needs at least two rows to measure the step. For example, 5 rows 2 apart
		// give a list size of 8+2=10. A visible half-height of 3 gives 6, so the range is
		// max(10-6+4,0)=8, divided by the anchor's y scale.
		if (itemsObjects.Count > 1)
		{
			Vector2 size = scrollItems.size;
			off.y = itemsObjects[0].group.transform.position.y - itemsObjects[1].group.transform.position.y;
			float scrollListSize = itemsObjects[0].group.transform.position.y - itemsObjects[itemsObjects.Count-1].group.transform.position.y + off.y;
			float scrollListVisibleSize = (posAnchorStart.y - anchorCenter.transform.position.y)*2;
			size.y = Mathf.Max(scrollListSize - scrollListVisibleSize + off.y*2, 0);
			size.y = size.y / anchorItems.transform.localScale.y;
			scrollItems.SetSize(size);
		}
		scrollItems.SetSizeMinY(0);
		if (resetScrollPos)
        {
        	resetScrollPos = false;
			scrollItems.ResetScroll();
        }
		else
			scrollItems.Clamp();

		if (descriptionGroup)
			descriptionGroup.SetActive(false);
	}

	public virtual void UpdateItem(OfferWallItemObject item, int idx)
	{
		item.name.text = item.offer.name;

		// Installed offers offer the reward, web offers offer to open the link, and the rest offer
		// an install; text and button label follow the same order.
		if (item.offer.installed)
		    item.installInfo.text = Trl.GetFormat("tOfferWallInfoGetReward", item.offer.goldReward.ToString());
		else if (item.offer.wwwClick)
		    item.installInfo.text = Trl.GetFormat("tOfferWallInfoOpenWWW", item.offer.goldReward.ToString());
		else
		    item.installInfo.text = Trl.GetFormat("tOfferWallInfoInstall", item.offer.goldReward.ToString());

		string buttonText = null;
		if (item.offer.installed)
			buttonText = "tOfferWallButtonGetReward";
		else if (item.offer.wwwClick)
			buttonText = "tOfferWallButtonOpenWWW";
		else
			buttonText = "tOfferWallButtonInstall";
		
		TextMesh textMesh;
		textMesh = item.button.GetComponentInChildren<TextMesh>();
		if (textMesh)
			textMesh.text = Trl.Get(buttonText);

		// Both buttons receive the row index as their click parameter.
		item.button.SendMessage("MUI_SetParam", idx, SendMessageOptions.DontRequireReceiver);
		item.descriptionButton.SendMessage("MUI_SetParam", idx, SendMessageOptions.DontRequireReceiver);

		if (item.offer.iconTexture)
		{
		    item.icon.renderer.material.mainTexture = item.offer.iconTexture;
		}
		else
		{
		    // The icon stays hidden until CheckDownloadedTextures sees a texture; downloads
		    // already known to have failed are not started again.
		    item.icon.renderer.enabled = false;
		    if (OfferWall.instance != null && !item.offer.iconTextureDownloadFailed)
			    StartCoroutine_Auto(OfferWall.instance.DownloadIconTexture(item.offer));
		}
	}

	protected virtual void CheckDownloadedTextures()
	{
		foreach (var itemObject in itemsObjects)
		{
			// Shows an icon the first frame its texture exists; rows whose download failed stay
			// hidden.
			if (!itemObject.icon.renderer.enabled && itemObject.offer.iconTexture)
			{
				itemObject.icon.renderer.material.mainTexture = itemObject.offer.iconTexture;
				itemObject.icon.renderer.enabled = true;
			}
		}
	}

	public virtual void OnClickShowDescription(int idx)
	{
		// Indexes come from button parameters and may be stale after a refresh, so out-of-range
		// ones are ignored.
		if (idx < 0 || idx >= itemsObjects.Count)
		{
			return;
		}

		OfferWallItemObject item = itemsObjects[idx];
		if (item == null)
			return;
			
		if (!descriptionGroup)
			return;

		descriptionText.text = item.offer.description;
		descriptionGroup.SetActive(true);
		descriptionText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

		// Moves the description panel to the clicked row's height, keeping its x and z.
		var newPos = descriptionGroup.transform.position;
		newPos.y = item.group.transform.position.y;
		descriptionGroup.transform.position = newPos;
	}

	public virtual void OnClickCloseDescription()
	{
		if (descriptionGroup && descriptionGroup.activeSelf)
			descriptionGroup.SetActive(false);
	}

	public virtual void OnClickInstall(int idx)
	{
		if (idx < 0 || idx >= itemsObjects.Count)
		{
			return;
		}

		OfferWallItemObject item = itemsObjects[idx];
		if (item == null)
			return;
			
		// An installed offer is claimed at once; otherwise the link opens and the list refreshes
		// only after OfferWall's recheck calls RefreshItems.
		if (item.offer.installed)
		{
			if (OfferWall.instance)
			{
				OfferWall.instance.GiveAppReward(item.offer, true);
				RefreshItems();
			}
		}
		else if (OfferWall.instance)
			StartCoroutine_Auto(OfferWall.instance.InstallApp(item.offer, new RefreshCallable(this.RefreshItems)));
	}

	public virtual void RefreshItems()
	{
		FillOfferItems();
		
		// With nothing left to show, the back button is clicked to leave the list.
		if (itemsObjects.Count == 0)
			buttonBack.SendMessage("Click");
	}
}
