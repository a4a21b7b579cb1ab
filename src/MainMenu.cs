/*
 * Drives the main menu scene. Start fills the language screen, the version labels and the start
 * button label. Update polls for a finished config download to show an update notice, and swaps to
 * the new-language screen when a message is pending. The coroutine handlers fade the screen out
 * and then change scene; they share the loading flag, so once one passes its guard every later
 * handler call on this instance exits. FillLanguagesScreen places cloned buttons by the
 * langPositions table, and UpdateCreditsText resizes the credits background and scroller on its
 * first call only.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MainMenu : MonoBehaviour
{
    public GameObject mainScreen;
    public TextMesh startGameButtonText;
    public GameObject textLoading;
    public TextMesh versionText;
    public TextMesh versionUnderscore;
    public TextMesh versionInfo;
    public GameObject newLanguageChangeScreen;
    public TextMesh newLanguageChangeText;
    public GameObject langButtonArea;
    public GameObject langButtonPrefab;
    public GameObject langButtonBack;
    public TextMesh specialVersionInfo;
    public TextMesh updateAvailableInfo;
    public GameObject creditsAnchor;
    public GameObject creditsScroller;
    public GameObject creditsAnchorTop;
    public TextMesh creditsText;
    public GameObject creditsBkg;
    /// <summary>
    /// Row n holds n+1 offsets: positions for n language buttons followed by the back button's
    /// position, so the table covers up to 13 languages. Each offset is scaled by a third of the
    /// button area's half-size, e.g. x -2.1 lands 0.7 half-widths left of the area's centre.
    /// </summary>
    public Vector2[][] langPositions = {
        new Vector2[]{
            new Vector2(0f,2f)
        },
        new Vector2[]{
            new Vector2(0f, 2f),
            new Vector2(0f, 0.65f)
        },
        new Vector2[]{
            new Vector2(000f, 2f),
            new Vector2(000f, 0.75f),
            new Vector2(000f, -0.6f)
        },
        new Vector2[]{
            new Vector2(000f, 2f),
            new Vector2(000f, 0.75f),
            new Vector2(000f, -0.5f),
            new Vector2(000f, -1.85f)
        },
        new Vector2[]{
            new Vector2(-1.1f, 2f),
            new Vector2(001.1f, 2f),
            new Vector2(-1.1f, 0.75f),
            new Vector2(001.1f, 0.75f),
            new Vector2(000f, -0.6f)
        },
        new Vector2[]{
            new Vector2(-1.1f, 2f),
            new Vector2(001.1f, 2f),
            new Vector2(-1.1f, 0.75f),
            new Vector2(001.1f, 0.75f),
            new Vector2(000f, -0.5f),
            new Vector2(000f, -1.85f)
        },
        new Vector2[]{
            new Vector2(-1.1f, 2f),
            new Vector2(001.1f, 2f),
            new Vector2(-1.1f, 0.75f),
            new Vector2(001.1f, 0.75f),
            new Vector2(-1.1f, -0.50f),
            new Vector2(001.1f, -0.50f),
            new Vector2(000.0f, -1.85f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 2f),
            new Vector2(000.0f,  2.0f),
            new Vector2(002.1f,  2.0f),
            new Vector2(-2.1f, 0.75f),
            new Vector2(000.0f, 0.75f),
            new Vector2(002.1f, 0.75f),
            new Vector2(000.0f, -0.50f),
            new Vector2(000.0f, -1.85f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 2f),
            new Vector2(000.0f,  2.0f),
            new Vector2(002.1f,  2.0f),
            new Vector2(-2.1f, 0.75f),
            new Vector2(000.0f, 0.75f),
            new Vector2(002.1f, 0.75f),
            new Vector2(-1.1f, -0.50f),
            new Vector2(001.1f, -0.50f),
            new Vector2(000.0f, -1.85f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 2f),
            new Vector2(000.0f, 2f),
            new Vector2(002.1f, 2f),
            new Vector2(-2.1f, 0.75f),
            new Vector2(000.0f, 0.75f),
            new Vector2(002.1f, 0.75f),
            new Vector2(-2.1f, -0.50f),
            new Vector2(000.0f, -0.50f),
            new Vector2(002.1f, -0.50f),
            new Vector2(000.0f, -1.85f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 02.50f),
            new Vector2(000.0f, 02.50f),
            new Vector2(002.1f, 02.50f),
            new Vector2(-2.1f, 01.25f),
            new Vector2(000.0f, 01.25f),
            new Vector2(002.1f, 01.25f),
            new Vector2(-2.1f, 000.00f),
            new Vector2(000.0f, 000.00f),
            new Vector2(002.1f, 000.00f),
            new Vector2(000.0f, -1.25f),
            new Vector2(000.0f, -2.60f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 02.50f),
            new Vector2(000.0f, 02.50f),
            new Vector2(002.1f, 02.50f),
            new Vector2(-2.1f, 01.25f),
            new Vector2(000.0f, 01.25f),
            new Vector2(002.1f, 01.25f),
            new Vector2(-2.1f, 000.00f),
            new Vector2(000.0f, 000.00f),
            new Vector2(002.1f, 000.00f),
            new Vector2(-1.1f, -1.25f),
            new Vector2(001.1f, -1.25f),
            new Vector2(000.0f, -2.60f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 02.50f),
            new Vector2(000.0f, 02.50f),
            new Vector2(002.1f, 02.50f),
            new Vector2(-2.1f, 01.25f),
            new Vector2(000.0f, 01.25f),
            new Vector2(002.1f, 01.25f),
            new Vector2(-2.1f, 000.00f),
            new Vector2(000.0f, 000.00f),
            new Vector2(002.1f, 000.00f),
            new Vector2(-2.1f, -1.25f),
            new Vector2(000.0f, -1.25f),
            new Vector2(002.1f, -1.25f),
            new Vector2(000.0f, -2.60f)
        },
        new Vector2[]{
            new Vector2(-2.1f, 02.50f),
            new Vector2(000.0f, 02.50f),
            new Vector2(002.1f, 02.50f),
            new Vector2(-2.1f, 01.25f),
            new Vector2(000.0f, 01.25f),
            new Vector2(002.1f, 01.25f),
            new Vector2(-2.1f, 000.00f),
            new Vector2(000.0f, 000.00f),
            new Vector2(002.1f, 000.00f),
            new Vector2(-2.1f, -1.25f),
            new Vector2(000.0f, -1.25f),
            new Vector2(002.1f, -1.25f),
            new Vector2(-2.1f, -2.50f),
            new Vector2(002.1f, -2.50f)
        }
    };
    /// <summary>
    /// Never reset here: after any handler sets it, further handler calls on this instance do
    /// nothing.
    /// </summary>
    bool loading = false;
    /// <summary>
    /// True only when updateAvailableInfo exists, which is what lets Update use that label without
    /// a null check.
    /// </summary>
    bool checkUpdateAvailableInfo = false;
    bool creditsUpdated = false;

    public void Start()
    {
        FillLanguagesScreen();
        if( specialVersionInfo && Platform.testVersionWithoutSaves )
            specialVersionInfo.text = "INTERNAL TESTING VERSION";
        if( updateAvailableInfo )
        {
            updateAvailableInfo.gameObject.SetActive(false);
            // Hidden until Update learns that a newer version and a store link both exist.
            checkUpdateAvailableInfo = true;
        }

        if( versionText )
        {
            versionText.text = Trl.Get("tVerPrefix") + " " + GameConfig.GetApplicationVersion();
            if( versionUnderscore && versionUnderscore.gameObject.activeSelf )
            {
                versionUnderscore.text = "_";
                // Grows the underscore line one character at a time until it is at least as wide
                // as the version text, giving at most 16 characters.
                for(int i=0; !(versionUnderscore.renderer.bounds.size.x >= versionText.renderer.bounds.size.x) && i<15; i++)
                    versionUnderscore.text += "_";
            }
        }

        if( versionInfo )
        {
            string str = null;
            string ver = GameConfig.GetApplicationVersion();
            // With version "3.1" on the listed platforms, the text for key tVersionInfo1.0 is used
            // and each "1.0" in it is replaced with the real version. Otherwise the key for the
            // real version is used, falling back to "Ver. " plus the version.
            if( ver == "3.1" && (Platform.iOS || Platform.steam || Platform.winStore || Platform.macOsStandalone) )
            {
                ver = "1.0";
                str = Trl.Get("tVersionInfo"+ver);
                str = str.Replace("1.0", GameConfig.GetApplicationVersion());
            }
            else
            {
                if( Trl.Has("tVersionInfo"+GameConfig.GetApplicationVersion()) )
                    str = Trl.Get("tVersionInfo"+GameConfig.GetApplicationVersion());
                else
                    str = "Ver. " + GameConfig.GetApplicationVersion();
            }

            // Parcing <net>,<kbd>,<android>
            string[] strs = str.Replace("\r\n","\n").Split("\n"[0]);
            str = string.Empty;
            // Lines tagged <net>, <kbd> or <android> are kept only on matching platforms (<net>
            // lines are dropped when Platform.winStore or Platform.winPhone is set). The tag is
            // cut off by its length, 5 or 9 characters, and untagged lines are always kept.
            // Example: "<kbd>Keys" becomes "Keys" when a keyboard is available.
            for(int s=0; s<strs.Length; s++)
            {
                if( strs[s].StartsWith("<net>") )
                {
                    if( Platform.winStore || Platform.winPhone )
                        continue;
                    strs[s] = strs[s].Substring(5);
                }
                else if( strs[s].StartsWith("<kbd>") )
                {
                    if( ! Platform.keyboardAvailable )
                        continue;
                    strs[s] = strs[s].Substring(5);
                }
                else if( strs[s].StartsWith("<android>") )
                {
                    if( ! Platform.android )
                        continue;
                    strs[s] = strs[s].Substring(9);
                }

                // The newline goes only between kept lines, so dropped lines leave no blank lines
                // or leading break.
                if( str.Length > 0 )
                    str += "\n";
                str += strs[s];
            }
            versionInfo.text = str;
        }

        // Same test as OnStartGame's first two branches, so the label says start whenever that
        // method would start the tutorial or the first human mission.
        if( (! Player.IsTutorialFinished()) || (! Player.IsFirstRaceMissionFinished(eRace.human)) )
            startGameButtonText.text = Trl.Get("tStartGame");
        else
            startGameButtonText.text = Trl.Get("tMainMenuContinue");
        startGameButtonText.gameObject.SendMessage("TextChanged");
    }

    public void Update()
    {
        // Checked once: the flag is cleared on the first successful download, even if no update or
        // link is found.
        if( checkUpdateAvailableInfo && GameConfig.IsCurrentConfigDownloadConnectionSucceeded() )
        {
            checkUpdateAvailableInfo = false;
            if( GameConfig.GetNewerApplicationVersionAvailable().Length > 0 )
            {
                string updateVersionUrl = string.Empty;
                // Only these store flags supply a link; on other platforms the link stays empty
                // and the notice stays hidden.
                if( Platform.amazonAppstore )
                    updateVersionUrl = GameConfig.GetConfigValue("UpdatesLink_AmazonAppstore");
                else if( Platform.amazonUnderground )
                    updateVersionUrl = GameConfig.GetConfigValue("UpdatesLink_AmazonUnderground");
                else if( Platform.google )
                    updateVersionUrl = GameConfig.GetConfigValue("UpdatesLink_Google");

                if( updateVersionUrl.Length > 0 )
                {
                    updateAvailableInfo.text = Trl.GetFormat("tAppUpdateAvailableInfo", GameConfig.GetNewerApplicationVersionAvailable());
                    updateAvailableInfo.gameObject.SetActive(true);
                    updateAvailableInfo.gameObject.SendMessage("SetUrl", updateVersionUrl);
                }
            }
        }
        // Runs once per pending message, since hiding mainScreen stops this test from matching on
        // later frames.
        if( mainScreen.activeSelf && GameConfig.HaveNewLanguageInfo() )
        {
            newLanguageChangeText.text = GameConfig.GetNewLanguageInfoMessage();
            mainScreen.SetActive(false);
            newLanguageChangeScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves at once while a cloud login is in progress or another handler has claimed loading.
    /// The 0.49 s wait is just under the 0.5 passed to MUI_Fade.Out before the scene change starts.
    /// </summary>
    public IEnumerator OnStartGame()
    {
        if( CloudSave_Controller.Instance.IsLoggingIn() )
            yield break;

        if( loading )
            yield break;
        loading = true;

        MUI_Fade.SetText(Trl.Get("tLoading"));
        MUI_Fade.Out( 0.50f );
        yield return new WaitForSeconds(0.49f);

        // Chooses the scene by progress: the tutorial first, then the first human mission's map,
        // then the last saved state.
        if( ! Player.IsTutorialFinished() )
        {
            // Clears the mission, forces the human race and passes -1 to OverwriteDifficulty
            // before the tutorial loads synchronously.
            Player.SetCurrentMission(string.Empty);
            Player.SetCurrentRace(eRace.human);
            Player.OverwriteDifficulty(-1);
            LoadingLevel.LoadLevel(LoadingLevel.levelTutorial, false);
        }
        else if( ! Player.IsFirstRaceMissionFinished(eRace.human) )
        {
            Player.SetCurrentRace(eRace.human);
            LoadingLevel.LoadLevel(Player.GetMapSceneName(eRace.human), false);
        }
        else
        {
            // When LoadLastMissionFromMainMenu returns true this method loads nothing; otherwise
            // the base scene of the race from GetLastBaseRace is loaded.
            if( ! SaveLoadManager.LoadLastMissionFromMainMenu() )
            {
                eRace race = SaveLoadManager.GetLastBaseRace();
                Player.SetCurrentRace(race);
                LoadingLevel.LoadLevel(Player.GetBaseSceneName(race), false);
            }
        }
    }

    /// <summary>
    /// Same guards and fade timing as OnStartGame, then loads the race choice scene synchronously.
    /// </summary>
    public IEnumerator OnSelectRace()
    {
        if( CloudSave_Controller.Instance.IsLoggingIn() )
            yield break;

        if( loading )
            yield break;
        loading = true;

        MUI_Fade.SetText(Trl.Get("tLoading"));
        MUI_Fade.Out( 0.50f );
        yield return new WaitForSeconds(0.49f);

        LoadingLevel.LoadLevel(LoadingLevel.levelChooseRace, false);
    }

    /// <summary>
    /// No cloud-login check here; MUI_data is saved before the 1 s fade and the quit.
    /// </summary>
    public IEnumerator OnExit()
    {
        if( loading )
            yield break;
        loading = true;

        MUI_data.Save();
        MUI_Fade.Out( 1f );
        yield return new WaitForSeconds(0.99f);
        Application.Quit();
    }

    /// <summary>
    /// Does nothing in the test build without saves. Loads the cloud scene with
    /// Application.LoadLevel directly, so LoadingLevel's stored target and mode stay unchanged.
    /// </summary>
    public IEnumerator OnCloud()
    {
        if( Platform.testVersionWithoutSaves )
            yield break;

        if( CloudSave_Controller.Instance.IsLoggingIn() )
            yield break;

        if( loading )
            yield break;
        loading = true;

        MUI_Fade.Out( 0.35f );
        yield return new WaitForSeconds(0.3f);
        Application.LoadLevel(CloudSave_Config.cloudSaveSceneName);
    }

    public void FillLanguagesScreen()
    {
        // Hide the button prefab and make copies
        int i;
        Bounds b;

        // langButtonArea serves only as a layout frame: its bounds are read and the object is
        // destroyed before any button is placed.
        b = langButtonArea.renderer.bounds;
        Destroy(langButtonArea);

        LocalizationInfo[] locsInfo = GameConfig.GetLocalizationsInfo();

        // Create the buttons
        int numberOfButtons = locsInfo.Length;
        // With 14 or more languages only the first 13 get buttons, since the last table row holds
        // 13 button slots.
        if( numberOfButtons >= langPositions.Length )
        {
            Debug.LogError("MainMenu - not enough langPositions");
            numberOfButtons = langPositions.Length-1;
        }
        Vector2[] positions = langPositions[numberOfButtons];

        // A row of the wrong length is only logged; the loop below still indexes it.
        if( positions.Length != (numberOfButtons+1) )
            Debug.LogError("MainMenu - langPositions - invalid number of items on index="+numberOfButtons);

        for( i=0; i<numberOfButtons; i++)
        {
            GameObject obj = (GameObject)(GameObject.Instantiate( langButtonPrefab, langButtonPrefab.transform.position, langButtonPrefab.transform.rotation ));
            // Each clone carries its language code both as the click parameter and as its object
            // name.
            obj.GetComponent("MUI_click_CallFunction_String").SendMessage("SetParam", locsInfo[i].languageCode);
            obj.name = locsInfo[i].languageCode;

            // Set parent
            obj.transform.parent = langButtonPrefab.transform.parent;

            // Example: centre x 0, half-width 6 and offset -2.1 give x = 0 + -2.1 * 6 / 3 = -4.2.
            float x = b.center.x + positions[i].x * b.extents.x / 3f;
            Vector3 p = obj.transform.position;
            p.x = x;
            obj.transform.position = p;

            float y = b.center.y + positions[i].y * b.extents.y / 3f;
            p = obj.transform.position;
            p.y = y;
            obj.transform.position = p;

            // Set text
            ((TextMesh)obj.transform.GetChild(0).GetComponent(typeof(TextMesh))).text = locsInfo[i].name;
        }

        // Move back button
        {
            // After the loop i equals numberOfButtons, so the back button takes the row's last
            // entry; with no languages it is the only entry.
            float x = b.center.x + positions[i].x * b.extents.x / 3f;
            Vector3 p = langButtonBack.transform.position;
            p.x = x;
            langButtonBack.transform.position = p;

            float y = b.center.y + positions[i].y * b.extents.y / 3f;
            p = langButtonBack.transform.position;
            p.y = y;
            langButtonBack.transform.position = p;
        }

        // The prefab is destroyed only after all clones are made from it; the clones keep the
        // prefab's parent.
        Destroy(langButtonPrefab);
    }

    public void SetLanguage(string lan)
    {
        Trl.SetLanguage(lan);
        // Resources.FindObjectsOfTypeAll also returns inactive objects, so texts on hidden screens
        // are retranslated as well.
        var tms = (MUI_Translate[])(Resources.FindObjectsOfTypeAll(typeof(MUI_Translate)));

        Debug.Log("Set Language " + lan + "  tran len: " + tms.Length);
        for(int i=0; i<tms.Length; i++)
            tms[i].Translate();

        if( GameConfig.instance )
            GameConfig.instance.CheckUpdateChangedLanguage(lan);
    }

    public void OnApplyNewLanguageChange()
    {
        if( GameConfig.instance )
            GameConfig.instance.OnApplyNewLanguageChange();
    }

    public void UpdateCreditsText()
    {
        // Updates Credits
        if( ! creditsText || ! creditsBkg )
            return;

        // Refresh scroller only first time
        MUI_Scroll scroller = (MUI_Scroll)creditsScroller.GetComponent(typeof(MUI_Scroll));
        // Later calls only reset the scroll position; the resizing below runs on the first call
        // per instance.
        if( creditsUpdated )
        {
            scroller.ResetScroll();
            return;
        }
        creditsUpdated = true;

        // Update anchors scale
        creditsAnchor.SendMessage("UpdateScale");

        // Save old values
        float oldBkgScaleY = creditsBkg.transform.localScale.y;
        float oldBkgPosY = creditsBkg.transform.localPosition.y;
        float oldTextHeight = creditsText.renderer.bounds.size.y;

        // Generate text and update the size
        creditsText.text = Trl.Get("tCredits");
        creditsText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

        // Calculate new bkg scale
        float newBkgHeight = oldBkgScaleY + Mathf.Max(creditsText.renderer.bounds.size.y - oldTextHeight, 0) / creditsAnchor.transform.localScale.y;
        // newBkgHeight grows the background only by the text's height increase, converted to
        // anchor-local units. Example: old scale 10, text 4 units taller and anchor scale 2 give
        // 12; a shorter text leaves it at 10.
        Vector3 bkgLocalScale = creditsBkg.transform.localScale;
        bkgLocalScale.y = newBkgHeight;
        creditsBkg.transform.localScale = bkgLocalScale;

        // Recalculate bkg bounds
        creditsBkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);

        // Calculate new centered pos
        float newBkgPosY = oldBkgPosY - (creditsBkg.transform.localScale.y - oldBkgScaleY)/2f;
        // Moves the background down by half its added scale, e.g. 1 when the scale grew from 10 to
        // 12, so the growth extends downward.
        Vector3 bkgLocalPos = creditsBkg.transform.localPosition;
        bkgLocalPos.y = newBkgPosY;
        creditsBkg.transform.localPosition = bkgLocalPos;

        // Reset scroller
        Vector2 scrollerSize = scroller.size;
        // Example: a background 20 units tall with anchors 2 apart gives 20 - 4 + 3 = 19. Divided
        // by anchor scale 2 that is 9.5, plus 3 is 12.5, and SetSize receives a height of 25.
        scrollerSize.y = Mathf.Max(creditsBkg.renderer.bounds.size.y - 2*(creditsAnchorTop.transform.position.y - creditsAnchor.transform.position.y) + 3, 0);
        scrollerSize.y = scrollerSize.y / creditsAnchor.transform.localScale.y;
        scrollerSize.y +=  3;
        scroller.SetSize(scrollerSize*2);
        scroller.SetSizeMinY(0f);
        scroller.ResetScroll();
    }
}
