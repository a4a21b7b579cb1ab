/*
 * Exercises the main menu's offer wall. It covers offers parsed from a config served out of a
 * temporary folder, the rules that show the open button, the offer list's texts, icons and
 * description box, and the install, recheck and reward flow. Most tests start with
 * StartStoreBuild, drive the UI with Send and read it back with Text and Texts. Rewards are kept
 * in ObscuredPrefs under OfferRewarded_ plus the offer id, which tests preset to change what is
 * offered.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class OfferWallTests : GameTest
{
    /// <summary>
    /// Reads the current offers on each access, so the value reflects any reload or recheck that
    /// has happened since.
    /// </summary>
    static OfferWallItem[] Offers => OfferWall.instance.GetOfferItems();

    /// <summary>The menu of a Google build with a save, once the offer wall has checked its offers.</summary>
    static void StartStoreBuild()
    {
        Platform.google = true;
        // An empty file is enough to count as an existing save, which the open button requires.
        File.WriteAllText(SavePath, "");
        Load(LoadingLevel.levelMainMenu);
        Run(0.1f);
    }

    [Fact]
    public void OffersFollowTheLanguageTheStoreAndTheDevice()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // Each OfferWall_ID starts a new offer, and the leading Reward line comes before any ID,
        // which causes the logged error. On this Google build, offer b (Amazon link only) and
        // offer c (gyro required, web link only) are expected to be dropped.
        File.WriteAllLines(Path.Combine(folder, "config.txt"), new[] {
            "OfferWall_Reward=5", "OfferWall_ID=a", "OfferWall_Name_DE=Burg", "OfferWall_Name_EN=Castle",
            "OfferWall_Description_EN=One\\nTwo", "OfferWall_GoogleLink=google", "OfferWall_AmazonAppstoreLink=amazon",
            "OfferWall_ID=b", "OfferWall_AmazonAppstoreLink=amazon",
            "OfferWall_ID=c", "OfferWall_WWWLink=web", "OfferWall_GyroRequired=1",
            "OfferWall_ID=d", "OfferWall_Name_EN=Site", "OfferWall_GoogleLink=google", "OfferWall_WWWLink=web", "OfferWall_Reward=x" });
        // The config is fetched from a file URI, so this folder stands in for the config server.
        Environment.SetEnvironmentVariable("CONFIG_SERVER_URL", new Uri(folder).AbsoluteUri);
        Platform.google = true;
        Trl.SetLanguage("DE");
        Assert.Contains("Missing OfferWall_ID in GameConfig", Log(() => Load(LoadingLevel.levelMainMenu)));
        Assert.Equal(new[] { "a", "d" }, Offers.Select(o => o.id));
        // The escaped \n in the config file must come back as a real line break.
        Assert.Equal(("Burg", "One\nTwo", "google", false), (Offers[0].name, Offers[0].description, Offers[0].installLink, Offers[0].wwwClick));
        // Offer d has both a Google link and a web link, yet the web link is expected to win, and
        // its unparsable reward must become 0.
        Assert.Equal(("Site", "web", true, 0), (Offers[1].name, Offers[1].installLink, Offers[1].wwwClick, Offers[1].goldReward));
    }

    [Fact]
    public void TheOpenButtonWaitsForEveryAnswer()
    {
        OfferWall.SetWWWOfferClicked("website");
        Platform.google = true;
        File.WriteAllText(SavePath, "");
        Application.LoadLevel(LoadingLevel.levelMainMenu);
        // Waits frame by frame until the offers are loaded; at that moment the button must still
        // be hidden until the install checks answer.
        while (Offers.Length == 0)
            UnityHost.Frame();
        Assert.False(OfferWall.instance.IsOpenButtonVisible());
        Run(0.1f);
        Assert.True(GameObject.Find("offerWallButton"));
        Assert.Empty(Resources.FindObjectsOfTypeAll(typeof(CheckAppInstalled)));
        // The website offer was marked clicked before loading, so it counts as installed and the
        // castle offer does not.
        Assert.Equal(new[] { false, true }, Offers.Select(o => o.installed));
    }

    [Theory]
    [InlineData(false, false, false)]
    [InlineData(true, true, false)]
    [InlineData(true, false, true)]
    public void TheOpenButtonNeedsASaveAndAnUnrewardedOffer(bool save, bool allRewarded, bool shown)
    {
        // With both default offers already rewarded, nothing is left to claim, so the button stays
        // hidden even with a save.
        if (allRewarded)
        {
            ObscuredPrefs.SetInt("OfferRewarded_castle", 500);
            ObscuredPrefs.SetInt("OfferRewarded_website", 100);
        }
        StartStoreBuild();
        if (!save)
            File.Delete(SavePath);
        Run(0.1f);
        Assert.Equal(shown, (bool)GameObject.Find("offerWallButton"));
    }

    [Fact]
    public void TheListShowsEachOfferWithItsIconAndDescription()
    {
        StartStoreBuild();
        Send("offerWallButton", "Click");
        Assert.Equal(new[] { "Castle Builder", "Our website" }, Texts("offerName"));
        Assert.Equal(new[] { "Install and get 500 gold", "Visit and get 100 gold" }, Texts("offerInstallInfo"));
        Assert.Equal(new[] { "Install", "Open" }, Texts("offerButtonLabel"));
        Renderer[] icons = Resources.FindObjectsOfTypeAll(typeof(Renderer)).Cast<Renderer>().Where(r => r.name == "offerIcon" && r.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(new[] { true, false }, icons.Select(r => r.enabled));
        Assert.NotNull(icons[0].material.mainTexture);

        Send("offerList", "OnClickShowDescription", 1);
        Assert.Equal("News and tips about the game.", Text("offerDescriptionText"));
        // The description box is placed at the height of the chosen offer's icon.
        Assert.Equal(icons[1].transform.position.y, GameObject.Find("offerDescription").transform.position.y);
        Send("offerList", "OnClickCloseDescription");
        Assert.Null(GameObject.Find("offerDescription"));

        // Closing all windows and reopening the list must not load any icon file again.
        Send("Windows", "Show", "");
        string log = Log(() => Send("Windows", "Show", "offerList"));
        Assert.DoesNotContain("missing-icon.png", log);
        Assert.DoesNotContain("offer-icon.png", log);
    }

    [Fact]
    public void InstallingRechecksAndClaimingEmptiesTheList()
    {
        StartStoreBuild();
        Send("offerWallButton", "Click");
        // Opening the web link marks it clicked, so after a second the button label turns into Get
        // reward, and claiming removes that offer.
        Assert.Contains("OpenURL https://www.example.com/", Log(() => Send("offerList", "OnClickInstall", 1)));
        Run(1);
        Assert.True(OfferWall.IsWWWOfferClicked("website"));
        Assert.Equal(new[] { "Install", "Get reward" }, Texts("offerButtonLabel"));
        Send("offerList", "OnClickInstall", 1);
        Assert.Equal(100, ObscuredPrefs.GetInt("OfferRewarded_website"));
        Assert.Equal(new[] { "Castle Builder" }, Texts("offerName"));
        Assert.Contains("OpenURL https://play.google.com/", Log(() => Send("offerList", "OnClickInstall", 0)));
        Run(1);
        Assert.Equal(new[] { "Install" }, Texts("offerButtonLabel"));
    }

    [Fact]
    public void AFakeInstallEarnsTheRewardAndTheLastClaimGoesBack()
    {
        // Pretends the castle app is installed, so with the website already rewarded the single
        // remaining offer is immediately claimable, and claiming it closes the list and hides the
        // button.
        OfferWall.FakeEditorInstall("com.example.castle");
        ObscuredPrefs.SetInt("OfferRewarded_website", 100);
        StartStoreBuild();
        Send("offerWallButton", "Click");
        Assert.Equal(new[] { "Get reward" }, Texts("offerButtonLabel"));
        Send("offerList", "OnClickInstall", 0);
        Assert.Equal(500, ObscuredPrefs.GetInt("OfferRewarded_castle"));
        Assert.Null(GameObject.Find("offerList"));
        Assert.Null(GameObject.Find("offerWallButton"));
    }
}
