using UnityEngine;

/// <summary>
/// App-wide shortcuts: go to the place a NavigationType names, and quit.
/// </summary>
public static class AppUtil {
	/// <summary>
	/// Building takes the building id as arg and goes to that building in the hideout; Hero opens
	/// the squad editor; Quests opens the quest list; the mission and arena types go to the world
	/// map; Rift goes to the rift map; Misc does nothing.
	/// </summary>
	public static void NavigateTo(NavigationType type, object arg = null) {
		switch (type) {
			case NavigationType.Building:
				if (arg is int) {
					Managers.GoTo.Building((int)arg);
				} else {
					Managers.Display.NavigateTo(TScreen.Hideout);
				}
				break;
			case NavigationType.Hero:
				ResourcePopup.StaticLoadAndOpenPopup<EditDeckPopup>();
				break;
			case NavigationType.FirstNewMission:
			case NavigationType.LatestCompleteMission:
			case NavigationType.Arena:
			case NavigationType.WorldMap:
				Managers.Display.NavigateTo(TScreen.WorldMap);
				break;
			case NavigationType.Rift:
				Managers.Display.NavigateTo(TScreen.RiftMap);
				break;
			case NavigationType.Quests:
				ResourcePopup.StaticLoadAndOpenPopup<QuestPopup>();
				break;
		}
	}

	public static void QuitGame() {
		Application.Quit();
	}
}
