/*
 * Maps each game screen to a Unity scene and loads it in a coroutine, and also finds the gameplay
 * and UI cameras and opens message and loading popups. NavigateTo records the requested screen in
 * _nextScreen, refuses while _isLoading is set, while the managers are not ready or while the
 * screen is already current, then starts LoadScreen. LoadScreen waits for the managers, loads the
 * scene if needed, points every canvas at the main camera and only then promotes _nextScreen to
 * _curScreen. Both camera lookups are cached in fields and searched again whenever the cached
 * camera becomes inactive.
 */
using AsmSynEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ScreenManager : AbstractManager {
    /// <summary>
    /// IsAdditive makes LoadScreen load additively instead of in single mode, and LoadSelf lets
    /// NavigateTo accept the screen that is already current.
    /// </summary>
    public class ScreenLoadOptions {
        public bool IsAdditive = false;
        public bool LoadSelf = false;
        public bool ShowFade = true;
        public bool HideFade = true;
        public bool ShowHUD = true;
        public bool FlushPopups = true;
    }

    public WidgetTooltip Tooltip;
    public float ScreenWidth { get; private set; }
    public float ScreenHeight { get; private set; }
    public Dictionary<string, string> ScreenParams { get; set; }

    /// <summary>
    /// One shared instance serves every NavigateTo call made without options, so changing its
    /// fields changes the defaults for all of them.
    /// </summary>
    private static ScreenLoadOptions kDefaultScreenLoadOptions = new ScreenLoadOptions();
    private Camera _cam;
    private Camera _uiCamera;
    /// <summary>
    /// _curScreen changes only when LoadScreen finishes, and _nextScreen holds the pending target
    /// until that moment, when it is reset to None.
    /// </summary>
    private TScreen _curScreen;
    private TScreen _nextScreen;
    /// <summary>
    /// Set by ShowLoading and cleared by HideLoading or Shutdown; while it is true NavigateTo
    /// refuses every request.
    /// </summary>
    private bool _isLoading = false;
    private LoadingPopup loadingPopup;

    // Create an Accessor for the Camera without breaking existing code
    public Camera ActiveCamera {
        get {
            // A cached camera that has been deactivated is dropped so the lookups below can find a
            // live one.
            if (_cam != null && !_cam.gameObject.activeInHierarchy) {
                _cam = null;
            }

            if (_cam == null) {
                _cam = Camera.main;
            }

            if (_cam == null) {
                // Without a camera tagged MainCamera, the first camera found that is neither
                // UI-like nor the cached UI camera is used; if none qualifies the property returns
                // null.
                Camera[] cameras = FindObjectsOfType<Camera>();
                foreach (var secondaryCamera in cameras) {
                    if (!IsCameraUI(secondaryCamera) && secondaryCamera != _uiCamera) {
                        _cam = secondaryCamera;
                        break;
                    }
                }
            }

            return _cam;
        }
    }

    private static bool IsCameraUI(Camera inCamera) {
        // A camera counts as UI when it is orthographic, active and renders the layer named UI;
        // with UI on layer 5, for example, the mask must contain bit 32.
        return inCamera.orthographic &&
            inCamera.gameObject.activeInHierarchy &&
            (inCamera.cullingMask & (1 << LayerMask.NameToLayer("UI"))) != 0;
    }

    // Create an UICamera Accessor for the UICamera
    public Camera UICamera {
        get {
            if (_uiCamera != null && !_uiCamera.gameObject.activeInHierarchy) {
                _uiCamera = null;
            }

            if (_uiCamera == null && ActiveCamera != null) {
                // GetComponentsInChildren includes the camera on the active camera's own object,
                // so that camera is chosen if it passes IsCameraUI.
                foreach (var camera in ActiveCamera.GetComponentsInChildren<Camera>()) {
                    if (IsCameraUI(camera)) {
                        _uiCamera = camera;
                        break;
                    }
                }
            }

            if (_uiCamera == null) {
                // Falls back to a scene-wide search when no UI camera sits under the active
                // camera.
                Camera[] cameras = FindObjectsOfType<Camera>();
                foreach (var camera in cameras) {
                    if (IsCameraUI(camera)) {
                        _uiCamera = camera;
                        break;
                    }
                }
            }

            return _uiCamera;
        }
    }
    public TScreen CurrentScreen { get { return _curScreen; } }

    protected virtual void Awake() {
        // Both dimensions stay zero if no camera exists when Awake runs.
        if (ActiveCamera) {
            ScreenWidth = ActiveCamera.pixelWidth;
            ScreenHeight = ActiveCamera.pixelHeight;
        }
    }

    #region Initialize
    public override void PreInit() {
    }
    public override void Startup() {
        _status = TManagerStatus.Starting;
        // ScreenParams stays null until Startup runs, and each Startup replaces it with an empty
        // dictionary.
        ScreenParams = new Dictionary<string, string>();
    }
    public override void Shutdown() {
        // Clearing both screens stops a later NavigateTo from being rejected because of a stale
        // pending or current screen.
        _isLoading = false;
        _curScreen = TScreen.None;
        _nextScreen = TScreen.None;
        _status = TManagerStatus.Disabled;
    }
    #endregion

    #region API Response
    /// <summary>
    /// A reply carrying a non-empty "result_message" list opens a popup showing it, one line per
    /// entry.
    /// </summary>
    public override void OnAPIResponse(DorvaDex.Data.JSONObject json) {
        base.OnAPIResponse(json);

        if (json.HasField("result_message")) {
            List<string> strList = null;
            // FieldValue fills strList by reference; a null or empty list opens no popup.
            json.FieldValue("result_message", ref strList);

            MessagePopup popup = strList != null && strList.Count > 0 ? ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>() : null;
            if (popup) {
                StringBuilder builder = new StringBuilder();
                // update message
                foreach (string s in strList) {
                    // Each entry ends with a line break, so a list of two entries shows as two
                    // lines.
                    builder.AppendLine(s);
                }

                popup.ShowMessage("Info", builder.ToString(), "OK");
            }
        }
    }
    #endregion

    #region LoadingView
    void ShowLoading() { _isLoading = true; }
    void HideLoading() { _isLoading = false; }
    #endregion

    #region Navigation
    public bool NavigateTo(TScreen inScreen, Action callback = null) {
        return NavigateTo(inScreen, kDefaultScreenLoadOptions, callback);
    }
    public bool NavigateTo(TScreen inScreen, ScreenLoadOptions inOptions, Action callback = null) {
        // A repeated request for the screen already pending returns false; the target is stored
        // before the readiness checks, so a refused request still counts as pending for this test.
        if (_nextScreen == inScreen) {
            return false;
        }
        _nextScreen = inScreen;

        if (_isLoading || !AbstractManagers.IsReady)
        {
            return false;
        }

        if (!inOptions.LoadSelf) {
            // Without LoadSelf, a request for the screen already shown does nothing and returns
            // false.
            if (_curScreen == inScreen) {
                return false;
            }
        }

        // A screen with no case below starts no load but still returns true and stays in
        // _nextScreen.
        switch (_nextScreen) {
            case TScreen.Combat:
                // The combat screen uses one of two scenes, chosen by the current combat mode.
                if (Managers.Combat.GetCombatMode() == CombatMode.Realtime) {
                    StartCoroutine(LoadScreen("RealtimeCombatScene", inOptions, callback));
                } else {
                    StartCoroutine(LoadScreen("CombatScene", inOptions, callback));
                }
                break;
            case TScreen.Hideout:
                Managers.Performance.BeginReporting("base");
                StartCoroutine(LoadScreen("BaseControlScene", inOptions, callback));
                break;
            case TScreen.InvasionCutscene:
                StartCoroutine(LoadScreen("InvasionCutscene", inOptions, callback));
                break;
            case TScreen.VictoryCutscene:
                StartCoroutine(LoadScreen("VictoryCutscene", inOptions, callback));
                break;
            // Both vehicle combat screens load the same scene.
            case TScreen.VehicleCombatCutscene:
                StartCoroutine(LoadScreen("VehicleCombat", inOptions, callback));
                break;
            case TScreen.WorldMap:
                ServiceWorldMapData worldMapData = Managers.Map.GetMap(Managers.Map.SelectedMapID);
                // Performance reporting starts only when the selected map is found; the scene
                // loads either way.
                if (worldMapData != null) {
                    Managers.Performance.BeginReporting(Managers.Performance.GetWorldMapSection(worldMapData.Name));
                }

                StartCoroutine(LoadScreen("MapControlScene", inOptions, callback));
                Managers.Audio.PlayMusic(AudioKeys.MUSIC_MISSION_MAP);
                break;
            case TScreen.PlayerBase:
                StartCoroutine(LoadScreen("PlayerBase", inOptions, callback));
                break;
            case TScreen.RiftMap:
                StartCoroutine(LoadScreen("RiftMapScene", inOptions, callback));
                break;
            case TScreen.VehicleCombat:
                StartCoroutine(LoadScreen("VehicleCombat", inOptions, callback));
                break;
            case TScreen.MapSelection:
                StartCoroutine(LoadScreen("MapSelection", inOptions, callback));
                break;
            case TScreen.Intro:
                StartCoroutine(LoadScreen("IntroScene", inOptions, callback));
                break;
        }

        return true;
    }
    IEnumerator LoadScreen(string inSceneName, ScreenLoadOptions inOptions, Action callback = null) {
        float startTime = Time.time;

        Messenger.Broadcast("PREPARING_SCENE_CHANGE");

        // Loading is held back until the managers report ready, checking once per frame.
        while (!AbstractManagers.IsReady) {
            yield return null;
        }
        
        Scene scene = SceneManager.GetSceneByName(inSceneName);
        // A scene that is already loaded is not loaded again, so a LoadSelf request for the shown
        // scene only repeats the steps below.
        if (!scene.isLoaded) {
            yield return SceneManager.LoadSceneAsync(inSceneName, inOptions.IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);           
        }
        // Canvases in the newly loaded scene get the main camera before listeners receive
        // SCENES_CHANGED.
        AttachCamerasToCanvases();

        Messenger.Broadcast("SCENES_CHANGED");

        // Frees assets that no loaded scene references any more.
        Resources.UnloadUnusedAssets();

        // The screen switches only after loading, so CurrentScreen reports the old screen for the
        // whole load.
        _curScreen = _nextScreen;
        _nextScreen = TScreen.None;

        if (callback != null) {
            // The callback runs half a second after the switch; without a callback there is no
            // wait.
            yield return new WaitForSeconds(0.5f);
            callback();
        }
    }
    public void NavigateBack() {
        // Going back quits the application through confirmQuit.
        confirmQuit();
    }
    void confirmQuit() {
        Application.Quit();
    }
    #endregion

    #region Utility Methods
    // Finds the component on the nearest collider hit by a raycast
    public static T PickComponent<T>(Vector2 screenPos, Camera camera = null) where T : Component {
        if (camera == null) {
            camera = Camera.main;
        }

        var ray = camera.ScreenPointToRay(screenPos);
        // RaycastAll returns hits in no set order, so the loop keeps the nearest hit whose
        // collider object carries a T, returning null when none does.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);

        T closest = null;
        float closestDistance = Mathf.Infinity;
        for (int i = 0; i < hits.Length; ++i) {
            var hit = hits[i];
            var consoleSite = hit.collider.GetComponent<T>();
            if (consoleSite != null && hit.distance < closestDistance) {
                closest = consoleSite;
                closestDistance = hit.distance;
            }
        }

        return closest;
    }

    public void Say(string title, string message, Action callback = null) {
        MessagePopup popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
        if (popup) {
            // The button label is the OK localization key.
            popup.ShowMessage(title, message, LocalizationKeys.OK);
        }
    }

    public bool IsInputOverEventSystem() {
        // The call without an argument checks the mouse pointer and the call with 0 checks the
        // first touch, so a pointer over UI from either counts.
        if (EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject(0)) {
            return true;
        }
        return false;
    }

    public void AttachCamerasToCanvases() {
        Canvas[] allCanvases = FindObjectsOfType<Canvas>();
        foreach (var canvas in allCanvases) {
            // Every canvas, including those in other loaded scenes, is pointed at the camera
            // tagged MainCamera.
            canvas.worldCamera = Camera.main;
        }
    }
    #endregion

    #region Loading

    public void StartLoading() {
        // The popup is opened once and reused; a destroyed popup compares equal to null in Unity,
        // so a new one is opened.
        if (loadingPopup == null) {
            loadingPopup = ResourcePopup.StaticLoadAndOpenPopup<LoadingPopup>();
        }
       
        if(loadingPopup) {
            loadingPopup.StartLoading();
        }
    }
    
    public void StopLoading() {
        // Does nothing if StartLoading never produced a popup.
        if(loadingPopup) {
            loadingPopup.StopLoading();
        }
    }
    #endregion
}
