/*
 * Shows a rift map marker for either a map node or a travelling vehicle path, and opens the
 * matching info popup when it is tapped. Populate(ServiceRiftMapNode) picks the icon sprite and
 * texts from the node type. Populate(RiftMapPath) instead hands this object to the path as its
 * label and marks it as a vehicle. The stored type field then drives OnTapped, which does nothing
 * while the map camera disallows clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class RiftMapNodeLabel : MonoBehaviour {
	[SerializeField]
	private SynTextMeshPro label;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private SynTextMeshPro iconLabel;
	[SerializeField]
	private MapCameraController cameraController;

	[SerializeField]
	private GameObject UIGroup;

	[Header("Sprites")]
	[SerializeField]
	private Sprite PlayerNodeLabelSprite;
	[SerializeField]
	private Sprite OutpostLabelSPrite;

	private ServiceRiftMapNode _node;
	private RiftMapPath _path;

	/// <summary>
	/// Stays NodeType.None until a Populate call, so a tap on an unpopulated label falls to the
	/// default branch.
	/// </summary>
	private ServiceRiftMapNode.NodeType type;
	public static string ResourcePath {
		get {
			return "MapNodes/NodeLabel";
		}
	}

	public void Populate(ServiceRiftMapNode nodeData) {
		_node = nodeData;
		if (!string.IsNullOrEmpty(_node.GameobjectName)) {
			gameObject.name = _node.GameobjectName;
		}

		type = _node.Type;
		switch (type) {
			case ServiceRiftMapNode.NodeType.PlayerNode:
				icon.sprite = PlayerNodeLabelSprite;
				iconLabel.enabled = false;
				break;
			case ServiceRiftMapNode.NodeType.OutpostNode:
				icon.sprite = OutpostLabelSPrite;
				iconLabel.text = _node.Level.ToString();
				break;
			default:
				// Any other type hides the icon entirely, including None and values cast from
				// unknown integers.
				icon.gameObject.SetActive(false);
				break;
		}

		// Only if we have a label for this
		if (label) {
			label.text = _node.Name;
		}

		gameObject.SetActive(true);
	}

	public void Populate(RiftMapPath path) {
		_path = path;
		// Registering here lets the path destroy this label when the path removes itself.
		path.SetLabel(gameObject);

		type = ServiceRiftMapNode.NodeType.Vehicle;

		UIGroup.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}


	public void OnTapped() {
		if (cameraController.AllowClick) {

			switch (type) {
				case ServiceRiftMapNode.NodeType.PlayerNode:
				case ServiceRiftMapNode.NodeType.OutpostNode:
				
					Messenger<Vector3>.Broadcast("PAN_TO_RIFT_NODE", _node.WorldLocation);

					var popup = ResourcePopup.StaticLoadAndOpenPopup<RiftNodePopup>();
					if (popup && _node) {
						popup.Populate(_node);
					}
					break;
				case ServiceRiftMapNode.NodeType.Vehicle:
					var vpopup = ResourcePopup.StaticLoadAndOpenPopup<VehicleInfoPopup>();
					if (vpopup && _path != null) {
						vpopup.Populate(_path);
					}
					break;
				default:
					break;// do nothing for now
			}
		}
	}
}
