/*
 * A list element that accepts any data object and shows nothing from it.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class ChampionSettingElement : MonoBehaviour, IDataElement
{
    public void Populate(DataObject data)
    {
    }

    GameObject IDataElement.gameObject => gameObject;
}
