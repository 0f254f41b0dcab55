/*
 * Keeps the client's copy of vehicle data: hull, level and equipment definitions, the user's
 * vehicles, shipyard limits, an equipment depot and trips in progress. OnAPIResponse refreshes
 * each collection only when its field is present and broadcasts on vehicle and equipment changes.
 * Update watches trip end times, asks the server for a status update when one passes, then drops
 * finished return legs and turns finished outbound legs home. Other methods start ServerAPI
 * coroutines for user actions, build combat scenes by waiting for battle data and a
 * VehicleCombatController, and load vehicle and equipment art.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorvaDex;
using DorvaDex.Data;

public class VehicleManager : AbstractManager
{
	private List<ServiceUserVehicleData> userVehicleData = new List<ServiceUserVehicleData>();
	private List<ServiceVehicleDefinition> vehicleDefinitions = new List<ServiceVehicleDefinition>();
	private List<ServiceVehicleEquipmentDefinition> vehicleEquipmentDefinition = new List<ServiceVehicleEquipmentDefinition>();
	private Dictionary<int, ServiceVehicleLevelDefinition> vehicleLevelDefinitions = new Dictionary<int, ServiceVehicleLevelDefinition>();
	private List<ServiceVehicleBattleData> vehicleBattleDatas = new List<ServiceVehicleBattleData>();
	/// <summary>
	/// Trips in progress, appended by AddPath and pruned by Update once a return leg's end time has
	/// passed.
	/// </summary>
	private List<RiftMapPathData> userVehiclePaths = new List<RiftMapPathData>();
	/// <summary>
	/// Shipyard equipment depot keyed by EquipmentID; GetNumEquipmentInInventory reads each entry's
	/// CurrentCharge and gives 0 for an absent ID.
	/// </summary>
	private Dictionary<int, ServiceUserVehicleEquipmentData> equipmentInventoryMap = new Dictionary<int, ServiceUserVehicleEquipmentData>();

	private int vehicleMaxLevel;
	private int vehiclesBuildable;
	/// <summary>
	/// Stays 5 until a shipyard block supplies vehicles_max_buildable.
	/// </summary>
	private int totalVehiclesBuildable = 5;

	public Sprite taskIcon;

	public VehicleCombatController controller;

	public bool ReadyToClaim = false;

	public ServiceVehicleCombatData CombatData;
	public ServiceRewardSetData RewardData;

	public Color EnemyColor1;
	public Color EnemyColor2;

	/// <summary>
	/// AsReadOnly wraps the live lists without copying, so callers see later server updates but
	/// cannot add or remove entries.
	/// </summary>
	public ReadOnlyCollection<ServiceUserVehicleData> UserVehicles { get { return userVehicleData.AsReadOnly(); } }
	public ReadOnlyCollection<ServiceVehicleDefinition> VehicleDefinitions { get { return vehicleDefinitions.AsReadOnly(); } }
	public ReadOnlyCollection<ServiceVehicleEquipmentDefinition> VehicleEquipmentDefinitions { get { return vehicleEquipmentDefinition.AsReadOnly(); } }
	public ReadOnlyCollection<RiftMapPathData> UserVehiclePaths { get { return userVehiclePaths.AsReadOnly(); } }
	public int VehicleMaxLevel { get { return vehicleMaxLevel; } }
	public int VehiclesBuildable { get { return vehiclesBuildable; } }
	public int TotalVehiclesBuildable { get { return totalVehiclesBuildable; } }
	public Sprite TaskIcon { get { return taskIcon; } }

    bool waitingForResponse = false;

	public override void PreInit() { }

	public override void Startup()
	{
		_status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}
	
	void Update()
	{
		if(!waitingForResponse)
		{
            // Any trip whose EndTime is at or before the current game time triggers the request;
            // waitingForResponse keeps a second one from starting until this callback clears it.
            RiftMapPathData path = userVehiclePaths.Find(p => p.EndTime <= AbstractManagers.GameTime.seconds);
            if (path != null)
            {
                waitingForResponse = true;
                StartCoroutine(ServerAPI.GetVehicleStatusUpdate((response) =>
                {
                    // Trips that have ended on their return leg are dropped; an ended outbound
                    // trip turns home here too, for when no rift map is showing it.
                    userVehiclePaths.RemoveAll(p => p.EndTime <= AbstractManagers.GameTime.seconds && p.IsReturning);
                    // Runs after RemoveAll, so trips just dropped are not turned around again.
                    userVehiclePaths.FindAll(p => p.EndTime <= AbstractManagers.GameTime.seconds).ForEach(p => p.ReturnToBase(false));
                    waitingForResponse = false;
                }));
            }
        }
	}

	public override void OnAPIResponse(JSONObject json)
	{
		base.OnAPIResponse(json);
		JSONObject target = null;

		if(json.HasField("vehicle_level_data"))
		{
			// Each section runs only when its field is present, so a partial response leaves the
			// other collections as they were.
			json.FieldValue<int, ServiceVehicleLevelDefinition> ("vehicle_level_data", ref vehicleLevelDefinitions, l => l.Level);
		}

		if(json.HasField("vehicle_equipment_data"))
		{
			json.FieldValue<ServiceVehicleEquipmentDefinition> ("vehicle_equipment_data", ref vehicleEquipmentDefinition);
		}

		if(json.TryGetField("user_vehicle_data", out target))
		{
			json.FieldValue<ServiceUserVehicleData> ("user_vehicle_data", ref userVehicleData);
			// Sent before vehicle_data from the same response is read further down.
			Messenger.Broadcast("UPDATED_DATA_USER_VEHICLES");
		}

		if(json.TryGetField("vehicle_data", out target))
		{
			json.FieldValue<ServiceVehicleDefinition> ("vehicle_data", ref vehicleDefinitions);
		}

		// The shipyard block sits beside vehicle_data at the top level, since vehicle_data is a
		// list of hulls.
		if(json.TryGetField("current_shipyard_data", out target))
		{
			// vehicles_max_buildable passes its current value (5 at start) as the last argument,
			// while the buildable count and max level pass 0.
			target.FieldValue ("vehicles_buildable", out vehiclesBuildable, 0);
			target.FieldValue ("vehicles_max_buildable", out totalVehiclesBuildable, totalVehiclesBuildable);
			target.FieldValue ("vehicle_max_level", out vehicleMaxLevel, 0);
			target.FieldValue<int, ServiceUserVehicleEquipmentData> ("equipment_depot", ref equipmentInventoryMap, equipment => equipment.EquipmentID);
			Messenger.Broadcast("UPDATED_DATA_EQUIPMENT");
		}
	}

	/// <summary>
	/// The long cast truncates the slider value toward zero, so 3.7 sends 3; CreateEquipmentCharge
	/// does the same.
	/// </summary>
	internal void CreateEquipmentChargeImmediate(int id, float sliderValue)
	{
		StartCoroutine(ServerAPI.ChargeEquipmentImmediate(id, (long)sliderValue));
	}

	internal void CreateEquipmentCharge(int id, float sliderValue)
	{
		StartCoroutine(ServerAPI.ChargeEquipment(id, (long)sliderValue));
	}

	/// <summary>
	/// True when any vehicle has new battle results and a ReturnTime strictly before the current
	/// game time; an empty list gives false.
	/// </summary>
	public bool IsVehicleReadyToClaim()
	{
		bool result = false;
		foreach(ServiceUserVehicleData data in userVehicleData)
		{
			if(data.HasNewBattleResults && data.ReturnTime < AbstractManagers.GameTime.seconds)
			{
				result = true;
			}
		}
		return result;
	}

	public float GetCurrentCharge(ServiceUserVehicleData data)
	{
		float charge = 0.0f;
		
		foreach(ServiceUserVehicleEquipmentData equipment in data.Loadout)
		{
			charge += equipment.CurrentCharge;
		}

		return charge;

	}

	/// <summary>
	/// Sums item quantities, not item kinds: stacks of 3 and 4 give 7.
	/// </summary>
	public float GetCurrentCargo(ServiceUserVehicleData data)
	{
		float cargo = 0.0f;

		foreach(ServiceUserItemData item in data.Cargo)
		{
			cargo += (float)item.Quantity;
		}
		
		return cargo;
	}

	public void Upgrade(int userVehicleID)
	{
		StartCoroutine(ServerAPI.UpgradeVehicle(userVehicleID));
	}

	public void UpgradeImmediate(int userVehicleID)
	{
		StartCoroutine(ServerAPI.UpgradeVehicleImmediate(userVehicleID));
	}

	public void Build(string name, int hullID)
	{
		StartCoroutine(ServerAPI.BuildVehicle (name, hullID));
	}

	public void BuildImmediate(string name, int hullID)
	{
		StartCoroutine(ServerAPI.BuildVehicleImmediate (name, hullID));
	}

	public void AddPath(RiftMapPathData path)
	{
		userVehiclePaths.Add (path);
	}
	
	public void OnBattleLoaded(JSONObject response)
	{
		response.FieldValue("vehicle_battle_results", out CombatData);
		response.FieldValue("reward_data", out RewardData);
	}

	/// <summary>
	/// Uses the vehicle record from the launch response when it has one with this ID, and otherwise
	/// falls back to the cached list. Either way a new path is stored and announced with
	/// RIFT_MAP_ADD_PATH; when neither source has the vehicle, nothing happens.
	/// </summary>
	public void OnVehicleLaunched(JSONObject response, ServiceRiftMapNode outpost, int ID)
	{
		List<ServiceUserVehicleData> vehicleData = null;
		if (response.HasField("user_vehicle_data"))
		{
		 	response.FieldValue("user_vehicle_data", ref vehicleData); 
		}  

		ServiceUserVehicleData data = null;
		if (!vehicleData.IsNullOrEmpty())
		{
			data = vehicleData.Find(v => v.ID.Equals(ID));
			if (data)
			{
				RiftMapPathData path = new RiftMapPathData(outpost, data);
				AddPath(path);
				Messenger<RiftMapPathData>.Broadcast("RIFT_MAP_ADD_PATH", path);
				return;
			}
		}

		data = GetUserVehicle(ID);
		if (data)
		{
			RiftMapPathData path = new RiftMapPathData(outpost, data);
			AddPath(path);
			Messenger<RiftMapPathData>.Broadcast("RIFT_MAP_ADD_PATH", path);
		}
	}

	/// <summary>
	/// Fetches the battle by UUID and hands the response to the JSON overload through
	/// Managers.Vehicle.
	/// </summary>
	public void LoadBattle(string battleID)
	{
		StartCoroutine(ServerAPI.GetVehicleBattleDataByUUID(battleID, (response) =>{
			Managers.Vehicle.LoadBattle(response);
		}));
	}

	public void LoadBattle(JSONObject response)
	{
		StartCoroutine(FinishSceneLoad(response));
	}

	/// <summary>
	/// Clears CombatData first so the wait below only ends once OnBattleLoaded has stored this
	/// battle's results, while navigation to the combat screen runs alongside the fetch. It then
	/// polls each frame until a VehicleCombatController exists in the scene, hands it the data, and
	/// clears CombatData again so the next load starts empty.
	/// </summary>
	public IEnumerator FinishSceneLoad(string battleID)
	{
		CombatData = null;
		StartCoroutine(ServerAPI.GetVehicleBattleDataByUUID(battleID, OnBattleLoaded));

		Managers.Display.NavigateTo(TScreen.VehicleCombat);

		while(CombatData == null)
		{
			yield return null;
		}

		controller = null;
		while(controller == null)
		{
			controller = GameObject.FindObjectOfType<VehicleCombatController>();
			yield return null;
		}

		if(controller != null)
		{
			controller.InitializeCombat(CombatData);
		}
		
		CombatData = null;
		yield break;
	}

	/// <summary>
	/// Same sequence, but the results come straight from the given JSON, so CombatData is filled,
	/// if at all, before navigation starts.
	/// </summary>
	public IEnumerator FinishSceneLoad(JSONObject battleData)
	{
		CombatData = null;
		OnBattleLoaded(battleData);
		Managers.Display.NavigateTo(TScreen.VehicleCombat);
		
		while(CombatData == null)
		{
			yield return null;
		}
		
		controller = null;
		while(controller == null)
		{
			controller = GameObject.FindObjectOfType<VehicleCombatController>();
			yield return null;
		}
		
		if(controller != null)
		{
			controller.InitializeCombat(CombatData);
		}
		
		CombatData = null;
		yield break;
	}

	/// <summary>
	/// List.Find returns the first vehicle with this ID, or the type's default when none matches;
	/// GetVehicle and GetEquipment search the same way.
	/// </summary>
	public ServiceUserVehicleData GetUserVehicle(int id)
	{
		return userVehicleData.Find(vehicle => vehicle.ID == id);
	}

	public ServiceVehicleDefinition GetVehicle(int typeId)
	{
		return vehicleDefinitions.Find (vehicle => vehicle.ID == typeId);
	}

	public ServiceVehicleLevelDefinition GetVehicleLevel(int level)
	{
		return vehicleLevelDefinitions.ContainsKey(level) ? vehicleLevelDefinitions[level] : null; 
	}

	public ServiceVehicleEquipmentDefinition GetEquipment(int id)
	{
		return vehicleEquipmentDefinition.Find(equipment => equipment.ID == id);
	}

	/// <summary>
	/// Wraps the callback so a null OnLoaded is tolerated, then asks the asset singleton for the
	/// equipment's Effect asset, passing the equipment ID and equipmentArtLookup to its
	/// cached-or-async loader.
	/// </summary>
	public void LoadEquipment(ServiceVehicleEquipmentDefinition equipmentData, System.Action<EquipmentArtAsset> OnLoaded)
	{
		System.Action<EquipmentArtAsset> equipmentLoaded = (EquipmentArtAsset equipment) => {
            EquipmentArtAsset art = equipment;
            if (OnLoaded != null)
            {
                OnLoaded(art);
            }
		};

		SynapseBehaviourSingleton<AssetSingleton>.Instance.GetCachedOrLoadAsync(equipmentData.Effect, equipmentLoaded, equipmentData.ID, equipmentArtLookup);
	}

	private Dictionary<int, EquipmentArtAsset> equipmentArtLookup = new Dictionary<int, EquipmentArtAsset>(); 

	/// <summary>
	/// Loads the prefab asynchronously and adds it under parent; a null prefab adds nothing. For
	/// enemies, every renderer under parent, including children it already had, gets EnemyColor1
	/// and EnemyColor2 as mask colors; Renderer.materials hands back per-renderer instances, so
	/// shared materials keep their colors.
	/// </summary>
	public void LoadModel(ServiceAssetPrefabData PrefabData, Transform parent, bool isPlayer = true)
	{

		System.Action<GameObject> prefabLoaded = (GameObject prefab) =>
		{
			if(prefab != null)
			{
				parent.CreateChild(prefab.transform);

				// Change Colors
				if(!isPlayer)
				{
					Renderer[] renderers = parent.GetComponentsInChildren<Renderer>();
					foreach(Renderer render in renderers)
					{
						foreach(Material material in render.materials)
						{
							material.SetColor("_MaskColor1", Managers.Vehicle.EnemyColor1);
							material.SetColor("_MaskColor2", Managers.Vehicle.EnemyColor2);
						}
					}
				}
			}
		};

        StartCoroutine(AssetUtils.LoadAsync(PrefabData, prefabLoaded));
	}

	public long GetNumEquipmentInInventory(int equipmentID)
	{
		if (equipmentInventoryMap.ContainsKey(equipmentID))
		{
			return equipmentInventoryMap[equipmentID].CurrentCharge;
		}
		else
		{
			return 0;
		}
	}

	public void SetLoadout(int id, Dictionary<int, int> loadout, APICallback callback)
	{
		StartCoroutine(ServerAPI.SetVehicleLoadout(id, loadout, callback));
	}

	/// <summary>
	/// Adds each cargo stack to the local inventory; this method makes no server call and leaves
	/// vehicle.Cargo as it is.
	/// </summary>
	public void CollectCargo(ServiceUserVehicleData vehicle)
	{
		for (int i = 0; i < vehicle.Cargo.Count; i++)
		{
			Managers.Inventory.AddUserItem(vehicle.Cargo[i].ItemID, vehicle.Cargo[i].Quantity);
		}
	}

	public void RenameVehicle(int id, string name)
	{
		StartCoroutine(ServerAPI.RenameVehicle(id, name)); 

	}

	private List<string> shipNames = new List<string>()
	{
		"Alder",
		"Apple",
		"Arborvitae",
		"Ash",
		"Aspen",
		"Birch",
		"Buckeye",
		"Buckthorn",
		"Catalpa",
		"Cedar",
		"Cherry",
		"Chestnut",
		"Chinkapin",
		"Cottonwood",
		"Cypress",
		"Dogwood",
		"Elm",
		"Filbert",
		"Fir",
		"Giant Sequoia",
		"Hawthorn",
		"Hazel",
		"Hemlock",
		"Holly",
		"Honeylocust",
		"Juniper",
		"Larch",
		"Laurel",
		"Locust",
		"Madrone",
		"Mahogany",
		"Maple",
		"Myrtle",
		"Oak",
		"Olive",
		"Pear",
		"Pine",
		"Poplar",
		"Redcedar",
		"Redwood",
		"Spruce",
		"Sweetgum",
		"Sycamore",
		"Tanoak",
		"Walnut",
		"Willow",
		"Yew"
	};
		
	private List<string> shipPrefixes = new List<string>()
	{
		"Fragrant",
		"Fruity",
		"Citrus",
		"Resinous",
		"Sweet",
		"Minty",
		"Nutty",
		"Pungent",
		"Decayed"
	};

	/// <summary>
	/// Random.Range with ints excludes its maximum, so every index stays in range; 9 prefixes and
	/// 47 names give 423 combinations, such as "S.S. Sweet Maple", and the result is not checked
	/// against existing vehicle names.
	/// </summary>
	public string GetRandomName()
	{
		return string.Format("S.S. {0} {1}", shipPrefixes[Random.Range(0,shipPrefixes.Count)], shipNames[Random.Range(0,shipNames.Count)] );
	}
}
