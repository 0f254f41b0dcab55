/*
 * Fills a two-sided battle results popup from combat data and, on close, sends the player to the
 * rift map, through a rewards popup when there are rewards. Panel 0 gets the player's ship model,
 * loadout and charge totals, and panel 1 gets the enemy's; both sums come from each loadout item's
 * start and end charges. The losing side's model then plays its defeat animation, and the banner
 * shows victory or defeat with a punch scale. Populate must run before OnClose, which reads the
 * stored combat data for the win flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Synapse.GameData;

public class BattleResultsPopup : MonoBehaviour
{
	[Serializable]
	public struct ResultPanel
	{
		[SerializeField]
		public Transform ArtSlot;
		[SerializeField]
		public SynTextMeshPro NameLabel;
		[SerializeField]
		public SynTextMeshPro ShipLabel;
		[SerializeField]
		public SynTextMeshPro TotalChargeLabel;
		[SerializeField]
		public SynTextMeshPro LostChargeLabel;
		[SerializeField]
		public SynTextMeshPro RemainingChargeLabel;
		[SerializeField]
		public DataList EquipmentItem;
	}

	/// <summary>
	/// Indexed by side: 0 for the player and attacker results, 1 for the enemy and defender
	/// results, so the array needs at least two entries.
	/// </summary>
	public ResultPanel[] panels;
	[SerializeField]
	private Image resultsText;
	[SerializeField]
	private Sprite victory;
	[SerializeField]
	private Sprite defeat;

	private ServiceVehicleCombatData CombatData;

	public static string ResourcePath { get { return "Battle Results Popup"; } }

	public void Populate (ServiceVehicleCombatData data)
	{
		CombatData = data;

		float totalCharges = 0;
		float remainingCharges = 0;

		Managers.Vehicle.LoadModel (Managers.Vehicle.GetVehicle (CombatData.PlayerData.TypeID).Prefab, panels [0].ArtSlot, true);
		panels [0].EquipmentItem.Populate (CombatData.AttackerResults.Loadout);
		panels [0].NameLabel.text = CombatData.PlayerData.Name;
		panels [0].ShipLabel.text = Managers.Vehicle.GetVehicle (CombatData.PlayerData.TypeID).Name;

		foreach (var item in CombatData.AttackerResults.Loadout)
		{
			totalCharges += item.StartCharge;
			remainingCharges += item.EndCharge;
		}

		panels [0].TotalChargeLabel.text = totalCharges.ToString ();
		// Lost charge is the difference of the sums: items starting at 5 and 3 and ending at 2 and
		// 3 give a total of 8, a remainder of 5 and a loss of 3.
		panels [0].LostChargeLabel.text = (totalCharges - remainingCharges).ToString ();
		panels [0].RemainingChargeLabel.text = remainingCharges.ToString ();

		Managers.Vehicle.LoadModel (Managers.Vehicle.GetVehicle (CombatData.EnemyData.TypeID).Prefab, panels[1].ArtSlot, false);

		panels [1].EquipmentItem.Populate (CombatData.DefenderResults.Loadout);
		panels [1].NameLabel.text = CombatData.EnemyData.Name;
		panels [1].ShipLabel.text = Managers.Vehicle.GetVehicle (CombatData.EnemyData.TypeID).Name;

		// Reset so the defender sums do not add on to the attacker's.
		totalCharges = 0;
		remainingCharges = 0;
		foreach (var item in CombatData.DefenderResults.Loadout)
		{
			totalCharges += item.StartCharge;
			remainingCharges += item.EndCharge;
		}

		panels [1].TotalChargeLabel.text = totalCharges.ToString ();
		panels [1].LostChargeLabel.text = (totalCharges - remainingCharges).ToString ();
		panels [1].RemainingChargeLabel.text = remainingCharges.ToString ();

		// IsWin picks the loser's model: on a win the enemy in slot 1 plays defeat, and on a loss
		// the player's model in slot 0 does. The model may have no Animator, hence the check
		// below.
		Animator defeatAnimator = CombatData.IsWin ? panels [1].ArtSlot.GetComponentInChildren<Animator> () : panels [0].ArtSlot.GetComponentInChildren<Animator> ();
		if (defeatAnimator)
		{
			defeatAnimator.CrossFade ("defeat", .03f);
		}

		resultsText.sprite = CombatData.IsWin ? victory : defeat;

		iTween.PunchScale (resultsText.gameObject, Vector3.one, 1f);
	}

	public void OnClose ()
	{
		// The rewards popup opens only when reward data exists and is not empty, and its callback
		// goes to the rift map. Otherwise the player goes there directly. The data is cleared once
		// it has been handed over. The rift map loads itself too, which flushes the popups when the
		// results were viewed on it.
		ScreenManager.ScreenLoadOptions riftMap = new ScreenManager.ScreenLoadOptions { LoadSelf = true };
		if (Managers.Vehicle.RewardData != null)
		{
			if (!Managers.Vehicle.RewardData.IsEmpty)
			{
				RewardsPopup rewardPopup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup> ();
				if (rewardPopup)
				{
					rewardPopup.Populate (Managers.Vehicle.RewardData, () =>
						{
							Managers.Display.NavigateTo (TScreen.RiftMap, riftMap, null);
						}, CombatData.IsWin);
				}
				Managers.Vehicle.RewardData = null;
			}
			else
			{
				Managers.Display.NavigateTo (TScreen.RiftMap, riftMap, null);
			}
		}
		else
		{
			Managers.Display.NavigateTo (TScreen.RiftMap, riftMap, null);
		}
	}
}
