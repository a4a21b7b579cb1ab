// The scenes of the levels that the jobs reach, built and wired as the editor would save them.
using UnityEngine;

/// <summary>Registers a builder for each level; levels without one load empty.</summary>
public static class Scenes
{
    public static void Register()
    {
        UnityHost.RegisterScene(LoadingLevel.levelLoading, Loading);
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent ? parent.transform : null;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>The loading screen: a LoadingLevel with its progress group and bar.</summary>
    static void Loading()
    {
        var loading = Obj("LoadingLevel").AddComponent<LoadingLevel>();
        loading.progressGroup = Obj("progressGroup");
        loading.progressBar = Obj("progressBar", loading.progressGroup);
        loading.progressBar.AddComponent<Renderer>();
    }
}
