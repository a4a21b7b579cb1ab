/*
 * Loads the main menu and drives it through MainMenu messages, checking its texts, button layout,
 * the start and cloud routes, language switching, the credits layout and saving. Platform flags,
 * the save file and environment variables are set before Load, because the menu reads them when it
 * builds. GameTest restores all of them before the next test.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void TheMenuOpensWithLanguageButtonsAndVersion()
    {
        Load(LoadingLevel.levelMainMenu);
        Assert.Equal("Start game", Text("startGameButtonText"));
        Assert.Equal("Version 1.0", Text("versionText"));
        // The underscore line is exactly as long as the version text.
        Assert.Equal(new string('_', "Version 1.0".Length), Text("versionUnderscore"));
        Assert.Equal("", Text("specialVersionInfo"));
        // Two languages take layout 2 in an area centred at (20, 0) with extents (6, 3).
        Assert.Equal(2f, GameObject.Find("EN").transform.position.y, 3);
        Assert.Equal(0.75f, GameObject.Find("DE").transform.position.y, 3);
        // The back button sits below the two language buttons.
        Assert.Equal(-0.6f, GameObject.Find("langButtonBack").transform.position.y, 3);
        Assert.Equal(20f, GameObject.Find("DE").transform.position.x, 3);
        Assert.Equal("Deutsch", GameObject.Find("DE").GetComponentInChildren<TextMesh>().text);
    }

    [Theory]
    [InlineData(null, "Version 1.0\nOnline features need an internet connection.\nEsc goes back.")]
    [InlineData("winStore", "Version 1.0\nEsc goes back.")]
    [InlineData("keyboardAvailable", "Version 1.0\nOnline features need an internet connection.")]
    [InlineData("android", "Version 1.0\nOnline features need an internet connection.\nEsc goes back.\nThe back button goes back.")]
    public void VersionInfoKeepsTheLinesOfThePlatform(string toggled, string expected)
    {
        // Inverts one Platform flag from its desktop value before the menu builds; each flag
        // removes or adds one line of the version info.
        if (toggled != null)
            typeof(Platform).GetField(toggled).SetValue(null, !(bool)typeof(Platform).GetField(toggled).GetValue(null));
        Load(LoadingLevel.levelMainMenu);
        Assert.Equal(expected, Text("versionInfo"));
    }

    [Fact]
    public void TheTestVersionSaysSoAndHasNoCloud()
    {
        Platform.testVersionWithoutSaves = true;
        Load(LoadingLevel.levelMainMenu);
        Assert.Equal("INTERNAL TESTING VERSION", Text("specialVersionInfo"));
        Send("MainMenu", "OnCloud");
        // In the test version a second after OnCloud the menu is still loaded, so the cloud route
        // is closed.
        Run(1);
        Assert.Equal(LoadingLevel.levelMainMenu, Application.loadedLevelName);
    }

    [Theory]
    [InlineData("", "Start game", "Tutorial")]
    [InlineData("TutorialFinished=1", "Start game", "map_human")]
    [InlineData("TutorialFinished=1\nFirstMissionFinished_human=1\nCurrentMission=m3", "Continue", "map_human")]
    [InlineData("TutorialFinished=1\nFirstMissionFinished_human=1", "Continue", "base_human")]
    public void StartGameGoesWhereTheSaveHasGot(string save, string label, string level)
    {
        // Written before Load so the menu picks its label and its destination from this save.
        File.WriteAllText(SavePath, save);
        Load(LoadingLevel.levelMainMenu);
        Assert.Equal(label, Text("startGameButtonText"));
        Send("MainMenu", "OnStartGame");
        // The fade text shows at once, while the level change waits for the frames of Run(0.5f).
        Assert.Equal("Loading...", Text("fadeText"));
        Run(0.5f);
        Assert.Equal(level, Application.loadedLevelName);
        // After a tutorial start the written save holds only the empty mission, the race and
        // difficulty -1.
        Player.SaveToDisk();
        if (level == LoadingLevel.levelTutorial)
            Assert.Equal(new[] { "CurrentMission=", "CurrentRace=human", "Difficulty=-1" }, File.ReadAllLines(SavePath));
    }

    [Fact]
    public void StartGameWaitsForTheCloudLoginAndAStartedLoad()
    {
        Load(LoadingLevel.levelMainMenu);
        // While a cloud login is in progress, OnStartGame leaves the menu loaded for a whole
        // second.
        CloudSave_Controller.Instance.loggingIn = true;
        Send("MainMenu", "OnStartGame");
        Run(1);
        Assert.Equal(LoadingLevel.levelMainMenu, Application.loadedLevelName);
        CloudSave_Controller.Instance.loggingIn = false;
        // OnSelectRace starts its load first, so the OnStartGame after it does not change the
        // destination and the game ends at the race choice.
        Send("MainMenu", "OnSelectRace");
        Send("MainMenu", "OnStartGame");
        Run(1);
        Assert.Equal(LoadingLevel.levelChooseRace, Application.loadedLevelName);
    }

    [Fact]
    public void ExitSavesTheSettingsAndQuits()
    {
        Load(LoadingLevel.levelMainMenu);
        // The settings file is written during the Send, but the quit flag is set only after later
        // frames.
        Send("MainMenu", "OnExit");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerprefs.txt")));
        Assert.False(UnityHost.quit);
        Run(1);
        Assert.True(UnityHost.quit);
    }

    [Fact]
    public void CloudOpensTheCloudSaveScene()
    {
        Load(LoadingLevel.levelMainMenu);
        Send("MainMenu", "OnCloud");
        Run(0.5f);
        Assert.Equal(CloudSave_Config.cloudSaveSceneName, Application.loadedLevelName);
    }

    [Fact]
    public void ALanguageButtonTranslatesAndAskToReloadTheMenu()
    {
        Load(LoadingLevel.levelMainMenu);
        TextMesh chooseRace = GameObject.Find("chooseRaceButton").GetComponent<TextMesh>();
        // Clicking the current language changes nothing and the main screen stays.
        Send("EN", "Click");
        Assert.NotNull(GameObject.Find("mainScreen"));
        // Another language hides the main screen, shows the change notice, and translates texts
        // already built, as the TextMesh captured before shows.
        Send("DE", "Click");
        Assert.Null(GameObject.Find("mainScreen"));
        Assert.Equal("Volk wählen", chooseRace.text);
        Assert.Equal("Die Sprache wurde geändert.\nÜbernehmen lädt das Menü neu.", Text("newLanguageChangeText"));
        Assert.Equal("Übernehmen", Text("applyButton"));
        // Applying reloads the menu in the new language with the main screen back.
        Send("MainMenu", "OnApplyNewLanguageChange");
        Assert.Equal("Spiel starten", Text("startGameButtonText"));
        Assert.NotNull(GameObject.Find("mainScreen"));
    }

    [Theory]
    [InlineData(true, null, "Version 1.1 is available!")]
    [InlineData(false, null, null)]
    [InlineData(true, "file:///nowhere", null)]
    public void TheUpdateNoticeNeedsAStoreANewerVersionAndALink(bool google, string server, string notice)
    {
        Platform.google = google;
        Environment.SetEnvironmentVariable("CONFIG_SERVER_URL", server);
        Load(LoadingLevel.levelMainMenu);
        // The notice object may be missing, so ?. turns its absence into null. The notice shows
        // only for the Google store when no config server URL is given.
        Assert.Equal(notice, GameObject.Find("updateAvailableInfo")?.GetComponent<TextMesh>().text);
    }

    [Fact]
    public void CreditsAreSizedOnceThenRewound()
    {
        Load(LoadingLevel.levelMainMenu);
        Send("MainMenu", "UpdateCreditsText");
        Assert.StartsWith("Game design\nProgramming", Text("creditsText"));
        // Six lines where there was one: the background grows by five and moves down by half that.
        Transform background = GameObject.Find("creditsBkg").transform;
        Assert.Equal(13f, background.localScale.y);
        Assert.Equal(-2.5f, background.localPosition.y);
        // (13 - 2 * 4 + 3 + 3) * 2
        MUI_Scroll scroll = GameObject.Find("creditsScroller").GetComponent<MUI_Scroll>();
        Assert.Equal(22f, scroll.size.y);
        // Moving the scroller and updating again rewinds it to zero, while the background stays at
        // 13, so sizing happens only once.
        scroll.transform.localPosition = new Vector3(0, 5, 0);
        Send("MainMenu", "UpdateCreditsText");
        Assert.Equal(Vector3.zero, scroll.transform.localPosition);
        Assert.Equal(13f, background.localScale.y);
    }

    [Fact]
    public void TheMenuWindowSavesAndClearsTheSave()
    {
        Load(LoadingLevel.levelMainMenu);
        Player.SetCurrentMission("m3");
        Send("MenuWindow", "Save");
        Assert.Equal("Game saved.", Text("menuWindowMessage"));
        // The next start, with the same data folder, reads the save back.
        string folder = Application.persistentDataPath;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        Assert.Equal("", Player.GetCurrentMission());
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Assert.Equal("m3", Player.GetCurrentMission());
        // ClearSave removes the file and also empties the mission held in memory.
        Send("MenuWindow", "ClearSave");
        Assert.Equal("Save deleted.", Text("menuWindowMessage"));
        Assert.False(File.Exists(SavePath));
        Assert.Equal("", Player.GetCurrentMission());
    }
}
