/*
 * Asset listing item definitions, created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "TMNT/InventoryItemsSO")]
public class InventoryItemsSO : ScriptableObject
{
    [SerializeField]
    public ServiceItemDefinition[] Items;
}
