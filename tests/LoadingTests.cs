/*
 * Checks LoadingLevel and Song: reading a song's name and phrases, direct and asynchronous level
 * loads, and telling base levels apart by name.
 */
using UnityEngine;
using Xunit;

public class LoadingTests : GameTest
{
    [Fact]
    public void SongReadsItsNameAndPhrases()
    {
        var song = new Song();
        // The name is the first line; the phrases are the comma-separated numbers of the second,
        // with spaces and CRLF endings ignored.
        song.Initialize("Battle\r\n4, 8 ,15,16\r\n");
        Assert.Equal("Battle", song.name);
        Assert.Equal(new[] { 4, 8, 15, 16 }, song.phrases);
    }

    [Fact]
    public void SyncLoadGoesStraightToTheLevel()
    {
        LoadingLevel.LoadLevel("base_human", false);
        Assert.Equal("base_human", Application.loadedLevelName);
    }

    [Fact]
    public void AsyncLoadShowsProgressOnTheLoadingScreen()
    {
        LoadingLevel.LoadLevel("map_human", true);
        Assert.Equal(LoadingLevel.levelLoading, Application.loadedLevelName);
        Material bar = GameObject.Find("progressBar").renderer.material;
        // UnityHost.Frame sets each pending load's progress to 1 and loads its level on a later
        // frame, so these frames finish the load and leave the bar at 1.
        Run(0.1f);
        Assert.Equal("map_human", Application.loadedLevelName);
        Assert.Equal(1f, bar.GetFloat("_ProgressPos"));
    }

    [Theory]
    [InlineData("base_human", true)]
    [InlineData("Base_orc", true)]
    [InlineData("map_human", false)]
    public void BaseLevelsAreKnownByTheirPrefix(string level, bool isBase)
    {
        // Base_orc counts as a base, so the prefix check ignores case.
        Application.LoadLevel(level);
        Assert.Equal(isBase, LoadingLevel.IsCurrentLoadedLevelBase());
    }
}
