/*
 * Plays the tutorial's cutscene through CutsceneManager messages and dialogue clicks, checking the
 * dialogue text, the camera position and the units' state at each step. Each click is a Send, so
 * frames run between steps and the scene's timed parts can advance.
 */
using UnityEngine;
using Xunit;

public class CutsceneTests : GameTest
{
    static Unit UnitNamed(string name) => GameObject.Find(name).GetComponent<Unit>();
    /// <summary>
    /// World position of the object named Camera, compared exactly because Vector3's Equals uses
    /// its exact ==.
    /// </summary>
    static Vector3 Camera => GameObject.Find("Camera").transform.position;

    [Fact]
    public void CutsceneOnePlaysItsDialoguesAndFightOnce()
    {
        Load(LoadingLevel.levelTutorial);
        // An open dialogue holds the cutscene back: Play leaves IsPlaying false until this
        // dialogue's OK is clicked.
        Dialogue.Show("tLoading");
        Send("CutsceneManager", "SetCutscene", 1);
        Send("CutsceneManager", "Play");
        Assert.False(CutsceneManager.IsPlaying());
        Send("dialogueOk", "Click");
        Assert.True(CutsceneManager.IsPlaying());
        Assert.True(LockCameraMove.activated);
        Assert.Equal("Sniper: An enemy on the hill. Watch this!", Text("dialogueText"));
        Assert.Equal(new Vector3(30, 12, -10), Camera);

        Send("dialogueOk", "Click");
        // One second of frames lets the sniper's shot land: the enemy is down to 60, the sniper's
        // turn is still open, and the next dialogue waits two more seconds.
        Run(1);
        Assert.Equal(60, UnitNamed("enemy").health);
        Assert.False(UnitNamed("sniper").turnEnded);
        Assert.False(Dialogue.IsOpen());
        Run(2);
        Assert.Equal("Sniper: Got him. I can still move.", Text("dialogueText"));
        Assert.Equal(new Vector3(10, 5, -10), Camera);
        Assert.True(CutsceneManager.IsPlaying());

        Send("dialogueOk", "Click");
        Assert.False(CutsceneManager.IsPlaying());
        Assert.False(LockCameraMove.activated);
        // Playing again after the last dialogue opens nothing, so scene 1 runs once.
        Send("CutsceneManager", "Play");
        Assert.False(Dialogue.IsOpen());
    }

    [Fact]
    public void AMissingUnitSkipsTheSceneAndResetsIt()
    {
        Load(LoadingLevel.levelTutorial);
        // The next Send runs frames before Play, so the enemy is gone by the time Play looks for
        // it.
        Object.Destroy(GameObject.Find("enemy"));
        Send("CutsceneManager", "SetCutscene", 1);
        Assert.Contains("Error: Object is null.", Log(() => Send("CutsceneManager", "Play")));
        Assert.False(CutsceneManager.IsPlaying());
        Assert.False(Dialogue.IsOpen());
        // Even with a new unit named enemy carrying id 5, Play opens no dialogue, because the
        // failed attempt has reset the scene.
        new GameObject("enemy").AddComponent<Unit>().id = 5;
        Send("CutsceneManager", "Play");
        Assert.False(Dialogue.IsOpen());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(7)]
    public void OtherScenesPlayNothing(int scene)
    {
        // Scenes 0 and 7 play nothing: no dialogue, no playing state and no camera lock.
        Load(LoadingLevel.levelTutorial);
        Send("CutsceneManager", "SetCutscene", scene);
        Send("CutsceneManager", "Play");
        Assert.False(CutsceneManager.IsPlaying());
        Assert.False(Dialogue.IsOpen());
        Assert.False(LockCameraMove.activated);
    }

    [Fact]
    public void AMultiplayerGameHasNoCutscenes()
    {
        // With a multiplayer game created before loading, the CutsceneManager object still exists
        // but carries no CutsceneManager component.
        Scenes.CreateMultiplayerGame();
        Load(LoadingLevel.levelTutorial);
        Assert.False(CutsceneManager.HasInstance());
        Assert.False(CutsceneManager.IsPlaying());
        Assert.Null(GameObject.Find("CutsceneManager").GetComponent<CutsceneManager>());
    }
}
