/*
 * Bootstraps the app on a persistent object. Awake sets the camera size, builds a touch-driven
 * EventSystem and TouchManager, attaches the runtime managers and spawns the splash. Start then
 * hands that splash to LuaManager.DoStarter, and because Start runs after Awake, _splashGO is
 * already set.
 */
using DragonBones;
using Framework;
using Game;
using TouchScript.InputSources;
using TouchScript.Layers.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class Starter : MonoSingleton<Starter> {
    public GameObject touchManagerPrefab;
    public GameObject cursorsPrefab;
    public GameObject splashPrefab;

    private GameObject _eventSystemGO;
    private GameObject _splashGO;

    public override void Awake() {
        base.Awake();
        AdjustResolution();

        DontDestroyOnLoad(gameObject);
        CreateEventSystem();
        DontDestroyOnLoad(Instantiate(touchManagerPrefab));

        gameObject.AddComponent<Scheduler>();
        gameObject.AddComponent<AudioManager>();
        gameObject.AddComponent<LuaManager>();
        gameObject.AddComponent<BTreeScheduler>();
        ExtendUnityFactory.factory.Init(gameObject);

        _splashGO = Instantiate(splashPrefab);
    }

    public void QuitApp() {
        Application.Quit();
    }

    // Use this for initialization
    void Start() {

        OnStartup();
    }

    private void OnStartup() {

        LuaManager.Instance.DoStarter(_splashGO);
    }

    /**
     * 创建EventSystem
     */
    private void CreateEventSystem() {
        _eventSystemGO = new GameObject("EventSystem");
        EventSystem es = _eventSystemGO.AddComponent<EventSystem>();
        // The pointer must move 5 pixels before a drag begins.
        es.pixelDragThreshold = 5;
        _eventSystemGO.AddComponent<TouchScriptInputModule>();
        DontDestroyOnLoad(_eventSystemGO);
    }


    private void AdjustResolution() {
        float minWidth = 1280f;
        float minR = 0.46f;
        float maxR = 0.75f;

        // Aspect is width over height, clamped to 0.46–0.75; for example, 1080x1920 gives 0.5625,
        // so 720/0.5625 = 1280 and the size becomes 6.4.
        float r = Screen.width/(float)Screen.height;
        if (r < minR) {
            r = minR;
        } else if (r > maxR) {
            r = maxR;
        }

        float maxWidth = 720/r;
        // Wider screens clamp to 0.75 and give 960, which is raised to 1280.
        if (maxWidth < minWidth) {
            maxWidth = minWidth;
        }

        Camera.main.orthographicSize = maxWidth * 0.005f;

    }
}
