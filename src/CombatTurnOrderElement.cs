/*
 * Shows one entry in the turn-order strip. SpeedData wraps a card with its speed, turn and a
 * tie-break number, and sorting a list of them puts the fastest first. Populate draws the
 * portrait, the side frame, the prediction state and the dead marker from one entry.
 */
using System;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class CombatTurnOrderElement : MonoBehaviour, IDataElement {
	
	public class SpeedData : DataObject, IComparable<SpeedData> {
		public readonly Card Definition;
		public readonly int CombatUID;
		public readonly int Turn;
		public readonly int Rand;
		public readonly CombatFieldSlot Slot = null;
		public bool IsActive { get; private set; }

		public SpeedData() {}

		/// <summary>
		/// A prediction entry has no slot, and its Turn and Rand are set to int.MaxValue. It
		/// therefore sorts after slot entries of equal speed.
		/// </summary>
		public SpeedData(ServiceCombatCardData cardData) {
			Definition	= cardData.Definition;
			CombatUID	= cardData.CombatUID;
			Turn 		= int.MaxValue;
			Rand		= int.MaxValue;
			Slot		= null;
			IsActive	= true;
		}

		public SpeedData(CombatFieldSlot slot, int turn, int rand = 0) {
			Definition	= slot.CardData.Definition;
			CombatUID	= slot.CombatUID;
			Turn		= turn;
			Rand		= rand;
			Slot		= slot;
			IsActive	= true;
		}

		public void Deactivate() {
			IsActive = false;
		}

		/// <summary>
		/// Higher Speed comes first, then the lower Turn, then the lower Rand. For example, speed 7
		/// sorts before speed 5; at equal speed, turn 2 sorts before turn 3.
		/// </summary>
		public int CompareTo(SpeedData compareSpeed) {
			int rtn 	= compareSpeed.Definition.Speed.CompareTo(Definition.Speed);

			if (rtn == 0)
			{
				rtn = Turn.CompareTo(compareSpeed.Turn);
			}

			if (rtn == 0)
			{
				rtn = Rand.CompareTo(compareSpeed.Rand);
			}
			return rtn;
		}
	}
	
	[SerializeField] private Image Portrait;
	[SerializeField] private Image Frame;
	[SerializeField] private GameObject DeadGroup;
	[SerializeField] private Animator Ani;
	
	[SerializeField] private Sprite playerPortraitFrame;
	[SerializeField] private Sprite enemyPortraitFrame;

	public void Populate(DataObject data) {
		var speedData		= data as SpeedData;

		if (Portrait != null)
		{
			Managers.Card.LoadCardPortrait(speedData.Definition.UnitID, 
				(x => { 
					Portrait.sprite = x;
				}),
				CardsManager.CardPortraitStyle.Speed
			);
		}

		if (Frame != null)
		{
			// An entry with no slot gets the player frame.
			Frame.sprite = (speedData.Slot == null || speedData.Slot.IsPlayerSlot) ? playerPortraitFrame : enemyPortraitFrame;
		}

		if (Ani != null)
		{
			// isPrediction is true exactly when the entry has no slot.
			Ani.SetBool("isPrediction", speedData.Slot == null);
		}
		var layout = gameObject.GetComponent<LayoutElement>();

		if (layout)
		{
			// Turns layout participation back on for this element.
			layout.ignoreLayout = false;
		}

		if (DeadGroup)
		{
			// The dead marker shows only for a slot entry whose card is no longer alive.
			DeadGroup.SetActive(speedData.Slot != null && !speedData.Slot.IsCardAlive);
		}
	}

	GameObject IDataElement.gameObject { 
		get { return gameObject; }
	}
}
