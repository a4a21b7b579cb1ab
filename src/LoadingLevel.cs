/*
 * Routes scene changes either straight to the target scene or through an intermediate loading
 * scene. LoadLevel records the target and the mode in static fields, which survive the scene
 * change. The instance placed in the loading scene reads them and starts the load on its first
 * Update. While an asynchronous load runs, it feeds the load's progress to the progress bar's
 * material.
 */
using UnityEngine;

[System.Serializable]
public class LoadingLevel : MonoBehaviour
{
    static public string levelStart = "start";
    static public string levelChooseRace = "chooseRace";
    static public string levelMainMenu = "mainmenu";
    static public string levelLoading = "loading";
    static public string levelMultiplayer = "MultiStart";
    static public string levelSkirmish = "map_skirmish";
    static public string levelTutorial = "Tutorial";
    static public string levelBasePrefix = "base_";
    static public string levelMapPrefix = "map_";

    public GameObject progressGroup;
    public GameObject progressBar;

    /// <summary>
    /// Static so the values set by LoadLevel are still there when the loading scene's instance
    /// reads them.
    /// </summary>
    static bool loadAsync = false;
    static string levelToLoad = string.Empty;
    bool loading = false;
    AsyncOperation asyncOp;

    public static bool IsCurrentLoadedLevelBase()
    {
        if( Application.loadedLevelName.StartsWith(levelBasePrefix, System.StringComparison.OrdinalIgnoreCase) )
            return true;
        return false;
    }

    public static void LoadLevel(string level, bool async)
    {
        levelToLoad = level;
        loadAsync = async;
        if( loadAsync )
            Application.LoadLevel(levelLoading);
        else
            Application.LoadLevel(levelToLoad);
    }

    public void Start()
    {
        if( (!loadAsync) && progressGroup )
            progressGroup.SetActive(false);
    }

    public void Update()
    {
        if(! loading)
        {
            // Set before loading so the load starts only once, even though Update runs every
            // frame.
            loading = true;
            if( loadAsync )
                asyncOp = Application.LoadLevelAsync(levelToLoad);
            else
                Application.LoadLevel(levelToLoad);
        }

        if( asyncOp!=null && progressBar )
        {
            progressBar.renderer.material.SetFloat("_ProgressPos", asyncOp.progress);
        }
    }

    public void OnDestroy()
    {
        if( loadAsync )
        {
        }
    }
}
