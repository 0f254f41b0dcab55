/*
 * Shows one before/after row made of an icon and two labels. The row's contents come from a
 * CardUpgradeData passed to Populate.
 */
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradeElement : MonoBehaviour, IDataElement
{
    #region CardUpgradeData
    /// <summary>
    /// Row payload: a single icon drawn in both image slots, and two strings such as a current
    /// value and a next value.
    /// </summary>
    public class CardUpgradeData : DataObject
    {
        public Sprite icon;
        public string label1;
        public string label2;
    }
    #endregion

    #region Properties
    [SerializeField] Image icon1;
    [SerializeField] TextMeshProUGUI label1;
    [SerializeField] Image icon2;
    [SerializeField] TextMeshProUGUI label2;
    #endregion

    #region PrivateData
    private CardUpgradeData upgradeData;
    #endregion

    #region IDataElement
    GameObject IDataElement.gameObject
    {
        get { return gameObject; }
    }
    #endregion

    #region PublicMethods
    public void Populate(DataObject data)
    {
        // Any other data type leaves upgradeData null, and the reads below then fail.
        upgradeData = data as CardUpgradeData;
        if(icon1)
        {
            icon1.sprite = upgradeData.icon;
        }
        if(icon2)
        {
            icon2.sprite = upgradeData.icon;
        }
        if(label1)
        {
            label1.text = upgradeData.label1;
        }
        if(label2)
        {
            label2.text = upgradeData.label2;
        }
    }
    #endregion
}
