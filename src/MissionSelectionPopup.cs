using TMPro;
using UnityEngine;

/// <summary>
/// Opened by the hideout's mission button: shows the mission to play next and leads to it on the
/// world map, or to the arena.
/// </summary>
public class MissionSelectionPopup : MonoBehaviour {
	public static string ResourcePath { get { return "Mission Selection Popup"; } }

	[SerializeField]
	private TextMeshProUGUI missionLabel;

	private void OnEnable() {
		ServiceMissionDefinition mission = Managers.Missions.GetLatestIncompleteMission();
		if (missionLabel)
			missionLabel.text = mission != null ? mission.Name : string.Empty;
	}

	public void OnAdventureTapped() {
		ServiceMissionDefinition mission = Managers.Missions.GetLatestIncompleteMission();
		GoToMap(mission != null ? mission.BattleID : null);
	}

	public void OnArenaTapped() {
		GoToMap(Managers.Missions.GetArenaId());
	}

	private void GoToMap(string battleID) {
		Close();
		Managers.Display.ScreenParams.Clear();
		if (!string.IsNullOrEmpty(battleID))
			Managers.Display.ScreenParams["select_battle_id"] = battleID;
		Managers.Display.NavigateTo(TScreen.WorldMap);
	}

	public void Close() {
		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup)
			popup.TriggerClosePopup();
	}
}
