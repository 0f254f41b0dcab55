/*
 * Describes a tapped rift map node and acts on it. For outpost nodes, Populate fills the name, the
 * occupant or unoccupied state, the level, the resource icon and amount, and the launch label. For
 * player nodes it shows your own or another player's name with a view label and hides the level
 * and resource groups; other node types change nothing. OnButtonTapped opens the vehicle yard for
 * an outpost launch, goes to the hideout for the local player's node, or requests another player's
 * base data, and it closes the popup after each of these.
 */
using System;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RiftNodePopup : MonoBehaviour
{
    [SerializeField] private SynTextMeshPro nameLabel;
    [SerializeField] private SynTextMeshPro buttonLabel;
    [SerializeField] private SynTextMeshPro playerLabel;
    [SerializeField] private GameObject levelGroup;
    [SerializeField] private GameObject playerGroup;
    [SerializeField] private GameObject resourceGroup;
    [SerializeField] private GameObject buttonGroup;
    [SerializeField] private GameObject unoccupiedGroup;

    [Header("OutpostSpecific")]
    [SerializeField] private SynTextMeshPro levelLabel;
    [SerializeField] private SynTextMeshPro resourceLabel;
    [SerializeField] private Image resourceIcon;
    [SerializeField] private Sprite woodIcon;
    [SerializeField] private Sprite goldIcon;
    
    public static string ResourcePath { get { return "Rift Node Popup"; } }

    /// <summary>
    /// Node from the last Populate; OnButtonTapped reads it, so Populate must run first.
    /// </summary>
    ServiceRiftMapNode node;
    
    public void	Populate(ServiceRiftMapNode tappedNode)
    {
        node = tappedNode;

        if (node.Type == ServiceRiftMapNode.NodeType.OutpostNode)
        {
            nameLabel.text = node.Name;
            
            // An empty enemy name marks the outpost as unoccupied.
            if (string.IsNullOrEmpty(node.EnemyName))
            {
                unoccupiedGroup?.SetActive(true);
                playerGroup?.SetActive(false);
            }
            else
            {           
                playerLabel.text = node.EnemyName;
                unoccupiedGroup?.SetActive(false);
                playerGroup?.SetActive(true);
            }
            
            levelLabel.text = node.Level.ToString();
            levelGroup?.SetActive(true);

            // ItemID 2 picks woodIcon and 3 picks goldIcon; any other ID keeps the previous
            // sprite.
            if (node.Resource.ItemID == 2)
            {               
                resourceIcon.sprite = woodIcon;
            }
            else if (node.Resource.ItemID == 3)
            {            
                resourceIcon.sprite = goldIcon;
            }
            
            buttonLabel.text = AbstractManagers.Localization.Lookup(LocalizationKeys.LAUNCH);
            // Reads as the localized item name, a colon and the quantity, for example "Name: 50".
            resourceLabel.text = string.Format("{0}: {1}", AbstractManagers.Localization.Lookup(Managers.Inventory.GetItem(node.Resource.ItemID).Name), node.Resource.Quantity);
            resourceGroup?.SetActive(true);
            
            
        }
        else if (node.Type == ServiceRiftMapNode.NodeType.PlayerNode)
        {
	        // Comparing against the local user ID decides between the YOU label and the node's
	        // localized description.
	        if (node.UserId == AbstractManagers.UserID)
	        {
		        this.nameLabel.text = AbstractManagers.Localization.Lookup("YOU");
	        }
	        else
	        {
		        this.nameLabel.text = AbstractManagers.Localization.Lookup(node.Desc);
	        }
            
            this.levelGroup?.SetActive(false);
            // For player nodes, the node name goes in the player label rather than the name label.
            this.playerLabel.text = node.Name;
            this.buttonLabel.text = AbstractManagers.Localization.Lookup("View");
            this.resourceGroup?.SetActive(false);
            this.unoccupiedGroup?.SetActive(false);
            this.playerGroup?.SetActive(true);
        }
	}
	
	public void OnButtonTapped()
	{
		if (node.Type == ServiceRiftMapNode.NodeType.OutpostNode)
		{
			VehicleYardPopup vehicleYardPopup = ResourcePopup.StaticLoadAndOpenPopup<VehicleYardPopup>();
		
			if (vehicleYardPopup)
			{
				vehicleYardPopup.PopulateForLaunch(node);
			}
		}
		else if (node.Type == ServiceRiftMapNode.NodeType.PlayerNode)
		{
			// The local player's own node navigates to the hideout; another player's node requests
			// that base's data.
			if (node.UserId == AbstractManagers.UserID)
			{
				Managers.Display.NavigateTo(TScreen.Hideout);
			}
			else
			{
				Managers.RiftMap.GetUserBaseData(node);
			}
		}
		
		// Runs after every branch, including when no yard popup could be opened.
		Close();
	}
	
	private void Close()
	{
		SynapsePopup parentPopup = this.gameObject.GetComponent<SynapsePopup>();
		if (parentPopup)
		{
			parentPopup.TriggerClosePopup();
		}
	}
}
