/*
 * Shows a world's name on a TextMeshPro label and activates the object. The name is written only
 * when both the label and the data are present, but the object is activated either way.
 */
using DorvaDex.AbstractManagers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldSelectionNodeLabel : MonoBehaviour
{

	[SerializeField]
	private TextMeshPro label;

	private ServiceWorldMapData _node;

    public static string ResourcePath
    {
        get
        {
            return "MapNodes/WorldNodeLabel";
        }
    }

    public void Populate(ServiceWorldMapData nodeData)
    {
        // Populate node data
        _node = nodeData;

        // Only if we have a label for this
        if (label && _node)
        {
            label.text = _node.Name;
        }

        gameObject.SetActive(true);
    }
}
