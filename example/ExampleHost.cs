using TouchScript;
using UnityEngine;

/// <summary>
/// The host's part of starting the game, as Unity would do it from the start scene: a screen, a main camera,
/// the prefabs Starter is given, the Starter object, then frames until Application.Quit or the frame count
/// given on the command line.
/// </summary>
public static class ExampleHost
{
    public static GameObject Boot()
    {
        Screen.SetResolution(1080, 1920, false);
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        var touchManagerPrefab = Host.NewPrefab("TouchManager");
        touchManagerPrefab.AddComponent<TouchManager>();
        // Blank placeholder for the splash art.
        var splashPrefab = Host.NewPrefab("Splash");

        // Inactive until its fields are set, as a scene object is loaded before Awake.
        var starterGO = new GameObject("Starter");
        starterGO.SetActive(false);
        var starter = starterGO.AddComponent<Starter>();
        starter.touchManagerPrefab = touchManagerPrefab;
        starter.splashPrefab = splashPrefab;
        starterGO.SetActive(true);
        return starterGO;
    }

    public static int Main(string[] args)
    {
        Boot();
        var frames = args.Length > 0 ? int.Parse(args[0]) : 0;
        var ran = Host.Run(frames);
        Debug.Log($"Host stopped after {ran} frames");
        return 0;
    }
}
