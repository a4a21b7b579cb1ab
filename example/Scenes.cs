// The scenes of the levels that the jobs reach, built and wired as the editor would save them.
using System;
using System.IO;
using UnityEngine;

/// <summary>Registers a builder for each level; levels without one load empty.</summary>
public static class Scenes
{
    /// <summary>The config server: CONFIG_SERVER_URL, else the config-server folder beside the program.</summary>
    public static string ConfigServerUrl =>
        Environment.GetEnvironmentVariable("CONFIG_SERVER_URL") ?? new Uri(Path.Combine(AppContext.BaseDirectory, "config-server")).AbsoluteUri;

    /// <summary>
    /// Maps each level name to the method that builds its scene. The tutorial, the human map and
    /// the human base all share MissionScene, so a change there reaches all three.
    /// </summary>
    public static void Register()
    {
        UnityHost.RegisterScene(LoadingLevel.levelLoading, Loading);
        UnityHost.RegisterScene(LoadingLevel.levelMainMenu, MainMenuScene);
        foreach (string level in new[] { LoadingLevel.levelTutorial, Player.GetMapSceneName(eRace.human), Player.GetBaseSceneName(eRace.human) })
            UnityHost.RegisterScene(level, MissionScene);
    }

    /// <summary>The match as the lobby leaves it: the local player against one opponent, clans only.</summary>
    public static MultiplayerGame CreateMultiplayerGame()
    {
        // Main calls this before it loads the first level when --multiplayer is given. It fills in
        // the players and the end-of-match figures that the mission screens read.
        var game = Obj("MultiplayerGame").AddComponent<MultiplayerGame>();
        game.gameConfig.clansOnlyGame = true;
        // Two players, each with its own clan tag, which fits clansOnlyGame being set just above.
        game.playersOnStart = new[] { new MultiplayerPlayer { clanTag = "WOLF" }, new MultiplayerPlayer { clanTag = "BEAR" } };
        game.totalDealtDamage = 1234.7f;
        game.totalReceivedDamage = 801.2f;
        game.damageRewardGold = 120.5f;
        game.victoryRewardGold = 300;
        game.chestLootedGold = 49.9f;
        game.chestLootedScrollsCount = 2;
        game.chestLootedPotionsCount = 1;
        game.scorePoints = 25;
        game.tournamentPoints = 10;
        return game;
    }

    /// <summary>
    /// Makes a named object under parent, or at the root when parent is null or destroyed. Its z is
    /// always 0.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        // This uses Unity's bool test on GameObject, so a destroyed parent counts the same as
        // null.
        g.transform.parent = parent ? parent.transform : null;
        // The parent is set first, so x and y are offsets from the parent and not world positions.
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// Scale, not size, gives the width and height. A 10×1 box is ten times as wide as it is tall.
    /// </summary>
    static GameObject Box(string name, GameObject parent, float x, float y, float width, float height)
    {
        var g = Obj(name, parent, x, y);
        g.transform.localScale = new Vector3(width, height, 1);
        // The Renderer gives the box something to draw and colour. MUI_Fade reads renderer on its
        // own object.
        g.AddComponent<Renderer>();
        return g;
    }

    /// <summary>A text; with a key it is a label translated by MUI_Translate.</summary>
    static TextMesh Text(string name, GameObject parent, float x, float y, string key = null)
    {
        var text = Obj(name, parent, x, y).AddComponent<TextMesh>();
        // Only keyed texts get MUI_Translate. Texts without a key are left for code to fill.
        if (key != null)
            text.gameObject.AddComponent<MUI_Translate>().key = key;
        return text;
    }

    /// <summary>A text that the scene shows as it is.</summary>
    static TextMesh Label(string name, GameObject parent, float x, float y, string label)
    {
        // Label passes no key, so nothing translates the text set here.
        var text = Text(name, parent, x, y);
        text.text = label;
        return text;
    }

    static MultiplayerGameChatScreenKeyboard Keyboard(string name, GameObject parent)
    {
        var keyboard = Obj(name, parent).AddComponent<MultiplayerGameChatScreenKeyboard>();
        // The input line and the new-message sign are children of the keyboard, so they show and
        // hide with it.
        Label(name + "Input", keyboard.gameObject, 0, 0, "Type a message");
        keyboard.receivedChatSign = Label(name + "NewChat", keyboard.gameObject, 0, 1, "New message!").gameObject;
        // This runs after the children are built, so the keyboard is closed when the scene starts.
        keyboard.gameObject.SetActive(false);
        return keyboard;
    }

    /// <summary>A button that calls function on target with its parameter when it gets Click.</summary>
    static MUI_click_CallFunction_String Button(string name, GameObject parent, float x, float y, GameObject target, string function)
    {
        // The parameter is left unset here. Callers that need one, like the offer wall's open
        // button, set param afterwards.
        var button = Obj(name, parent, x, y).AddComponent<MUI_click_CallFunction_String>();
        button.target = target;
        button.functionName = function;
        return button;
    }

    static void Fade()
    {
        // The overlay is a 100×100 box so it covers the view. MUI_Fade.Out turns on both its
        // renderer and its child text.
        var fade = Box("Fade", null, 0, 0, 100, 100).AddComponent<MUI_Fade>();
        fade.text = Text("fadeText", fade.gameObject, 0, 0);
    }

    /// <summary>The loading screen: a LoadingLevel with its progress group and bar.</summary>
    static void Loading()
    {
        // The progress group sits at the root, and the bar is a 10×1 box inside it.
        var loading = Obj("LoadingLevel").AddComponent<LoadingLevel>();
        loading.progressGroup = Obj("progressGroup");
        loading.progressBar = Box("progressBar", loading.progressGroup, 0, 0, 10, 1);
    }

    /// <summary>
    /// The main menu with its language and credits screens, the settings window, the music, the
    /// config download and the fade.
    /// </summary>
    static void MainMenuScene()
    {
        var root = Obj("MainMenu");
        var menu = root.AddComponent<MainMenu>();
        menu.mainScreen = Obj("mainScreen", root);
        // This text has no key. The other main-screen buttons get translated keys.
        menu.startGameButtonText = Text("startGameButtonText", menu.mainScreen, 0, 3);
        Text("chooseRaceButton", menu.mainScreen, 0, 2, "tChooseRace");
        Text("cloudButton", menu.mainScreen, 0, 1, "tCloudSave");
        Text("exitButton", menu.mainScreen, 0, 0, "tExit");
        menu.versionText = Text("versionText", menu.mainScreen, -8, -4);
        menu.versionUnderscore = Text("versionUnderscore", menu.mainScreen, -8, -4.5f);
        menu.versionInfo = Text("versionInfo", menu.mainScreen, -8, -6);
        menu.specialVersionInfo = Text("specialVersionInfo", menu.mainScreen, 0, 5);
        menu.updateAvailableInfo = Text("updateAvailableInfo", menu.mainScreen, 0, -2);

        menu.newLanguageChangeScreen = Obj("newLanguageChangeScreen", root);
        // Starts hidden. The menu shows it when GameConfig reports a language change that has to
        // be applied.
        menu.newLanguageChangeScreen.SetActive(false);
        menu.newLanguageChangeText = Text("newLanguageChangeText", menu.newLanguageChangeScreen, 0, 1);
        Text("applyButton", menu.newLanguageChangeScreen, 0, -1, "tApply");

        // The language screen is placed at x 20 and the credits at x 40, so they sit apart from
        // the main screen along x.
        var languageScreen = Obj("languageScreen", root, 20, 0);
        Text("languageTitle", languageScreen, 0, 4, "tLanguage");
        menu.langButtonArea = Box("langButtonArea", languageScreen, 0, 0, 12, 6);
        // The prefab button sends SetLanguage to root, the object that holds MainMenu, with the
        // button's parameter.
        menu.langButtonPrefab = Button("langButton", languageScreen, 0, 0, root, "SetLanguage").gameObject;
        Text("label", menu.langButtonPrefab, 0, 0);
        menu.langButtonBack = Text("langButtonBack", languageScreen, 0, 0, "tBack").gameObject;

        menu.creditsAnchor = Obj("creditsAnchor", root, 40, 0);
        menu.creditsAnchorTop = Obj("creditsAnchorTop", menu.creditsAnchor, 0, 4);
        menu.creditsBkg = Box("creditsBkg", menu.creditsAnchor, 0, 0, 10, 8);
        menu.creditsScroller = Obj("creditsScroller", menu.creditsAnchor);
        menu.creditsScroller.AddComponent<MUI_Scroll>();
        menu.creditsText = Text("creditsText", menu.creditsScroller, 0, 3);

        // The settings window sits at the root at y -10, not under MainMenu.
        var window = Obj("MenuWindow", null, 0, -10);
        window.AddComponent<MenuWindow>().textMessage = Text("menuWindowMessage", window, 0, 1);
        Text("saveButton", window, -2, 0, "tSave");
        Text("clearSaveButton", window, 2, 0, "tClearSave");

        var music = Obj("MusicManager");
        music.AddComponent<AudioSource>();
        // Each clip has 44100 samples per second, so 44100 * 20 samples at 44100 Hz is 20 seconds
        // of stereo, and song2 is 30 seconds.
        music.AddComponent<MusicManager>().songs = new[] {
            AudioClip.Create("song1", 44100 * 20, 2, 44100, false),
            AudioClip.Create("song2", 44100 * 30, 2, 44100, false) };

        // GameConfig.Start fetches serverUrl + "/config.txt". Its Awake destroys any later copy,
        // so after a menu reload the first instance, with its URL, stays.
        Obj("GameConfig").AddComponent<GameConfig>().serverUrl = ConfigServerUrl;

        Fade();

        OfferWallObjects();
    }

    /// <summary>
    /// The offer wall, its open button and the offer list, a window that the open button shows
    /// and its back button hides.
    /// </summary>
    static void OfferWallObjects()
    {
        Obj("OfferWall").AddComponent<OfferWall>();
        // ScreenSwitch.Show(name) activates only the child with that name. Every window it
        // switches must be a direct child of this object.
        var windows = Obj("Windows");
        windows.AddComponent<ScreenSwitch>();
        var open = Obj("offerWallOpen", null, 8, 3).AddComponent<OfferWall_OpenButton>();
        open.button = Button("offerWallButton", open.gameObject, 0, 0, windows, "Show").gameObject;
        // The parameter must match the name of the list object below. Renaming either one means
        // the button no longer opens the list.
        open.button.GetComponent<MUI_click_CallFunction_String>().param = "offerList";
        Text("offerWallButtonLabel", open.button, 0, 0, "tOfferWall");

        var listObject = Obj("offerList", windows);
        var list = listObject.AddComponent<OfferWall_List>();
        list.anchorCenter = Obj("anchorCenter", listObject);
        list.anchorItems = Obj("anchorItems", listObject, 0, 4);
        list.anchorItems.AddComponent<MUI_Scroll>();
        // The row template is a plain object, not a component. Its parts are real scene objects
        // under anchorItems.
        var row = list.itemPrefab = new OfferWallItemObject();
        row.group = Obj("offerRow", list.anchorItems);
        row.button = Obj("offerButton", row.group, 6, 0);
        Text("offerButtonLabel", row.button, 0, 0);
        row.icon = Box("offerIcon", row.group, -6, 0, 1, 1);
        row.name = Text("offerName", row.group, -4, 0.5f);
        row.installInfo = Text("offerInstallInfo", row.group, -4, -0.5f);
        row.descriptionButton = Obj("offerDescriptionButton", row.group, 4, 0);
        row.nextPos = Obj("offerNextPos", row.group, 0, -2);
        list.descriptionGroup = Obj("offerDescription", listObject, 10, 0);
        list.descriptionText = Text("offerDescriptionText", list.descriptionGroup, 0, 0);
        // The back button calls Show on the same Windows object as the open button does.
        list.buttonBack = Button("offerListBack", listObject, 0, -5, windows, "Show").gameObject;
        Text("offerListBackLabel", list.buttonBack, 0, 0, "tBack");
        // The list is hidden only after its children are built, so they are created active inside
        // an inactive window.
        listObject.SetActive(false);
    }

    /// <summary>
    /// A mission: its in-game window and the multiplayer mission screen with its message windows,
    /// finish window, revenge controls, chat keyboards and chat lines.
    /// </summary>
    static void MissionScene()
    {
        var ingame = Obj("UI_Ingame").AddComponent<UI_Ingame>();
        ingame.window = Obj("ingameWindow", ingame.gameObject);
        // The same end-turn object also goes into otherTurnDisabledUI below, so it is both an
        // in-game button and the control that is disabled between turns.
        var endTurn = Label("endTurnButton", ingame.window, 6, -4, "End turn");
        endTurn.gameObject.AddComponent<MUI_click_Effect>();
        Label("chatButton", ingame.window, 4, -4, "Chat");

        var root = Obj("UI_Multiplayer");
        var ui = root.AddComponent<UI_Multiplayer>();
        // The multiplayer and campaign labels share one position. Only one of them is meant to
        // show.
        ui.multiplayerOnlyUI = new[] { Label("matchLabel", root, -6, 4, "Multiplayer match").gameObject };
        ui.singleplayerOnlyUI = new[] { Label("campaignLabel", root, -6, 4, "Campaign").gameObject };
        ui.otherTurnDisabledUI = new[] { endTurn.gameObject };
        ui.messageInfoWindow = Obj("messageInfoWindow", root, 0, 2);
        ui.messageInfoText = Text("messageInfoText", ui.messageInfoWindow, 0, 0);
        ui.message2InfoWindow = Obj("message2InfoWindow", root, 0, 1);
        ui.message2InfoText = Text("message2InfoText", ui.message2InfoWindow, 0, 0);
        ui.messageSmallInfoWindow = Obj("messageSmallInfoWindow", root, 0, 0);
        ui.messageSmallInfoText = Text("messageSmallInfoText", ui.messageSmallInfoWindow, 0, 0);
        // Red, the colour used for blinking small messages.
        ui.messageSmallInfoColorBlink = new Color(1, 0, 0);

        ui.finishWindow = Obj("finishWindow", root);
        string[] figures = { "finishTitle", "finishSubtitle", "dealtDamage", "receivedDamage", "damageReward", "victoryReward",
            "chestGold", "chestScrollsPotions", "totalReward", "scorePoints", "tournamentPoints" };
        ui.finishWindowTexts = new TextMesh[figures.Length];
        for (int i = 0; i < figures.Length; i++)
            ui.finishWindowTexts[i] = Text(figures[i], ui.finishWindow, 2, 4 - i * 0.7f);
        // Indices 5, 8, 9 and 10 are victoryReward, totalReward, scorePoints and tournamentPoints
        // in the figures list. Reordering that list breaks this.
        ui.finishWindowVictoryTexts = new[] { ui.finishWindowTexts[5], ui.finishWindowTexts[8], ui.finishWindowTexts[9], ui.finishWindowTexts[10] };
        // The label y values 0.5, -1.6, -2.3 and -3 match rows 5, 8, 9 and 10 above, so each label
        // lines up with its figure.
        ui.finishWindowVictoryLabels = new[] { Label("victoryRewardLabel", ui.finishWindow, -2, 0.5f, "Victory reward"),
            Label("totalRewardLabel", ui.finishWindow, -2, -1.6f, "Total reward"), Label("scoreLabel", ui.finishWindow, -2, -2.3f, "Score"),
            Label("tournamentLabel", ui.finishWindow, -2, -3, "Tournament") };
        ui.finishWindowShowChatButtonItems = new[] { Label("finishChatButton", ui.finishWindow, -4, -4, "Chat").gameObject };
        ui.finishWindowButtonClose = Label("finishClose", ui.finishWindow, 0, -4, "Close").gameObject;
        ui.finishWindowButtonClose2 = Label("finishClose2", ui.finishWindow, 2, -4, "Close").gameObject;
        ui.finishWindowButtonRevenge = Obj("finishRevenge", ui.finishWindow, 4, -4);
        ui.finishWindowButtonRevengeText = Label("finishRevengeText", ui.finishWindowButtonRevenge, 0, 0, "Revenge");
        // It shares the revenge button's spot at (4, -4), so the two take each other's place.
        ui.finishWindowButtonRevengeReady = Obj("finishRevengeReady", ui.finishWindow, 4, -4).AddComponent<CloudSave_Checkbox>();
        Label("finishRevengeReadyLabel", ui.finishWindowButtonRevengeReady.gameObject, 0, 0, "Ready for revenge");
        ui.finishWindow.SetActive(false);
        // The in-game window is listed here, so it can be hidden when the finish window shows.
        ui.finishHideWindows = new[] { ingame.window };

        ui.buttonCameraOnPlayer = Label("cameraOnPlayer", root, 6, 4, "Look at the enemy").gameObject;
        // Both camera buttons share one position, one in place of the other.
        ui.buttonCameraOnEnemy = Label("cameraOnEnemy", root, 6, 4, "Look at your army").gameObject;
        ui.chatKeyboard = Keyboard("chatKeyboard", root);
        ui.chatInputKeyboard = Keyboard("chatInputKeyboard", root);
        ui.chatLines = new TextMesh[4];
        for (int i = 0; i < ui.chatLines.Length; i++)
            ui.chatLines[i] = Text("chatLine" + i, root, -6, -1 - i * 0.7f);
        // Green, the colour for team-only chat lines.
        ui.chatTextColorTeam = new Color(0, 1, 0);

        Fade();
        CutsceneObjects();
    }

    /// <summary>The cutscene, its dialogue, two units, the fights and the camera.</summary>
    static void CutsceneObjects()
    {
        Obj("CutsceneManager").AddComponent<CutsceneManager>();
        var dialogue = Obj("Dialogue").AddComponent<Dialogue>();
        dialogue.window = Obj("dialogueWindow", dialogue.gameObject, 0, -3);
        dialogue.text = Text("dialogueText", dialogue.window, 0, 0);
        // OK sends OnClickClose to the Dialogue object, which hides the window that Dialogue.Awake
        // hid at the start.
        Label("dialogueOkLabel", Button("dialogueOk", dialogue.window, 4, -1, dialogue.gameObject, "OnClickClose").gameObject, 0, 0, "OK");
        // These ids are the ones FightManager.FightAI writes in its hit log.
        Obj("sniper", null, 10, 5).AddComponent<Unit>().id = 1;
        Obj("enemy", null, 30, 12).AddComponent<Unit>().id = 5;
        Obj("FightManager").AddComponent<FightManager>();
        // The camera is set back at z -10. CameraMove.LookAt keeps z, so later moves keep that
        // distance.
        Obj("Camera", null, 0, 0).AddComponent<CameraMove>().transform.position = new Vector3(0, 0, -10);
    }
}
