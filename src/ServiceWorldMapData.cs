/*
 * Parses one world entry for the world map, where some keys are optional. A missing "build_req"
 * leaves BuildingRequirement null, and a missing "scene_asset" or "image_asset" falls back to a
 * fixed asset name with 0. The parameterless constructor leaves all three of these null, and
 * Create returns a fresh parsed instance.
 */
using DorvaDex.Data;

public class ServiceWorldMapData : ServiceData {
	public readonly int ID;
	public readonly string Name;
	public readonly ServiceBuildRequirementDefinition BuildingRequirement;
	public readonly ServiceAssetPrefabData Scene;
	public readonly ServiceAssetPrefabData ThumbnailImage;

	public ServiceWorldMapData() {
		ID = 0;
		Name = string.Empty;
		BuildingRequirement = null;
		Scene = null;
		ThumbnailImage = null;
	}

	public ServiceWorldMapData(JSONObject json) {
		json.FieldValue("id", out ID, 0);
		json.FieldValue("name", out Name, string.Empty);

		if (json.HasField("build_req")) {
			json.FieldValue("build_req", out BuildingRequirement);
		}
		else {
			BuildingRequirement = null;
		}

		if (json.HasField("scene_asset")) {
			json.FieldValue("scene_asset", out Scene);
		}
		else {
			Scene = new ServiceAssetPrefabData("RifthavenScene", 0);
		}

		if (json.HasField("image_asset")) {
			json.FieldValue("image_asset", out ThumbnailImage);
		}
		else {
			ThumbnailImage = new ServiceAssetPrefabData("RifthavenThumbnail", 0);
		}
	}

	public override IServiceData Create(JSONObject json) {
		return new ServiceWorldMapData(json);
	}
}
