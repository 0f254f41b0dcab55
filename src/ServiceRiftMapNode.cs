/*
 * Describes one node on the rift map, either parsed from service JSON or built locally for the
 * player's own base. The JSON constructor reads grid coordinates, a numeric type and optional
 * enemy vehicle details. WorldLocation turns the X and Y grid values into a scene position through
 * the rift map manager on every access.
 */
using DorvaDex.Data;
using UnityEngine;

public class ServiceRiftMapNode : ServiceData {
	public readonly string Id;
	public readonly string Name;
	public readonly string Desc;
	public readonly int X;
	public readonly int Y;
	public readonly NodeType Type;
	public readonly string UserId;
	public readonly ServiceAssetPrefabData ImageAsset;
	public readonly string EnemyName;
	public readonly int EnemyHullID;
	public readonly int Level;
	public readonly string GameobjectName;
	public readonly ServiceUserItemData Resource;

	public enum NodeType : int {
		None = 0,
		PlayerNode = 1,
		OutpostNode = 2,
		Vehicle = 3,
	}

	public ServiceRiftMapNode() {
		Id = string.Empty;
		Name = string.Empty;
		Desc = string.Empty;
		X = 0;
		Y = 0;
		Type = NodeType.None;
		ImageAsset = default;
	}

	public ServiceRiftMapNode(JSONObject json) {
		json.FieldValue("id", out Id, string.Empty);
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("desc", out Desc, string.Empty);
		json.FieldValue("x", out X, 0);
		json.FieldValue("y", out Y, 0);
		// The raw integer is cast without a range check, so values outside 0 to 3 become unnamed
		// NodeType values.
		json.FieldValue("type", out int type, 0);
		Type = (NodeType)type;
		json.FieldValue("image_asset", out ImageAsset);
		json.FieldValue("user_id", out UserId, string.Empty);
		json.FieldValue("level", out Level, 0);
		json.FieldValue("gameobject_name", out GameobjectName, string.Empty);
		json.FieldValue("resource", out Resource);

		// Enemy fields are filled only when an "enemy_vehicle" object exists; otherwise EnemyName
		// stays null and EnemyHullID stays 0.
		if (json.HasField("enemy_vehicle")) {
			var sub = json.GetField("enemy_vehicle");
			sub.FieldValue("name", out EnemyName, string.Empty);
			sub.FieldValue("hull_id", out EnemyHullID, 0);
		}
	}

	public ServiceRiftMapNode(int x, int y, string id, JSONObject img) {
		X = x;
		Y = y;
		// An empty id falls back to "node." followed by the current user ID.
		Id = string.IsNullOrEmpty(id) ? $"node.{AbstractManagers.UserID}" : id;
		Name = "Your base";
		Desc = "Your base";
		Type = NodeType.PlayerNode;
		UserId = AbstractManagers.UserID;
		ImageAsset = new ServiceAssetPrefabData(img);
	}

	public Vector3 WorldLocation => Managers.RiftMap.GetPosition(X, Y);

	public override IServiceData Create(JSONObject json) {
		return new ServiceRiftMapNode(json);
	}
}
