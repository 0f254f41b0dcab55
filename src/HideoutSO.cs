/*
 * Asset holding an editable array of hideout building definitions.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "TMNT/HideoutSO")]
public class HideoutSO : ScriptableObject
{
	[SerializeField]
	public ServiceHideoutBuildingDefinition[] Spaces;

}
