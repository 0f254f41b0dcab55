/*
 * Drives an automated UI exerciser. While it runs, a coroutine wakes every two seconds and
 * snapshots the current screen and its open popups. It then gathers every scene object that has an
 * event-system handler, wraps each in an interactable element, and fires one random element that
 * passes its own checks. Paths of elements already fired are remembered per screen state, so later
 * passes in that state move on to untried controls. Turning IsRunning on suppresses tutorials, and
 * turning it off restores them only if this class did the suppressing; scene changes refresh the
 * cameras used for visibility tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;

public class AutoRunManager : AbstractManager
{
    #region MAIN_INIT_STUFF

    /// <summary>
    /// Handle of the running AutoRunner coroutine, kept so StopRunner can stop that exact routine.
    /// </summary>
    private Coroutine autoRunnerRoutine;
    private Random rand;
    private bool isRunning;
    /// <summary>
    /// True only when starting the runner is what set TutorialManager.DisableTutorials, so stopping
    /// restores the flag without overriding a value set elsewhere.
    /// </summary>
    private bool tutorialStopped;

    /// <summary>
    /// Candidates from the latest pass; entries failing CanInteract are removed during selection,
    /// so afterwards it holds whatever remained when a choice was made.
    /// </summary>
    private List<IInteractableUIElement> uiTriggers = new List<IInteractableUIElement>();
    /// <summary>
    /// Maps each screen state to the hierarchy paths already fired there; since ScreenState
    /// equality goes by its text form, snapshots with the same screen and popup names share one
    /// list.
    /// </summary>
    private Dictionary<ScreenState, List<string>> stateActions;

    public bool IsRunning {
        get { return isRunning; }
        // Only real transitions act, so setting the same value twice never starts a second
        // coroutine or listener.
        set {
            // if turning off
            if (isRunning && !value) {
                if (tutorialStopped) {
                    tutorialStopped = false;
                    TutorialManager.DisableTutorials = false;
                }
                StopRunner();
            }
            // if turning on
            else if (!isRunning && value) {
                if (!TutorialManager.DisableTutorials) {
                    tutorialStopped = true;
                    TutorialManager.DisableTutorials = true; // have to add this manually because we don't want to override it otherwise
                }
                StartRunner();
            }
        }
    }

    public bool KeepPopupsOpen {
        get {
            // True when a popup is open and more than one candidate remains; ButtonUIElement uses
            // it to skip "Close Button" so popup contents are explored before the popup is
            // dismissed.
            return currentState != null && currentState.AnyPopupsOpen && uiTriggers != null && uiTriggers.Count > 1;
        }
    }

    public override void PreInit() {
    }

    public override void Startup() {
        rand = new Random();
        _status = TManagerStatus.Started;
    }

    public override void Shutdown() {
        _status = TManagerStatus.Shutdown;
    }

    #endregion

    #region RUNNER_AND_LISTENER_METHODS

    private void StartRunner() {
        // A fresh dictionary on each start, so actions remembered by an earlier run are discarded.
        stateActions = new Dictionary<ScreenState, List<string>>();
        // Builds the camera list and initial state before the first pass, because OnCurrentScreen
        // reads cameras.
        NewScenePrep();
        Messenger.AddListener("SCENES_CHANGED", NewScenePrep);
        autoRunnerRoutine = StartCoroutine(AutoRunner());
        isRunning = true;
    }

    private void StopRunner() {
        Messenger.RemoveListener("SCENES_CHANGED", NewScenePrep);
        StopCoroutine(autoRunnerRoutine);
        isRunning = false;
    }

    private IEnumerator AutoRunner() {
        while (true) {
            // Waits first, so the first interaction comes two seconds after starting.
            yield return new WaitForSeconds(2f);

            // Skips a tick entirely while the debug panel is shown or a scene is loading.
            if (SRDebug.Instance.IsDebugPanelVisible || ExtendedSceneManager.IsAnySceneLoading) {
                continue;
            }

            UpdateScreenState();
            uiTriggers = GetAllInteractableUIElements();

            IInteractableUIElement uiElement = null;
            // Picks at random without replacement, so it tries at most Count times; with three
            // candidates where only one works, at most two are removed before it is found. If all
            // fail, the list empties and the last open popup is closed, letting the next pass
            // reach the screen beneath.
            while (uiElement == null) {
                if (uiTriggers.IsNullOrEmpty()) {
                    if (AbstractManagers.Popup.IsAnyPopupOpen()) {
                        AbstractManagers.Popup.GetLastPopup().TriggerClosePopup();
                    }
                    break;
                }

                int index = rand.Next(0, uiTriggers.Count);
                uiElement = uiTriggers[index];

                if (uiElement.CanInteract()) {
                    uiElement.Interact();
                    // Keyed by the state captured before the click, not the one the click may
                    // open, so this path is skipped on later passes in that same state.
                    AddNewAction(uiElement);
                    break;
                }

                uiElement = null;
                uiTriggers.RemoveAt(index);
            }
        }
    }

    #endregion

    #region GET_UI_METHODS

    private List<IInteractableUIElement> GetAllInteractableUIElements() {
        List<IInteractableUIElement> allActive = new List<IInteractableUIElement>();

        // Null when the state has no entry; the IsNullOrEmpty test below then skips filtering.
        List<string> actions = stateActions.ContainsKey(currentState) ? stateActions[currentState] : null;

        GameObject[] goArray = FindObjectsOfType<GameObject>();

        for (int i = 0; i < goArray.Length; i++) {
            GameObject obj = goArray[i];

            // Only the handler component GetComponent returns is considered, so an object with
            // several handlers gets a single wrapper.
            IEventSystemHandler esh = obj.GetComponent<IEventSystemHandler>();
            if (esh == null) {
                continue;
            }

            if (!actions.IsNullOrEmpty() && actions.Contains(GetPath(obj))) {
                continue;
            }
            
            // Order sets precedence: Button and Toggle also implement IPointerClickHandler, so
            // they are matched first to get their own wrappers. Each `as` test relies on Unity's
            // object-to-bool conversion, which is true for a live component.
            if (esh as Button) {
                allActive.Add((new ButtonUIElement(obj, esh)));
                continue;
            }
            if (esh as Toggle) {
                allActive.Add((new ToggleUIElement(obj, esh)));
                continue;
            }
            if (esh is IPointerClickHandler) {
                allActive.Add((new PointerClickHandlerUIElement(obj, esh)));
                continue;
            }
            if (esh as ScrollRect) {
                allActive.Add((new ScrollRectUIElement(obj, esh)));
                continue;
            }
            if (esh as Scrollbar) {
                allActive.Add((new ScrollBarUIElement(obj, esh)));
                continue;
            }
            if (esh is IDraggable) {
                allActive.Add(new DraggableUIElement(obj, esh));
                continue;
            }
        }

        return allActive;
    }

    #endregion

    #region HELPER_METHODS

    /// <summary>
    /// Snapshot from the latest UpdateScreenState, used as the key into stateActions.
    /// </summary>
    private ScreenState currentState;
    /// <summary>
    /// Enabled cameras on active objects, rebuilt on each scene change.
    /// </summary>
    private List<Camera> cameras;

    private void NewScenePrep() {
        UpdateCameraList();
        UpdateScreenState();
    }

    /// <summary>
    /// Returns true only when the state changed and had no entry yet, in which case it creates an
    /// empty action list; an equal snapshot keeps the existing instance.
    /// </summary>
    private bool UpdateScreenState() {
        ScreenState newState = new ScreenState();

        if (currentState == null || !currentState.Equals(newState)) {
            currentState = newState;
        }
        else {
            return false;
        }
        if (!stateActions.ContainsKey(currentState)) {
            stateActions[currentState] = new List<string>();
            return true;
        }
        return false;
    }

    private void UpdateCameraList() {

        if (cameras == null) {
            cameras = new List<Camera>();
        }
        else {
            cameras.Clear();
        }
        Camera[] foundCameras = FindObjectsOfType<Camera>();
        for (int i = 0; i < foundCameras.Length; i++) {
            Camera c = foundCameras[i];
            if (c.enabled && c.gameObject.activeInHierarchy) {
                cameras.Add(c);
            }
        }
    }

    /// <summary>
    /// Stores each path at most once per state; the else branch covers a state that
    /// UpdateScreenState never registered.
    /// </summary>
    private void AddNewAction(IInteractableUIElement uiElement) {

        if (stateActions.ContainsKey(currentState)) {
            if (!stateActions[currentState].Contains(uiElement.Path)) {
                stateActions[currentState].Add(uiElement.Path);
            }
        }
        else {
            stateActions[currentState] = new List<string> { uiElement.Path };
        }

    }

    public bool OnCurrentScreen(GameObject gameObj) {
        Vector3 goPos = gameObj.transform.position;

        // Returns on the first camera that sees the object; a camera whose line to it hits another
        // collider is passed over for the next.
        for (int i = 0; i < cameras.Count; i++) {
            Camera cam = cameras[i];
            Vector3 screenPos = cam.WorldToViewportPoint(goPos);
            // The object counts as within view when its viewport position is strictly inside 0..1
            // on both axes and its depth lies between the clip planes, so a position exactly on an
            // edge counts as off-screen.
            if (screenPos.x > 0f && screenPos.x < 1f && screenPos.y > 0f && screenPos.y < 1f && screenPos.z < cam.farClipPlane && screenPos.z > cam.nearClipPlane) {
                RaycastHit hit;
                // Hitting the object's own collider, or nothing at all, still counts as visible.
                if (Physics.Linecast(cam.transform.position, goPos, out hit)) {
                    if (hit.collider != null && hit.collider.gameObject != gameObj) {
                        continue; // something else blocks the view from this camera
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks up to the root, prefixing one level per call. Example: root Canvas has two children,
    /// the second is Panel, and Panel's only child is OK. GetPath(OK) passes "/ OK ", then "/
    /// Panel[1] / OK " goes up, and the root returns "Canvas / Panel[1] / OK ".
    /// </summary>
    public string GetPath(GameObject obj, string partialPath = "") {
        var parent = obj.transform;

        if (parent.parent == null) {
            return string.IsNullOrEmpty(partialPath) ? obj.name : $"{obj.name} {partialPath}";
        }

        // The index appears only when the parent has several children, telling same-named siblings
        // apart; root objects never get one.
        var siblingIndex = parent.parent.transform.childCount > 1 ? $"[{parent.GetSiblingIndex().ToString()}]" : string.Empty;

        return GetPath(parent.parent.gameObject, $"/ {obj.name}{siblingIndex} {partialPath}");
    }

    #endregion

    #region GENERIC_UTIL_METHODS

    public double NextRandomDouble() {
        return rand.NextDouble();
    }

    /// <summary>
    /// max comes first and is exclusive, so NextRandomIntInRange(3) gives 0, 1 or 2, a valid index
    /// into a list of three.
    /// </summary>
    public int NextRandomIntInRange(int max, int min = 0) {
        return rand.Next(min, max);
    }

    #endregion
}
