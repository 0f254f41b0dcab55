using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The "player versus opponent" intro shown when a battle opens. After a short while it closes and
/// broadcasts VS_POPUP_FINISHED, which starts the fight.
/// </summary>
public class VSPopup : MonoBehaviour {
	public static string ResourcePath { get { return "VS Popup"; } }

	[SerializeField] private TextMeshProUGUI PlayerNameLabel = null;
	[SerializeField] private TextMeshProUGUI EnemyNameLabel = null;
	[SerializeField] private float Duration = 2.5f;

	private bool finished;

	public void Populate(ServiceCombatData combatData) {
		string playerName = Managers.User.UserData != null ? Managers.User.UserData.Name : string.Empty;
		string enemyName = combatData.OpponentName;
		if (string.IsNullOrEmpty(enemyName) && combatData.EnemyChampion != null) {
			enemyName = combatData.EnemyChampion.Name;
		}
		Show(playerName, enemyName);
	}

	public void Populate(ServiceVehicleCombatData combatData) {
		Show(combatData.PlayerData != null ? combatData.PlayerData.Name : string.Empty,
			combatData.EnemyData != null ? combatData.EnemyData.Name : string.Empty);
	}

	/// <summary>
	/// Ends the intro at once (e.g. on a tap).
	/// </summary>
	public void Skip() {
		Finish();
	}

	private void Show(string playerName, string enemyName) {
		if (PlayerNameLabel) { PlayerNameLabel.text = playerName; }
		if (EnemyNameLabel) { EnemyNameLabel.text = enemyName; }
		finished = false;
		StartCoroutine(WaitAndFinish());
	}

	private IEnumerator WaitAndFinish() {
		yield return new WaitForSeconds(Duration);
		Finish();
	}

	private void Finish() {
		if (finished) {
			return;
		}
		finished = true;
		Messenger.Broadcast("VS_POPUP_FINISHED");
		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup != null) {
			popup.TriggerClosePopup();
		}
	}
}
