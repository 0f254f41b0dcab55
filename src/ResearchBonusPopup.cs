/*
 * Each time the popup is enabled, it fills its list from the research manager's current bonus
 * snapshot, so reopening it shows fresh values.
 */
using UnityEngine;
using DorvaDex.Data;
using DorvaDex;

public class ResearchBonusPopup : MonoBehaviour {
    [SerializeField] private DataList BonusList = null;

    public static string ResourcePath { get { return "Research Bonus Popup"; } }

    private void OnEnable() {
        BonusList.Populate(Managers.Research.ResearchBonuses);
    }
}
