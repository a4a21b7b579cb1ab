/*
 * Drives the mission HUD: three timed message windows, the end-of-mission results window with its
 * revenge controls, a scrolling chat overlay, controls that depend on whose turn it is, and the
 * camera buttons. One live component registers itself in a static field, and the static entry
 * points that other code calls forward to it or do nothing when no instance exists. Each frame,
 * Update hides expired messages, then advances the chat-button blink, the chat scrolling and the
 * finish-window revenge state. Received chat goes into a buffer sized to the visible chat rows, is
 * wrapped and written to those rows, and scrolls off one entry at a time. Leaving the mission runs
 * a coroutine that fades out, shuts down the network and loads the multiplayer level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class UI_Multiplayer : MonoBehaviour
{
	/// <summary>
	/// Disabled in Start when no MultiplayerGame instance exists, while singleplayerOnlyUI is
	/// disabled in the opposite case, so only one of the two sets stays active.
	/// </summary>
	public GameObject[] multiplayerOnlyUI;
	public GameObject[] singleplayerOnlyUI;
	/// <summary>
	/// Each entry's MUI_click_Effect is enabled only during the local player's turn by
	/// UpdateTurnControls; entries without that component are left alone.
	/// </summary>
	public GameObject[] otherTurnDisabledUI;
	public GameObject messageInfoWindow;
	public TextMesh messageInfoText;
	public GameObject message2InfoWindow;
	public TextMesh message2InfoText;
	public GameObject messageSmallInfoWindow;
	public TextMesh messageSmallInfoText;
	/// <summary>
	/// Used for the small message when it is shown with blink set; otherwise the text's starting
	/// colour, saved in Awake, is used.
	/// </summary>
	public Color messageSmallInfoColorBlink;
	public GameObject finishWindow;
	/// <summary>
	/// OpenFinishWindow writes indices 0 to 10, so this needs at least eleven entries.
	/// </summary>
	public TextMesh[] finishWindowTexts;
	/// <summary>
	/// Entries 2 and 3 here, and in finishWindowVictoryLabels, are shown or hidden by whether score
	/// points and tournament points apply.
	/// </summary>
	public TextMesh[] finishWindowVictoryTexts;
	public TextMesh[] finishWindowVictoryLabels;
	public GameObject[] finishWindowShowChatButtonItems;
	public GameObject finishWindowButtonClose;
	public GameObject finishWindowButtonClose2;
	public GameObject finishWindowButtonRevenge;
	public TextMesh finishWindowButtonRevengeText;
	public CloudSave_Checkbox finishWindowButtonRevengeReady;
	public GameObject[] finishHideWindows;
	public GameObject buttonCameraOnPlayer;
	public GameObject buttonCameraOnEnemy;
	public MultiplayerGameChatScreenKeyboard chatKeyboard;
	public MultiplayerGameChatScreenKeyboard chatInputKeyboard;
	/// <summary>
	/// Visible chat rows, top first; the received-line buffer is kept at most this long, and an
	/// empty array, as left in singleplayer, turns chat display off.
	/// </summary>
	public TextMesh[] chatLines;
	/// <summary>
	/// Seconds between scroll steps; each step drops the oldest buffered line.
	/// </summary>
	public float chatScrollSpeed = 2f;
	public Color chatTextColorTeam;

	/// <summary>
	/// The one component that the static methods forward to; set in Awake and cleared in OnDestroy.
	/// </summary>
	[NonSerialized]
	static UI_Multiplayer instance;

	/// <summary>
	/// Set by the first leave-mission coroutine and not cleared here, so any later request to leave
	/// returns at once.
	/// </summary>
	bool closingGame;

	/// <summary>
	/// Time.time when the message appeared, read by the ForLongerThen checks; a hide time of 0
	/// means the window stays until it is skipped or cleared.
	/// </summary>
	float messageInfoShowTime;
	float messageInfoHideTime;
	bool messageInfoCanBeSkipped;
	bool messageInfoImportant;

	float message2InfoShowTime;
	float message2InfoHideTime;
	bool message2InfoCanBeSkipped;
	bool message2InfoImportant;

	float messageSmallInfoHideTime;
	bool messageSmallInfoCanBeSkipped;
	Color messageSmallInfoColorOrg;

	bool finishWindowVictory;
	bool finishWindowDraw;
	float finishWindowBlinkRevenge;
	/// <summary>
	/// Once set, this stays true for the life of the component and keeps the ready checkbox shown
	/// even if the game stops reporting the local player as ready.
	/// </summary>
	bool finishWindowReadyStartRevengeByLocalPlayer;

	/// <summary>
	/// Received lines, oldest first, with the team-only flag at the same index in
	/// scrolledChatLinesForTeamOnly; every change adds or removes in both lists together.
	/// </summary>
	List<string> scrolledChatLines;
	List<bool> scrolledChatLinesForTeamOnly;
	float lastChatScrollSpeedTime;

	/// <summary>
	/// Set when a line arrives; the redraw waits until the chat rows are active in the hierarchy.
	/// </summary>
	bool updateChatLines;

	float blinkMultiplayerShowChatButtonsTime;
	/// <summary>
	/// Lit phases left in the chat-button blink on the finish window.
	/// </summary>
	float blinkMultiplayerShowChatButtonsCount;
	float blinkMultiplayerFinishMissionRevenge;

	/// <summary>
	/// Colour of the first chat row before any refill, captured once so that team colouring can be
	/// reverted.
	/// </summary>
	Color chatTextColorNormal;
	bool chatTextColorNormalInitialized;

	public UI_Multiplayer()
	{
		scrolledChatLines = new List<string>();
		scrolledChatLinesForTeamOnly = new List<bool>();
	}

	/// <summary>
	/// Runs before other objects' Start, so the static methods work from then on; the small message
	/// colour is saved here before any blink colour can replace it.
	/// </summary>
	public virtual void Awake()
	{
		instance = this;

		messageInfoWindow.SetActive(false);
		message2InfoWindow.SetActive(false);
		messageSmallInfoWindow.SetActive(false);
		messageSmallInfoColorOrg = messageSmallInfoText.color;
	}

	public virtual void OnDestroy()
	{
		instance = null;
	}

	public virtual void OnEnable()
	{
		// Captures the normal chat colour before FillChatLines in Start can recolour the first
		// row; Start repeats the same guarded capture.
		if (chatLines.Length > 0 && !chatTextColorNormalInitialized)
		{
			chatTextColorNormalInitialized = true;
			chatTextColorNormal = chatLines[0].color;
		}
	}

	public virtual void Start()
	{
		int i;
		if (!MultiplayerGame.instance)
		{
			// singleplayer
			for (i = 0; i < multiplayerOnlyUI.Length; i++)
			{
				if (multiplayerOnlyUI[i]) multiplayerOnlyUI[i].SetActive(false);
			}
		}
		else
		{
			// multiplayer
			for (i = 0; i < singleplayerOnlyUI.Length; i++)
			{
				if (singleplayerOnlyUI[i]) singleplayerOnlyUI[i].SetActive(false);
			}
		}

		// In singleplayer the chat rows are destroyed and the array emptied, so FillChatLines and
		// the scrolling part of StepChat return early.
		if (!MultiplayerGame.instance)
		{
			for (int q = 0; q < chatLines.Length; q++) Destroy(chatLines[q].gameObject);
			chatLines = new TextMesh[0];
		}

		if (chatLines.Length > 0 && !chatTextColorNormalInitialized)
		{
			chatTextColorNormalInitialized = true;
			chatTextColorNormal = chatLines[0].color;
		}

		FillChatLines();

		UpdateCameraButtons();
	}

	public virtual void Update()
	{
		// A hide time of 0 means no timeout; a positive one hides the window and resets its state
		// in the first frame after Time.time passes it.
		if (messageInfoHideTime > 0 && !(Time.time <= messageInfoHideTime))
		{
			messageInfoWindow.SetActive(false);
			messageInfoHideTime = 0;
			messageInfoShowTime = 0;
			messageInfoCanBeSkipped = false;
			messageInfoImportant = false;
		}

		if (message2InfoHideTime > 0 && !(Time.time <= message2InfoHideTime))
		{
			message2InfoWindow.SetActive(false);
			message2InfoHideTime = 0;
			message2InfoShowTime = 0;
			message2InfoCanBeSkipped = false;
			message2InfoImportant = false;
		}

		if (messageSmallInfoHideTime > 0 && !(Time.time <= messageSmallInfoHideTime))
		{
			messageSmallInfoWindow.SetActive(false);
			messageSmallInfoHideTime = 0;
			messageSmallInfoCanBeSkipped = false;
		}

		StepChat();
		UpdateMultiplayerFinishWindow();
	}

	public static void MessageInfo(string text, float showtime, bool canBeSkipped)
	{
		MessageInfo(text, showtime, canBeSkipped, false);
	}

	/// <summary>
	/// Example: showtime 3 at Time.time 10 hides the window in the first frame after 13; showtime 0
	/// keeps it until it is skipped or replaced by an empty text.
	/// </summary>
	public static void MessageInfo(string text, float showtime, bool canBeSkipped, bool important)
	{
		if (instance) instance.ShowMessageInfo(text, showtime, canBeSkipped, important);
	}

	void ShowMessageInfo(string text, float showtime, bool canBeSkipped, bool important)
	{
		// An empty text clears the window with the same reset as a timeout; a non-empty one
		// replaces any message already shown and restarts its timing.
		if (text.Length == 0)
		{
			messageInfoWindow.SetActive(false);
			messageInfoHideTime = 0;
			messageInfoShowTime = 0;
			messageInfoCanBeSkipped = false;
			messageInfoImportant = false;
			return;
		}
		messageInfoWindow.SetActive(true);
		messageInfoText.text = text;
		// DontRequireReceiver lets this pass silently when no component on the text object handles
		// TextChanged.
		messageInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		messageInfoShowTime = Time.time;
		messageInfoHideTime = showtime <= 0 ? 0 : Time.time + showtime;
		messageInfoCanBeSkipped = canBeSkipped;
		messageInfoImportant = important;
	}

	public virtual void OnClickMessageInfo()
	{
		// Clicks close the window only when the message was shown with canBeSkipped.
		if (messageInfoCanBeSkipped)
		{
			messageInfoWindow.SetActive(false);
			messageInfoHideTime = 0;
			messageInfoShowTime = 0;
			messageInfoCanBeSkipped = false;
			messageInfoImportant = false;
		}
	}

	public static bool IsImportantMessageInfoDisplayed()
	{
		return instance && instance.messageInfoWindow.activeSelf && instance.messageInfoImportant;
	}

	public static bool IsImportantMessageInfoDisplayedForLongerThen(float t)
	{
		// Example: an important message shown at Time.time 10 gives true at 13.5 with t = 3, and
		// false at 12.
		return IsImportantMessageInfoDisplayed() && Time.time - instance.messageInfoShowTime > t;
	}

	public static void Message2Info(string text, float showtime, bool canBeSkipped)
	{
		Message2Info(text, showtime, canBeSkipped, false);
	}

	public static void Message2Info(string text, float showtime, bool canBeSkipped, bool important)
	{
		if (instance) instance.ShowMessage2Info(text, showtime, canBeSkipped, important);
	}

	/// <summary>
	/// Works like ShowMessageInfo but on the second window with its own state, so both windows can
	/// be visible at once.
	/// </summary>
	void ShowMessage2Info(string text, float showtime, bool canBeSkipped, bool important)
	{
		if (text.Length == 0)
		{
			message2InfoWindow.SetActive(false);
			message2InfoHideTime = 0;
			message2InfoShowTime = 0;
			message2InfoCanBeSkipped = false;
			message2InfoImportant = false;
			return;
		}
		message2InfoWindow.SetActive(true);
		message2InfoText.text = text;
		message2InfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		message2InfoShowTime = Time.time;
		message2InfoHideTime = showtime <= 0 ? 0 : Time.time + showtime;
		message2InfoCanBeSkipped = canBeSkipped;
		message2InfoImportant = important;
	}

	public virtual void OnClickMessage2Info()
	{
		if (message2InfoCanBeSkipped)
		{
			message2InfoWindow.SetActive(false);
			message2InfoHideTime = 0;
			message2InfoShowTime = 0;
			message2InfoCanBeSkipped = false;
			message2InfoImportant = false;
		}
	}

	public static bool IsImportantMessage2InfoDisplayed()
	{
		return instance && instance.message2InfoWindow.activeSelf && instance.message2InfoImportant;
	}

	public static bool IsImportantMessage2InfoDisplayedForLongerThen(float t)
	{
		return IsImportantMessage2InfoDisplayed() && Time.time - instance.message2InfoShowTime > t;
	}

	public static void MessageSmallInfo(string text, float showtime, bool canBeSkipped, bool blink)
	{
		if (instance) instance.ShowMessageSmallInfo(text, showtime, canBeSkipped, blink);
	}

	/// <summary>
	/// Keeps no show time or important flag; blink chooses between the blink colour and the saved
	/// original colour.
	/// </summary>
	void ShowMessageSmallInfo(string text, float showtime, bool canBeSkipped, bool blink)
	{
		if (text.Length == 0)
		{
			messageSmallInfoWindow.SetActive(false);
			messageSmallInfoHideTime = 0;
			messageSmallInfoCanBeSkipped = false;
			return;
		}
		messageSmallInfoWindow.SetActive(true);
		messageSmallInfoText.text = text;
		messageSmallInfoText.color = !blink ? messageSmallInfoColorOrg : messageSmallInfoColorBlink;
		messageSmallInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		messageSmallInfoHideTime = showtime <= 0 ? 0 : Time.time + showtime;
		messageSmallInfoCanBeSkipped = canBeSkipped;
	}

	public virtual void OnClickMessageSmallInfo()
	{
		if (messageSmallInfoCanBeSkipped) messageSmallInfoWindow.SetActive(false);
	}

	public static void ShowFinishWindow(bool victory, bool draw)
	{
		if (instance) instance.OpenFinishWindow(victory, draw);
	}

	public static GameObject GetFinishWindow()
	{
		return instance ? instance.finishWindow : null;
	}

	/// <summary>
	/// Closes chat keyboards and hides finishHideWindows first, then fills the results from
	/// MultiplayerGame.instance, which is dereferenced here without a check.
	/// </summary>
	void OpenFinishWindow(bool victory, bool draw)
	{
		HideMultiplayerChat();

		int i;

		if (finishHideWindows != null)
		{
			for (i = 0; i < finishHideWindows.Length; i++)
			{
				finishHideWindows[i].SetActive(false);
			}
		}

		string clanNamesVs = string.Empty;
		// In clan-only games the title gets a clan-versus-clan prefix; the enemy tag is the first
		// start-list player whose tag differs from the local one, or empty if every tag matches.
		if (MultiplayerGame.instance.GetGameConfig() != null && MultiplayerGame.instance.GetGameConfig().clansOnlyGame && MultiplayerGame.instance.GetLocalPlayer() != null)
		{
			string localClanTag = MultiplayerGame.instance.GetLocalPlayer().clanTag;

			string enemyClanTag = "";
			for (i = 0; i < MultiplayerGame.instance.GetAllPlayersOnStart().Length; i++)
			{
				if (MultiplayerGame.instance.GetAllPlayersOnStart()[i].clanTag != localClanTag)
				{
					enemyClanTag = MultiplayerGame.instance.GetAllPlayersOnStart()[i].clanTag;
					break;
				}
			}

			clanNamesVs = Trl.GetFormat("tNetClanVsClanLabel", MultiplayerConfig.ClanTag(localClanTag), MultiplayerConfig.ClanTag(enemyClanTag)) + "  -  ";
		}

		finishWindowVictory = victory;
		finishWindowDraw = draw;

		finishWindow.SetActive(true);
		// Victory takes precedence over draw: victory shows finished, otherwise draw shows draw,
		// otherwise failed; the second line stays empty on victory.
		finishWindowTexts[0].text = clanNamesVs + (!victory ? !draw ? Trl.Get("tMultiplayerMissionFailed") : Trl.Get("tMultiplayerMissionDraw") : Trl.Get("tMultiplayerMissionFinished"));
		finishWindowTexts[1].text = !victory ? !draw ? Trl.Get("tMultiplayerTryAgain") : Trl.Get("tMultiplayerMissionInfoDrawTimeLimit") : string.Empty;
		// Each value goes through UnityBuiltins.parseInt so that it prints as a whole number.
		finishWindowTexts[2].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalDealtDamage()).ToString();
		finishWindowTexts[3].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalReceivedDamage()).ToString();
		finishWindowTexts[4].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionDamageRewardGold()).ToString();
		finishWindowTexts[5].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionVictoryRewardGold()).ToString();
		finishWindowTexts[6].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionChestLootedGold()).ToString();
		finishWindowTexts[7].text = Trl.GetFormat("tNetChestLootScrollsPotionsFormat", MultiplayerGame.instance.GetFinishMissionChestLootedScrollsCount().ToString(), MultiplayerGame.instance.GetFinishMissionChestLootedPotionsCount().ToString());
		finishWindowTexts[8].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionTotalRewardGold()).ToString();
		finishWindowTexts[9].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionScorePoints()).ToString();
		finishWindowTexts[10].text = UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionTournamentPoints()).ToString();

		if (!victory)
		{
			// grayout reward texts
			for (i = 0; i < finishWindowVictoryTexts.Length; i++)
			{
				// Each call on a defeat or draw halves the current alpha of every reward text and
				// label.
				float a = finishWindowVictoryTexts[i].color.a / 2f;
				Color c = finishWindowVictoryTexts[i].color;
				c.a = a;
				finishWindowVictoryTexts[i].color = c;
			}

			for (i = 0; i < finishWindowVictoryLabels.Length; i++)
			{
				float a = finishWindowVictoryLabels[i].color.a / 2f;
				Color c = finishWindowVictoryLabels[i].color;
				c.a = a;
				finishWindowVictoryLabels[i].color = c;
			}
		}

		// The score row needs HaveScorePointsToSend(false); the tournament row also needs saved
		// active tournament info, which is parsed here.
		bool possibleForScorePoints = MultiplayerGame.instance.HaveScorePointsToSend(false);
		bool possibleForTournament = false;
		if (CloudSave_UserSession.active_tournament_info_saved.Length > 0)
		{
			MultiplayerWWW.ParseTournamentInfo(CloudSave_UserSession.active_tournament_info_saved);
			possibleForTournament = true;
		}
		
		finishWindowVictoryTexts[2].gameObject.SetActive(possibleForScorePoints);
		finishWindowVictoryTexts[3].gameObject.SetActive(possibleForScorePoints && possibleForTournament);

		finishWindowVictoryLabels[2].gameObject.SetActive(possibleForScorePoints);
		finishWindowVictoryLabels[3].gameObject.SetActive(possibleForScorePoints && possibleForTournament);

		// When revenge is possible, the single close button is swapped for the second close button
		// shown beside the revenge button.
		if (MultiplayerGame.instance.IsRevengePossible())
		{
			finishWindowButtonClose.SetActive(false);
			finishWindowButtonClose2.SetActive(true);
			finishWindowButtonRevenge.SetActive(true);
		}
		else
		{
			finishWindowButtonClose.SetActive(true);
			finishWindowButtonClose2.SetActive(false);
			finishWindowButtonRevenge.SetActive(false);
		}

		// Makes the revenge text visible and zeroes the blink timer so that blinking in
		// UpdateMultiplayerFinishWindow starts fresh.
		finishWindowButtonRevengeText.gameObject.renderer.enabled = true;
		finishWindowButtonRevengeReady.gameObject.SetActive(false);

		finishWindowBlinkRevenge = 0;
	}

	/// <summary>
	/// Checks revenge states in priority order each frame: no longer possible, local player ready,
	/// restarting, then requested by any player.
	/// </summary>
	public virtual void UpdateMultiplayerFinishWindow()
	{
		bool textVisible;
		if (!MultiplayerGame.instance) return;

		if (!finishWindow.activeInHierarchy) return;

		if (!MultiplayerGame.instance.IsRevengePossible())
		{
			// Objects are only switched back when revenge controls are still showing, so later
			// frames change nothing.
			if (finishWindowButtonRevenge.activeInHierarchy || finishWindowButtonRevengeReady.gameObject.activeInHierarchy)
			{
				finishWindowButtonClose.SetActive(true);
				finishWindowButtonClose2.SetActive(false);
				finishWindowButtonRevenge.SetActive(false);
				finishWindowButtonRevengeReady.gameObject.SetActive(false);
			}
		}
		else
		{
			if (MultiplayerGame.instance.IsReadyStartRevengeByLocalPlayer() || finishWindowReadyStartRevengeByLocalPlayer)
			{
				finishWindowReadyStartRevengeByLocalPlayer = true;
				if (finishWindowButtonRevenge.activeSelf) finishWindowButtonRevenge.SetActive(false);
				if (!finishWindowButtonRevengeReady.gameObject.activeSelf) finishWindowButtonRevengeReady.gameObject.SetActive(true);
				finishWindowButtonRevengeReady.isChecked = true;
			}
			else if (MultiplayerGame.instance.IsRestartingRevenge())
			{
				if (finishWindowButtonRevenge.activeSelf) finishWindowButtonRevenge.SetActive(false);
				finishWindowButtonRevengeText.gameObject.renderer.enabled = true;
				if (!finishWindowButtonRevengeReady.gameObject.activeSelf) finishWindowButtonRevengeReady.gameObject.SetActive(true);
			}
			else if (MultiplayerGame.instance.IsRevengeRequestedByAnyPlayer())
			{
				if (!finishWindowButtonRevenge.activeSelf) finishWindowButtonRevenge.SetActive(true);
				if (finishWindowButtonRevengeReady.gameObject.activeSelf) finishWindowButtonRevengeReady.gameObject.SetActive(false);

				// Example: a request first seen at 20.0 hides the text at 20.8, shows it at 21.3
				// and hides it at 22.1, so it stays visible 0.8 s and hidden 0.5 s.
				if (finishWindowBlinkRevenge == 0) finishWindowBlinkRevenge = Time.time + 0.8f;
				if (!(Time.time <= finishWindowBlinkRevenge))
				{
					finishWindowButtonRevengeText.gameObject.renderer.enabled = !finishWindowButtonRevengeText.gameObject.renderer.enabled;
					textVisible = finishWindowButtonRevengeText.gameObject.renderer.enabled;
					finishWindowBlinkRevenge = Time.time + (!textVisible ? 0.5f : 0.8f);
				}
			}
		}
	}

	public virtual void OnClickMultiplayerFinishMission()
	{
		DevConsole.Log("OnClickMultiplayerFinishMission victory=" + finishWindowVictory + " draw=" + finishWindowDraw);

		// Victory takes precedence over draw; when neither is set the result is Fail.
		eBackFromMulti result = finishWindowVictory ? eBackFromMulti.Victory : !finishWindowDraw ? eBackFromMulti.Fail : eBackFromMulti.Draw;
		BackFromMissionToBase(result);
	}

	public static void BackFromMissionToBase(eBackFromMulti result)
	{
		if (instance) instance.StartBackFromMissionToBase(result);
	}

	void StartBackFromMissionToBase(eBackFromMulti result)
	{
		StartCoroutine(BackFromMissionToBaseRoutine(result));
	}

	IEnumerator BackFromMissionToBaseRoutine(eBackFromMulti result)
	{
		// The first call sets closingGame, so overlapping calls cannot start a second shutdown.
		if (closingGame) yield break;
		closingGame = true;

		bool multiplayerQuickStart = false;
		if (MultiplayerGame.instance)
		{
			// Player.BackFromMulti is skipped while a revenge restart runs; the quick-start flag
			// is read before the network is shut down.
			if (!MultiplayerGame.instance.IsRestartingRevenge()) Player.BackFromMulti(result);
			multiplayerQuickStart = MultiplayerGame.instance.IsQuickStartGameMode();
		}

		MUI_Fade.Out(1f);

		// The one-second wait matches the fade length, so the screen is faded before shutdown and
		// the level load.
		yield return new WaitForSeconds(1f);

		MultiplayerGame.ShutdownNetwork();

		MultiplayerSession.SetIsComingBackFromMultiplayerMission(multiplayerQuickStart);
		LoadingLevel.LoadLevel(LoadingLevel.levelMultiplayer, false);
	}

	public virtual void OnClickMultiplayerFinishRevenge()
	{
		if (MultiplayerGame.instance) MultiplayerGame.instance.RequestLocalPlayerRevenge();
	}

	public virtual void OnClickMultiplayerReadyRevenge()
	{
		if (MultiplayerGame.instance) MultiplayerGame.instance.SetReadyLocalPlayerRevenge();
	}

	public static void ShowMultiplayerChat()
	{
		if (instance) instance.OnShowMultiplayerChat(0);
	}

	public virtual void OnShowMultiplayerChat(int fromFinishWindow)
	{
		if (!MultiplayerGame.instance) return;

		List<GameObject> hideShowWindows = new List<GameObject>();
		// A nonzero argument passes the finish window as the window to hide and show; zero, as
		// ShowMultiplayerChat passes, uses the in-game window.
		if (fromFinishWindow != 0)
			hideShowWindows.Add(finishWindow);
		else
			hideShowWindows.Add(UI_Ingame.GetWindow());

		chatKeyboard.hideShowWindows = hideShowWindows.ToArray();
		chatInputKeyboard.hideShowWindows = hideShowWindows.ToArray();

		// ChatScreenKeyboard.showInputOnlyKeyboard decides which of the two keyboards opens; each
		// has received its own copy of the window array.
		MultiplayerGameChatScreenKeyboard keyboard = !ChatScreenKeyboard.showInputOnlyKeyboard ? chatKeyboard : chatInputKeyboard;
		keyboard.gameObject.SetActive(true);
	}

	public static void HideMultiplayerChat()
	{
		if (instance) instance.CancelChatKeyboards();
	}

	void CancelChatKeyboards()
	{
		if (chatKeyboard && chatKeyboard.gameObject.activeInHierarchy) chatKeyboard.CancelKeyboard();
		if (chatInputKeyboard && chatInputKeyboard.gameObject.activeInHierarchy) chatInputKeyboard.CancelKeyboard();
	}

	public static void OnReceivedMultiplayerChat(string chat, bool teamOnly)
	{
		if (instance) instance.AddReceivedChat(chat, teamOnly);
	}

	void AddReceivedChat(string chat, bool teamOnly)
	{
		if (chatKeyboard && chatKeyboard.gameObject.activeInHierarchy) chatKeyboard.OnReceivedMultiplayerChat();
		if (chatInputKeyboard && chatInputKeyboard.gameObject.activeInHierarchy) chatInputKeyboard.OnReceivedMultiplayerChat();

		// When the buffer is full the oldest line is dropped; otherwise blanks are added up to one
		// less than the row count. Example: with 4 rows and an empty buffer, three blanks and the
		// new line give 4 entries, with the new line at index 3, the bottom row.
		if (scrolledChatLines.Count >= chatLines.Length)
		{
			scrolledChatLines.RemoveAt(0);
			scrolledChatLinesForTeamOnly.RemoveAt(0);
		}
		else
		{
			// The loop's increment adds the team flag, so both lists keep the same length.
			for (; scrolledChatLines.Count < chatLines.Length - 1; scrolledChatLinesForTeamOnly.Add(false))
			{
				scrolledChatLines.Add(string.Empty);
			}
		}

		scrolledChatLines.Add(chat);
		scrolledChatLinesForTeamOnly.Add(teamOnly);

		updateChatLines = true;

		// On the finish window a new line restores 5 lit blinks; the timer is only set when idle,
		// so a running blink keeps its rhythm.
		if (finishWindow.activeInHierarchy)
		{
			blinkMultiplayerShowChatButtonsCount = 5;
			if (blinkMultiplayerShowChatButtonsTime == 0) blinkMultiplayerShowChatButtonsTime = Time.time + 0.8f;
		}
	}

	public virtual void StepChat()
	{
		// blink show multiplayer chat buttons
		if (blinkMultiplayerShowChatButtonsCount > 0 && !(Time.time <= blinkMultiplayerShowChatButtonsTime))
		{
			bool itemsVisible = false;
			for (int i = 0; i < finishWindowShowChatButtonItems.Length; i++)
				if (finishWindowShowChatButtonItems[i])
				{
					finishWindowShowChatButtonItems[i].renderer.enabled = !finishWindowShowChatButtonItems[i].renderer.enabled;
					itemsVisible = finishWindowShowChatButtonItems[i].renderer.enabled;
				}
			// itemsVisible holds the state of the last non-null item. Items stay lit for 0.8 s and
			// dark for 0.5 s.
			blinkMultiplayerShowChatButtonsTime = Time.time + (!itemsVisible ? 0.5f : 0.8f);

			if (itemsVisible)
			{
				// The count drops on each lit phase, and at 0 the timer is zeroed so the next chat
				// starts a new blink; a count of 5 ends after five toggles back to lit.
				blinkMultiplayerShowChatButtonsCount--;
				if (blinkMultiplayerShowChatButtonsCount == 0) blinkMultiplayerShowChatButtonsTime = 0;
			}
		}

		// scroll chat lines
		if (scrolledChatLines.Count == 0) return;
		if (chatLines.Length == 0) return;

		// A pending redraw also resets the scroll timer, so a new line stays at least
		// chatScrollSpeed seconds before anything scrolls.
		if (updateChatLines && chatLines[0].gameObject.activeInHierarchy)
		{
			updateChatLines = false;
			FillChatLines();
			lastChatScrollSpeedTime = Time.time;
		}

		// Example: with chatScrollSpeed 2 and the last step at 10, the first frame after 12 drops
		// the oldest entry; blanks go first, so lines move up one row per step until the buffer
		// empties.
		if (Time.time - lastChatScrollSpeedTime <= chatScrollSpeed) return;
		lastChatScrollSpeedTime = Time.time;

		if (chatLines[0].gameObject.activeInHierarchy)
		{
			scrolledChatLines.RemoveAt(0);
			scrolledChatLinesForTeamOnly.RemoveAt(0);
			FillChatLines();
		}
	}

	public virtual void FillChatLines()
	{
		if (!MultiplayerGame.instance) return;

		if (chatLines.Length == 0) return;

		int i;

		List<string> wrappedScrolledChatLines = new List<string>();
		List<bool> wrappedScrolledChatLinesForTeamsOnly = new List<bool>();

		// Gets the first row and the row count and writes its results into the two new lists; rows
		// beyond the wrapped output are blanked in normal colour.
		ChatScreenKeyboard.PrepareWrappedChatLines(chatLines[0], chatLines.Length, scrolledChatLines, scrolledChatLinesForTeamOnly, wrappedScrolledChatLines, wrappedScrolledChatLinesForTeamsOnly);

		for (i = 0; i < wrappedScrolledChatLines.Count && i < chatLines.Length; i++)
		{
			chatLines[i].text = wrappedScrolledChatLines[i];
			// Team-only lines use chatTextColorTeam; all others use the captured normal colour.
			chatLines[i].color = !wrappedScrolledChatLinesForTeamsOnly[i] ? chatTextColorNormal : chatTextColorTeam;
		}

		for (; i < chatLines.Length; i++)
		{
			chatLines[i].text = string.Empty;
			chatLines[i].color = chatTextColorNormal;
		}
	}

	public static void UpdateTurnUI()
	{
		if (instance) instance.UpdateTurnControls();
	}

	void UpdateTurnControls()
	{
		MUI_click_Effect clickEffect;
		// Reads the turn state once and applies it to every entry.
		bool localPlayerTurn = MultiplayerMission.IsCurrentTurnOfLocalPlayer();

		for (int i = 0; i < otherTurnDisabledUI.Length; i++)
		{
			clickEffect = (MUI_click_Effect)otherTurnDisabledUI[i].GetComponent(typeof(MUI_click_Effect));
			if (clickEffect) clickEffect.SetEnabled(localPlayerTurn);
		}
	}

	public virtual void OnClickCameraOnPlayer()
	{
		MultiplayerMission.OnSetCameraLookAtOtherPlayers(true);
		// Sets the camera mode, then refreshes the buttons so the other one becomes active.
		UpdateCameraButtons();
	}

	public virtual void OnClickCameraOnEnemy()
	{
		MultiplayerMission.OnSetCameraLookAtOtherPlayers(false);
		UpdateCameraButtons();
	}

	public static void UpdateChangedCameraLookAtOtherMode()
	{
		if (instance) instance.UpdateCameraButtons();
	}

	public virtual void UpdateCameraButtons()
	{
		if (!MultiplayerGame.instance) return;

		// Exactly one camera button is active: the player button while not looking at other
		// players, the enemy button while looking at them.
		buttonCameraOnPlayer.SetActive(!MultiplayerMission.IsCameraLookAtOtherPlayers());
		buttonCameraOnEnemy.SetActive(MultiplayerMission.IsCameraLookAtOtherPlayers());
	}
}
