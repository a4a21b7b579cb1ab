/*
 * Builds a match with Scenes.CreateMultiplayerGame, loads the tutorial level in match mode and
 * drives UI_Multiplayer through its static calls and messages. The tests check which windows are
 * shown, their texts and colours, and how chat, revenge and the finish flow behave over frames.
 * Time-based behaviour is measured with Run or by stepping UnityHost.Frame while watching a
 * renderer's enabled flag.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MultiplayerTests : GameTest
{
    MultiplayerGame game;

    /// <summary>
    /// The base constructor has already run; these statics belong to the multiplayer scripts, which
    /// GameTest does not reset, and several tests change them.
    /// </summary>
    public MultiplayerTests()
    {
        MultiplayerMission.currentTurnOfLocalPlayer = true;
        MultiplayerMission.OnSetCameraLookAtOtherPlayers(false);
        ChatScreenKeyboard.showInputOnlyKeyboard = false;
        CloudSave_UserSession.active_tournament_info_saved = "";
    }

    void StartMatch()
    {
        // The game is created before the level loads, so the level builds in match mode.
        game = Scenes.CreateMultiplayerGame();
        Load(LoadingLevel.levelTutorial);
    }

    static UI_Multiplayer Ui => GameObject.Find("UI_Multiplayer").GetComponent<UI_Multiplayer>();
    /// <summary>
    /// Converts the found object to bool, so a name that Find does not return gives false.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name);
    static string[] ChatLines() => Ui.chatLines.Select(t => t.text).ToArray();

    [Fact]
    public void EachModeHidesTheObjectsOfTheOther()
    {
        Load(LoadingLevel.levelTutorial);
        Assert.True(Shown("campaignLabel"));
        Assert.False(Shown("matchLabel"));
        Assert.Empty(Ui.chatLines);
        Assert.Empty(Texts("chatLine0"));
        // After a campaign load, starting a match swaps the labels and gives four chat lines.
        StartMatch();
        Assert.False(Shown("campaignLabel"));
        Assert.True(Shown("matchLabel"));
        Assert.Equal(4, Ui.chatLines.Length);
    }

    [Fact]
    public void MessageWindowsShowHideAndSkip()
    {
        StartMatch();
        UI_Multiplayer.MessageInfo("Your turn", 1, false, true);
        Run(0.5f);
        Assert.Equal("Your turn", Text("messageInfoText"));
        // Half a second after an important message it counts as shown longer than 0.3 but not 0.7
        // seconds.
        Assert.True(UI_Multiplayer.IsImportantMessageInfoDisplayedForLongerThen(0.3f));
        Assert.False(UI_Multiplayer.IsImportantMessageInfoDisplayedForLongerThen(0.7f));
        // A click does not close the window at once; it is gone only after 0.6 more seconds.
        Send("UI_Multiplayer", "OnClickMessageInfo");
        Assert.True(Shown("messageInfoWindow"));
        Run(0.6f);
        Assert.False(Shown("messageInfoWindow"));
        Assert.False(UI_Multiplayer.IsImportantMessageInfoDisplayed());

        // This second window stays up after two seconds but is not counted as important, and a
        // click closes it.
        UI_Multiplayer.Message2Info("Wait", 0, true);
        Run(2);
        Assert.True(Shown("message2InfoWindow"));
        Assert.False(UI_Multiplayer.IsImportantMessage2InfoDisplayed());
        Send("UI_Multiplayer", "OnClickMessage2Info");
        Assert.False(Shown("message2InfoWindow"));

        // With true as its fourth argument the small text is red; an empty text hides the window.
        UI_Multiplayer.MessageSmallInfo("Hurry", 0, false, true);
        Assert.Equal(new Color(1, 0, 0), GameObject.Find("messageSmallInfoText").GetComponent<TextMesh>().color);
        UI_Multiplayer.MessageSmallInfo("", 0, false, false);
        Assert.False(Shown("messageSmallInfoWindow"));
    }

    [Theory]
    [InlineData(true, false, "[WOLF] vs [BEAR]  -  Victory!", "", 1f)]
    [InlineData(false, true, "[WOLF] vs [BEAR]  -  Draw", "The time limit was reached.", 0.5f)]
    [InlineData(false, false, "[WOLF] vs [BEAR]  -  Defeat", "Try again!", 0.5f)]
    public void TheFinishWindowTellsTheResultAndFigures(bool victory, bool draw, string title, string subtitle, float rewardAlpha)
    {
        StartMatch();
        UI_Multiplayer.ShowFinishWindow(victory, draw);
        Run(0.1f);
        Assert.Equal(title, Text("finishTitle"));
        Assert.Equal(subtitle, Text("finishSubtitle"));
        // The first two texts are skipped; the rest are the same figures for every result.
        Assert.Equal(new[] { "1234", "801", "120", "300", "49", "2 scrolls, 1 potions", "470", "25", "10" }, Ui.finishWindowTexts.Skip(2).Select(t => t.text));
        // Rewards are fully opaque on a victory and half transparent on a draw or a defeat.
        Assert.Equal(rewardAlpha, Ui.finishWindowVictoryTexts[0].color.a);
        Assert.Equal(rewardAlpha, Ui.finishWindowVictoryLabels[1].color.a);
        Assert.True(Shown("scorePoints"));
        Assert.False(Shown("tournamentPoints"));
        Assert.False(Shown("ingameWindow"));
        // In the default match the second close button and revenge are offered.
        Assert.Equal((false, true, true), (Shown("finishClose"), Shown("finishClose2"), Shown("finishRevenge")));
    }

    [Fact]
    public void AnOpenGameInATournamentWithoutRevenge()
    {
        // A saved tournament entry makes the match a tournament one.
        CloudSave_UserSession.active_tournament_info_saved = "t1|Winter cup";
        StartMatch();
        game.gameConfig.clansOnlyGame = false;
        game.playersOnStart[1].left = true;
        UI_Multiplayer.ShowFinishWindow(true, false);
        Run(0.1f);
        // Here the title drops the clan names, and only the single close button remains.
        Assert.Equal("Victory!", Text("finishTitle"));
        Assert.True(Shown("tournamentPoints"));
        Assert.True(Shown("tournamentLabel"));
        Assert.Equal((true, false, false), (Shown("finishClose"), Shown("finishClose2"), Shown("finishRevenge")));
    }

    [Fact]
    public void RevengeIsAskedThenBlinksThenWaitsReady()
    {
        StartMatch();
        UI_Multiplayer.ShowFinishWindow(true, false);
        Send("UI_Multiplayer", "OnClickMultiplayerFinishRevenge");
        Assert.True(game.IsRevengeRequestedByAnyPlayer());
        Renderer revengeText = GameObject.Find("finishRevengeText").renderer;
        int changes = 0;
        // Counts every change of the text's enabled flag until Time.time reaches 3; at least three
        // changes show a blink.
        for (bool was = revengeText.enabled; Time.time < 3; UnityHost.Frame())
        {
            changes += revengeText.enabled != was ? 1 : 0;
            was = revengeText.enabled;
        }
        Assert.True(changes >= 3);

        // Marking ready checks the box and hides the revenge button.
        Send("UI_Multiplayer", "OnClickMultiplayerReadyRevenge");
        CloudSave_Checkbox ready = GameObject.Find("finishRevengeReady").GetComponent<CloudSave_Checkbox>();
        Assert.True(ready.isChecked);
        Assert.False(Shown("finishRevenge"));
        // Clearing the local player's flag does not hide the ready checkbox.
        game.GetLocalPlayer().revengeReady = false;
        Run(0.1f);
        Assert.True(Shown("finishRevengeReady"));

        // Once the opponent has left, only the single close button remains.
        game.playersOnStart[1].left = true;
        Run(0.1f);
        Assert.Equal((true, false, false, false), (Shown("finishClose"), Shown("finishClose2"), Shown("finishRevenge"), Shown("finishRevengeReady")));
    }

    [Fact]
    public void FinishingGoesBackToTheLobbyAfterTheFade()
    {
        StartMatch();
        game.quickStartGameMode = true;
        UI_Multiplayer.ShowFinishWindow(false, true);
        // Right after the click the match and its level are still there for the fade; a second
        // later the lobby is loaded and the game instance is gone.
        Send("UI_Multiplayer", "OnClickMultiplayerFinishMission");
        Assert.True(MultiplayerGame.instance);
        Assert.Equal(LoadingLevel.levelTutorial, Application.loadedLevelName);
        Run(1);
        Assert.Equal(LoadingLevel.levelMultiplayer, Application.loadedLevelName);
        Assert.False(MultiplayerGame.instance);
        Assert.True(MultiplayerSession.comingBackFromMultiplayerMission);
        Player.SaveToDisk();
        Assert.Contains("BackFromMulti=Draw", File.ReadAllLines(SavePath));
    }

    [Theory]
    [InlineData(false, "BackFromMulti=Victory")]
    [InlineData(true, null)]
    public void OnlyTheFirstResultCountsAndNoneDuringARevengeRestart(bool restarting, string saved)
    {
        StartMatch();
        // With every player ready for revenge, the results are treated as a restart and none is
        // recorded.
        foreach (MultiplayerPlayer player in game.playersOnStart)
            player.revengeReady = restarting;
        UI_Multiplayer.BackFromMissionToBase(eBackFromMulti.Victory);
        UI_Multiplayer.BackFromMissionToBase(eBackFromMulti.Fail);
        Player.SaveToDisk();
        // Only the first result, Victory, is saved; during a restart nothing is saved, so the
        // first line is null.
        Assert.Equal(saved, File.ReadAllLines(SavePath).FirstOrDefault());
    }

    [Fact]
    public void ChatOpensOverTheRightWindowAndHides()
    {
        StartMatch();
        // Argument 0 opens chat over the in-game window and 1 over the finish window; hiding
        // brings back whichever window it covered.
        Send("UI_Multiplayer", "OnShowMultiplayerChat", 0);
        Assert.Equal((false, true), (Shown("ingameWindow"), Shown("chatKeyboard")));
        UI_Multiplayer.HideMultiplayerChat();
        Assert.Equal((true, false), (Shown("ingameWindow"), Shown("chatKeyboard")));

        // With the input-only keyboard the other chat keyboard opens, and a message received while
        // it is open shows its new-chat mark.
        ChatScreenKeyboard.showInputOnlyKeyboard = true;
        UI_Multiplayer.ShowFinishWindow(true, false);
        Send("UI_Multiplayer", "OnShowMultiplayerChat", 1);
        Assert.Equal((false, true), (Shown("finishWindow"), Shown("chatInputKeyboard")));
        UI_Multiplayer.OnReceivedMultiplayerChat("gg", false);
        Assert.True(Shown("chatInputKeyboardNewChat"));
        UI_Multiplayer.HideMultiplayerChat();
        Assert.Equal((true, false), (Shown("finishWindow"), Shown("chatInputKeyboard")));
    }

    [Fact]
    public void ChatLinesPadWrapColourAndScroll()
    {
        StartMatch();
        UI_Multiplayer.OnReceivedMultiplayerChat("hi", false);
        Run(0.1f);
        // The four lines fill from the bottom, with empty lines padding the top.
        Assert.Equal(new[] { "", "", "", "hi" }, ChatLines());
        // A long message wraps over two lines, and a team message takes the team colour.
        UI_Multiplayer.OnReceivedMultiplayerChat("Hello there, shall we play a long game?", true);
        Run(0.1f);
        Assert.Equal(new[] { "", "hi", "Hello there, shall", "we play a long game?" }, ChatLines());
        Assert.Equal(new[] { Color.white, Color.white, Ui.chatTextColorTeam, Ui.chatTextColorTeam }, Ui.chatLines.Select(t => t.color));

        // While the first line is inactive the lines do not scroll; after it is shown again they
        // scroll once within about 4.2 seconds, dropping the oldest line and leaving an empty one
        // at the bottom.
        Ui.chatLines[0].gameObject.SetActive(false);
        Run(5);
        Ui.chatLines[0].gameObject.SetActive(true);
        Run(0.1f);
        Assert.Equal("hi", ChatLines()[1]);
        Run(4.1f);
        Assert.Equal(new[] { "hi", "Hello there, shall", "we play a long game?", "" }, ChatLines());

        // Six quick messages keep only the last four.
        for (int i = 0; i < 6; i++)
            UI_Multiplayer.OnReceivedMultiplayerChat("line " + i, false);
        Run(0.1f);
        Assert.Equal(new[] { "line 2", "line 3", "line 4", "line 5" }, ChatLines());
    }

    [Fact]
    public void TheFinishWindowsChatButtonBlinksFiveTimes()
    {
        StartMatch();
        UI_Multiplayer.ShowFinishWindow(true, false);
        UI_Multiplayer.OnReceivedMultiplayerChat("gg", false);
        Renderer chatButton = GameObject.Find("finishChatButton").renderer;
        int lit = 0;
        // Counts each switch from off to on until Time.time reaches 20; was starts true, so a
        // button that starts lit is not counted. Five such switches, ending lit, make five blinks.
        for (bool was = true; Time.time < 20; UnityHost.Frame())
        {
            lit += chatButton.enabled && !was ? 1 : 0;
            was = chatButton.enabled;
        }
        Assert.Equal(5, lit);
        Assert.True(chatButton.enabled);
    }

    [Fact]
    public void TurnControlsAndCameraButtonsFollowTheMatch()
    {
        StartMatch();
        MUI_click_Effect endTurn = GameObject.Find("endTurnButton").GetComponent<MUI_click_Effect>();
        // The end-turn button accepts clicks only on the local player's turn.
        MultiplayerMission.currentTurnOfLocalPlayer = false;
        UI_Multiplayer.UpdateTurnUI();
        Assert.False(endTurn.clickEnabled);
        MultiplayerMission.currentTurnOfLocalPlayer = true;
        UI_Multiplayer.UpdateTurnUI();
        Assert.True(endTurn.clickEnabled);

        Assert.Equal((true, false), (Shown("cameraOnPlayer"), Shown("cameraOnEnemy")));
        // The two camera buttons take turns: clicking one hides it and shows the other.
        Send("UI_Multiplayer", "OnClickCameraOnPlayer");
        Assert.Equal((false, true), (Shown("cameraOnPlayer"), Shown("cameraOnEnemy")));
        Send("UI_Multiplayer", "OnClickCameraOnEnemy");
        Assert.Equal((true, false), (Shown("cameraOnPlayer"), Shown("cameraOnEnemy")));
    }
}
