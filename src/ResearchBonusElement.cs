/*
 * Shows one research bonus as a name label and a signed percent value; Populate expects a
 * ServiceResearchBonusData.
 */
using UnityEngine;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class ResearchBonusElement : MonoBehaviour, IDataElement {
    [SerializeField] private SynTextMeshPro KeyLabel = null;
    [SerializeField] private SynTextMeshPro ValueLabel = null;

    public void Populate(DataObject data) {
        var bonus = data as ServiceResearchBonusData;

        KeyLabel.LocalizationKey = Localization.Lookup(bonus.Name) + ":";
        // The format turns 0.15 into "+15%", -0.05 into "-5%" and zero into "0%".
        ValueLabel.text = string.Format(string.Format("{0:+#0%;-#0%;0%}", bonus.Value));
    }

    GameObject IDataElement.gameObject { get { return gameObject; } }
}
