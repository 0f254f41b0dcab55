/*
 * Drives in-game tutorials from server-supplied dialogue data. OnAPIResponse fills the tutorial
 * list. Each frame, Update picks a tutorial from the visible quest slider or the current battle
 * and steps its dialogue lines through the shared DialogueController. A per-tutorial line index
 * remembers progress, so a finished or aborted tutorial is not started again. Each start, advance,
 * completion or abort is recorded in a per-tutorial analytics record, which
 * GetTutorialAnalyticsPayload turns into a JSON array until ClearTutorialAnalytics empties it.
 */
using System;
using System.Collections.Generic;

using ObviRio;
using DorvaDex;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using DorvaDex.SynDebug;

using UnityEngine;

namespace ObviRio {
	public class Tutorial : _Log<Tutorial> {}
}

public class TutorialManager : AbstractManager {
	/// <summary>
	/// Reading goes through the LocalPref_bool's conversion to bool. Setting it to true also clears
	/// any popup on screen (ShowPopup(null)), so a tutorial line shown at that moment is dismissed.
	/// Setting it to false shows nothing; Update picks tutorials up again on a later frame.
	/// </summary>
	public static bool DisableTutorials {
		get {
		    return disableTutorials;
		}
		set {
			disableTutorials.Value = value;
		    if (value) {
				var dialogueController = SynapseBehaviourSingleton<DialogueController>.Instance;
				dialogueController.ShowPopup(null);
			}
		}
	}
	private static LocalPref_bool disableTutorials = new LocalPref_bool("DisableTutorials", false);

	/// <summary>
	/// Filled by OnAPIResponse from "tutorial_data". GetTutorialByID reads it without a null check,
	/// so it needs a response to have arrived first.
	/// </summary>
	List<ServiceTutorialData> tutorials;
	ServiceTutorialData activeTutorial;
	/// <summary>
	/// Keyed by the tutorial ID as a string. Holds one record per tutorial, so repeated events for
	/// the same tutorial update that record rather than adding new ones.
	/// </summary>
	Dictionary<string, TutorialAnalyticsData> tutorialAnalyticsMap = new Dictionary<string, TutorialAnalyticsData>();
	/// <summary>
	/// Maps tutorial ID to the index of the next dialogue line. A value equal to the line count
	/// means the tutorial is done and will not be restarted.
	/// </summary>
	Dictionary<int, int> tutorialSpeechIndex = new Dictionary<int, int>();

	public override void PreInit() {
		// no-op
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse (JSONObject json)
	{
		json.FieldValue("tutorial_data", ref tutorials);
	}

    /// <summary>
    /// Linear scan that returns the first tutorial with a matching ID, or null when none matches.
    /// </summary>
    public ServiceTutorialData GetTutorialByID(int id) {
		for (int i = 0; i < tutorials.Count; i++) {
			if (tutorials[i].ID == id) {
				return tutorials[i];
			}
		}
		return null;
	}

    /// <summary>
    /// The getter returns -1 with no active tutorial. On the first read for a tutorial it stores 0,
    /// so later ++ updates and the setter always find an entry. The setter is ignored while no
    /// tutorial is active.
    /// </summary>
    private int ActiveTutorialSpeechIndex {
        get {
            if (activeTutorial == null) return -1;
            int currentTutorialSpeechIndex = 0;
            if (!tutorialSpeechIndex.TryGetValue(activeTutorial.ID, out currentTutorialSpeechIndex)) {
                tutorialSpeechIndex.Add(activeTutorial.ID, 0);
            }
            return currentTutorialSpeechIndex;
        }
        set {
            if (activeTutorial != null) {
                tutorialSpeechIndex[activeTutorial.ID] = value;
            }
        }
    }
	
	/// <summary>
	/// Unity's per-frame update. It first tries to choose a tutorial, then advances the dialogue of
	/// the one that is active.
	/// </summary>
	void Update() {
		if (disableTutorials) return;

		// A quest slider that is active in the hierarchy takes priority. The battle screen is
		// checked only when that slider is missing or hidden.
		if (activeTutorial == null) {
			GameObject questObject = GameObject.Find("/HUD Canvas/Safe Frame/Quest Slider");
			if (questObject != null && questObject.activeInHierarchy) {
				ServiceQuestData data = questObject.GetComponent<QuestElement>().QuestData;
				// The quest is a candidate only if it names a tutorial and is neither claimed nor
				// has a task in progress.
				if (data.TutorialID > 0 && data.Status != ServiceQuestData.QUEST_STATUS_CLAIMED && !Managers.Quests.IsQuestTaskInProgress(data)) {
                    activeTutorial = GetTutorialByID(data.TutorialID);
                    if (activeTutorial == null) return;
                    // If the stored index already reached the line count, the tutorial was
                    // completed or aborted earlier, so it is dropped instead of being restarted.
                    if (ActiveTutorialSpeechIndex < activeTutorial.DialogueLines.Count) {
                        SetTutorialAnalyticsData(TutorialAnalyticsData.EStatus.Started, activeTutorial.ID.ToString(), ActiveTutorialSpeechIndex);
                    }
                    else {
                        activeTutorial = null;
                    }
                }
			} else if (Managers.Display?.ScreenParams?.ContainsKey("battle_id") == true) {
				ServiceMissionDefinition mission = Managers.Missions.GetBattle(Managers.Display.ScreenParams["battle_id"]);
				if (mission != null && mission.TutorialID > 0 && !mission.IsCompleted) {
                    activeTutorial = GetTutorialByID(mission.TutorialID);
                    if (activeTutorial == null) return;
                    if (ActiveTutorialSpeechIndex < activeTutorial.DialogueLines.Count) {
                        SetTutorialAnalyticsData(TutorialAnalyticsData.EStatus.Started, activeTutorial.ID.ToString(), ActiveTutorialSpeechIndex);
                    }
                    else {
                        activeTutorial = null;
                    }
                }
			}
		}

		if (activeTutorial != null) {
            var dialogueController = SynapseBehaviourSingleton<DialogueController>.Instance;
            // When no dialogue is showing, the current line is shown again. This also restores a
            // line after the popup was closed some other way.
            if (!dialogueController.IsDialogueActive) {
				dialogueController.ShowPopup(activeTutorial.DialogueLines[ActiveTutorialSpeechIndex]);
			} else if (dialogueController.IsReadyToAdvance) {
				if (++ActiveTutorialSpeechIndex < activeTutorial.DialogueLines.Count) {
					dialogueController.ShowPopup(activeTutorial.DialogueLines[ActiveTutorialSpeechIndex]);
                   SetTutorialAnalyticsData(TutorialAnalyticsData.EStatus.Progressed, activeTutorial.ID.ToString(), ActiveTutorialSpeechIndex);
				} else {
                    SetTutorialAnalyticsData(TutorialAnalyticsData.EStatus.Completed, activeTutorial.ID.ToString(), ActiveTutorialSpeechIndex);
                    dialogueController.ShowPopup(null);
					activeTutorial = null;
                }
			} else if (dialogueController.WasAborted) {
                SetTutorialAnalyticsData(TutorialAnalyticsData.EStatus.Aborted, activeTutorial.ID.ToString(), ActiveTutorialSpeechIndex, dialogueController.Error.ToString());
                dialogueController.ShowPopup(null);
                ActiveTutorialSpeechIndex = activeTutorial.DialogueLines.Count;
                activeTutorial = null;
			}
		}
	}

    /// <summary>
    /// Returns null when nothing has been recorded. Otherwise it returns a JSON array with one
    /// object per tutorial, in the dictionary's enumeration order.
    /// </summary>
    public JSONObject GetTutorialAnalyticsPayload() {
        if (tutorialAnalyticsMap.Count <= 0) return null;
        JSONObject container = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var tutorialAnalyticsData in tutorialAnalyticsMap.Values) {
            container.Add(tutorialAnalyticsData.GetJSONObject());
        }
        return container;
    }

    public void ClearTutorialAnalytics() {
        tutorialAnalyticsMap.Clear();
    }

    /// <summary>
    /// The first event for a tutorial creates its record with step as both start and end. Later
    /// events only move the end step forward. Status is overwritten every time, and so is
    /// StatusContext, which is reset to null when no error is passed.
    /// </summary>
    void SetTutorialAnalyticsData(TutorialAnalyticsData.EStatus status, string tutorialID, int step, string error = null) {
        TutorialAnalyticsData tad = null;
        if (!tutorialAnalyticsMap.TryGetValue(tutorialID, out tad)) {
            tad = new TutorialAnalyticsData(tutorialID, step);
            tutorialAnalyticsMap[tutorialID] = tad;
        } else {
            tad.AddStep(step);
        }
        tad.Status = status;
        tad.StatusContext = error;
    }
}

/// <summary>
/// Holds one tutorial: its numeric ID and its ordered dialogue lines.
/// </summary>
public class ServiceTutorialData : ServiceData {
	public readonly int ID;
	public readonly List<ServiceDialogueData> DialogueLines;

	public ServiceTutorialData() { /* no-op */ }

	/// <summary>
	/// The ID defaults to 0 when missing. The lines come from the "line" field nested under
	/// "speech".
	/// </summary>
	public ServiceTutorialData(JSONObject json) {
		json.FieldValue("id", out ID, 0);
		json.Path("speech").FieldValue("line", ref DialogueLines);
	}
	
    public override IServiceData Create(JSONObject json) {
        return new ServiceTutorialData(json);
    }
}

/// <summary>
/// Summarises one tutorial for analytics: the latest status, the first step seen and the highest
/// step seen.
/// </summary>
public class TutorialAnalyticsData {
    
    public enum EStatus 
    {
        Started,
        Progressed,
        Completed,
        Aborted,
    }
    
    public readonly string TutorialID;
    public EStatus Status = EStatus.Started;
    public string StatusContext;

    /// <summary>
    /// Both steps start at the same value. Later AddStep calls can only raise EndStep.
    /// </summary>
    public TutorialAnalyticsData(string TutorialID, int step) {
        this.TutorialID = TutorialID;
        EndStep = StartStep = step;
    }

    public int StartStep {get; private set;}
    public int EndStep {get; private set;}

    /// <summary>
    /// Keeps the maximum: starting at step 0, AddStep(2) gives an EndStep of 2, and a following
    /// AddStep(1) leaves it at 2.
    /// </summary>
    public void AddStep(int step) {
        if(EndStep < step) EndStep = step;
    }

	/// <summary>
	/// Status is written as the enum name, for example "Aborted". The "status_context" field is
	/// left out when the context is null or empty.
	/// </summary>
	public JSONObject GetJSONObject() {
		JSONObject payload = new JSONObject(JSONObject.Type.OBJECT);
        payload.AddField("tutorial_id", TutorialID);
        payload.AddField("status", Status.ToString());
        payload.AddField("start_step", StartStep);
        payload.AddField("end_step", EndStep);
        if (!string.IsNullOrEmpty(StatusContext))
            payload.AddField("status_context", StatusContext);
		return payload;
	}
}
