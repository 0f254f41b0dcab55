/*
 * Adds chat messages as children of this object. NewMessage instantiates the message prefab under
 * this transform and passes the chat action and both translation flags to its UIChatCellView, if
 * the prefab has one.
 */
using ELVONO;
using ELVONO.Actions;
using ELVONO.UI.Components.Extentions;
using UnityEngine;

public class ChatViewContents : MonoBehaviour
{
    [SerializeField] private GameObject messagePrefab;

    private ICustomScrollRectDataSource dataSource = null;

    public void Start() {
    }

    public void Initialize(ICustomScrollRectDataSource dataSourceInterface)
    {
        // A null argument keeps any data source set earlier.
        if (dataSourceInterface != null) {
            dataSource = dataSourceInterface;
        }
    }

    public void RefreshContent()
    {
    }

    public void NewMessage(IFIZZChatMessageAction action, bool appTranslateEnabled = true, bool autoTranslateEnabled = true)
    {
        GameObject newMessageGO = Instantiate(messagePrefab, transform);
        ELVONO.UI.Components.UIChatCellView newMessage = newMessageGO.GetComponent<ELVONO.UI.Components.UIChatCellView>();
        if (newMessage)
        {
            newMessage.SetData(action, appTranslateEnabled, autoTranslateEnabled);
        }
    }
}
