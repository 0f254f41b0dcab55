using DorvaDex;
using DorvaDex.AbstractManagers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Bootstrap object that survives scene loads, waits for the managers and a minimum splash time,
/// loads bundles, runs first-launch flow, then destroys itself once the hideout scene loads.
/// </summary>
public class Startup : MonoBehaviour
{
    public Managers GlobalManagers;

    public Transform PopupParent;

    private float startTime;
    /// <summary>
    /// Minimum seconds, in unscaled time, the splash stays up even if managers are ready earlier.
    /// </summary>
    public float minTime = 4;

    [SerializeField]
    private Transform iPhoneXSafeZone; // special safe zone for iPhone X screen size

    private bool managersAreReady;

    private Coroutine advancementCoroutine;

    private void Awake()
    {
        // Kept across loads so the advancement coroutine keeps running when scenes are added or
        // switched.
        DontDestroyOnLoad(gameObject);
        Managers.Audio.PlayMusic(AudioKeys.MUSIC_MAIN);
        Application.targetFrameRate = 60;

        if (GlobalManagers == null)
        {
            GlobalManagers = FindObjectOfType<Managers>();
        }
        // Removed again in OnDestroy so the messenger does not call into a destroyed object.
        Messenger.AddListener(Messenger.MANAGERS_BECAME_READY, this.OnManagersBecameReady);

        Managers.Display.ActiveCamera.enabled = true;
    }

    // Use this for initialization
    void Start()
    {
        startTime = Time.unscaledTime;

        if (PopupParent != null)
        {
            DorvaDex.AbstractManagers.Popup.SetPopupParent(PopupParent);

            // Exact match on a 2436x1125 landscape screen only; any other resolution keeps
            // PopupParent.
            if (Screen.width == 2436 && Screen.height == 1125)
                DorvaDex.AbstractManagers.Popup.SetPopupParent(iPhoneXSafeZone); // set safe zone
        }

        StartCoroutine(LoadSplash());
    }

    private IEnumerator LoadSplash()
    {
        yield return SceneManager.LoadSceneAsync("SplashScreen", LoadSceneMode.Additive);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(Messenger.MANAGERS_BECAME_READY, this.OnManagersBecameReady);
    }

    void OnManagersBecameReady()
    {
        managersAreReady = true;

        // Set once managers are ready, before any popup is opened by the advancement coroutine.
        DorvaDex.AbstractManagers.Popup.BasePopupDepth = -1;
        DorvaDex.AbstractManagers.Popup.BasePopupOffset = 1; // offset is relative to camera, 0 means popups being created are aligned with camera which means they may be invisible and not show
        DorvaDex.AbstractManagers.Popup.BaseFadeOffset = 1;
    }

    void Update()
    {
        // The null check makes sure the coroutine starts only once, even though Update keeps
        // running.
        if (advancementCoroutine == null && managersAreReady && Time.unscaledTime - startTime > minTime)
            advancementCoroutine = StartCoroutine(Coroutine_OnManagersBecameReady());
    }

    IEnumerator Coroutine_OnManagersBecameReady()
    {
        AssetSingleton.Setup();

        int loadingProgress = 0;
        // Progress is sent as a whole percent: with a goal of 2, the steps report 50 then 100.
        float loadingProgressGoal = 2; // update this number if adding more things to load

        AssetBundles.loadBundle((int)Bundles.Dialogue, true, false);
        yield return AssetBundles.LoadScene("DialogueScene", (int)Bundles.Dialogue, true);
        // The float goal keeps the division from truncating before the cast, so 100*1/2 gives 50.
        Messenger<int>.Broadcast(Messenger.ASSET_LOADING_PROGRESS, (int)(100 * (++loadingProgress) / loadingProgressGoal)); // update loading bar

        AssetBundles.loadBundle((int)Bundles.Data, true, false);

        // Waits for the data bundle because the champion check below reads data from it.
        while (!AssetBundles.isBundleLoaded((int)Bundles.Data))
        {
            yield return null;
        }

        Messenger<int>.Broadcast(Messenger.ASSET_LOADING_PROGRESS, (int)(100 * (++loadingProgress) / loadingProgressGoal)); // update loading bar

        bool sceneChange = false;

        // Registered only after Hideout navigation, so the earlier Intro scene load does not count
        // as the exit signal.
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onSceneLoad = (scene, mode) =>
        {
            sceneChange = true;
        };

        Managers.Performance.MarkLoadCompleted("full_session");

        Managers.Display.ActiveCamera.enabled = true;

        // go to intro if this is a first time start
        // logic is handled below to skip directly to hideout if player already has champion created

        if (PlayerPrefs.GetInt("IntroPlayed") == 0)
        {
            Managers.Display.NavigateTo(TScreen.Intro);
        }

        // Blocks until the intro flow sets the flag; nothing here sets it.
        while (PlayerPrefs.GetInt("IntroPlayed") == 0)
        {
            yield return null;
        }

        bool isWaitingForChampCreation = false;

        // A missing champion or one with an empty name both count as not yet created.
        if (Managers.Champion.ChampionData == null || string.IsNullOrEmpty(Managers.Champion.ChampionData.Name))
        {
            ChampionPopup champSelect = ResourcePopup.StaticLoadAndOpenPopup<ChampionPopup>();

            // If the popup fails to load, the flag stays false and startup goes straight on to the
            // hideout.
            if (champSelect)
            {
                isWaitingForChampCreation = true;
                champSelect.Populate(true, true, () =>
                {
                    // set flag to false, champ popup was completed
                    isWaitingForChampCreation = false;
                });
            }
        }

        while (isWaitingForChampCreation)
            yield return null;

        // wait for champ selection before exiting splash screen

        Managers.Display.NavigateTo(TScreen.Hideout);

        SceneManager.sceneLoaded += onSceneLoad;

        while (!sceneChange)
        {
            yield return null;
        }

        // destroy object
        SceneManager.sceneLoaded -= onSceneLoad;
        // Unsubscribed first so the captured handler does not outlive this object.
        Destroy(gameObject);
    }
}
