/*
 * Shows one combat log line by writing the given text to its label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CombatLogItem : MonoBehaviour
{

    [SerializeField]
    private SynTextMeshPro textLabel;

    public void Populate(string sourceText) {
        textLabel.text = sourceText;
    }

}
