/*
 * Holds service card data plus two display flags, ShowTeamUp and ShowStats.
 */
using DorvaDex.UIHelper;
using UnityEngine;

public class CombatUnitTooltipData
{
	public ServiceCardData CardData;
	public bool ShowTeamUp;
	public bool ShowStats;
}
