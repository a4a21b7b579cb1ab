/*
 * Drives the main menu's MusicManager through simulated time and checks its audio source. It tests
 * the fade-in, the fade-out and the song change timed by playTime, and how volume and playback
 * follow the MUI_Music preference.
 */
using UnityEngine;
using Xunit;

public class MusicTests : GameTest
{
    [Fact]
    public void MusicFadesInThenOutAfterPlayTimeAndChangesSong()
    {
        Application.LoadLevel(LoadingLevel.levelMainMenu);
        // With playTime at 8, the test expects full volume by 7.1 s, a fade-out with the same clip
        // by 11.1 s, and a new clip by 15.1 s.
        GameObject.Find("MusicManager").GetComponent<MusicManager>().playTime = 8;
        Run(0.1f);
        AudioSource audio = GameObject.Find("MusicManager").audio;
        AudioClip first = audio.clip;
        Assert.True(audio.isPlaying);
        Assert.True(audio.volume < 0.1f);
        Run(7);
        Assert.True(audio.volume >= 0.99f);
        Run(4);
        Assert.True(audio.volume < 0.8f);
        Assert.Same(first, audio.clip);
        Run(4);
        Assert.NotSame(first, audio.clip);
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void MusicFollowsTheSliderAndStaysOne()
    {
        Load(LoadingLevel.levelMainMenu);
        AudioSource audio = GameObject.Find("MusicManager").audio;
        Run(7);
        PlayerPrefs.SetFloat("MUI_Music", 0.5f);
        Run(0.1f);
        Assert.Equal(0.5f, audio.volume, 1);
        PlayerPrefs.SetFloat("MUI_Music", 0);
        Run(0.1f);
        Assert.False(audio.isPlaying);
        PlayerPrefs.SetFloat("MUI_Music", 1);
        Run(0.1f);
        Assert.True(audio.isPlaying);
        // Reloading the menu must keep the existing MusicManager and its audio source alive rather
        // than add a second one.
        Load(LoadingLevel.levelMainMenu);
        Assert.Single(Resources.FindObjectsOfTypeAll(typeof(MusicManager)));
        Assert.True(audio);
    }
}
