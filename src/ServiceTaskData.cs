/*
 * Holds one timed player task from the server: its kind, two IDs whose meaning depends on the
 * kind, slot and index, and start and end times in game seconds. Title and both SetSprite
 * overloads switch on the kind to look up the matching building, card, vehicle, equipment or
 * research definition through the managers and show its name or icon. IsCompleted compares the end
 * time with the current game clock, so the same instance changes state as time passes without
 * being parsed again.
 */
using Prime31;
using UnityEngine.UI;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using TMPro;

public class ServiceTaskData : ServiceData
{
	/// <summary>
	/// Values come from the task_type integer; Cooking has no case in Title or SetSprite, so it
	/// shows &lt;unknown&gt; and leaves the image unchanged.
	/// </summary>
	public enum TaskType
    {
		Construction			= 1,
		HeroAssignment			= 2,
		VehicleConstruction		= 3,
		EquipmentUpgrade        = 4,

        Research                = 5,

        Cooking                 = 100,
	}

    public readonly int TaskID1;
    public readonly int TaskID2;
	public readonly TaskType Category;
    public readonly int TaskIndex;
	public readonly int SlotIndex;
	public readonly long StartTime;
	public readonly long EndTime;
    public readonly bool UsesFreeTime;

    public ServiceTaskData() { }
    public ServiceTaskData(JSONObject json)
    {
		// Any integer casts to TaskType; an unlisted one falls through to the default branches
		// below.
		int priority = 0;
		json.FieldValue("task_type", out priority);
		Category = (TaskType) priority;

        json.FieldValue("task_index", out TaskIndex);
        json.FieldValue("task_id_1", out TaskID1);
        json.FieldValue("task_id_2", out TaskID2);
        json.FieldValue("slot_index", out SlotIndex);
        json.FieldValue("start_time", ref StartTime, 0L);
        json.FieldValue("end_time", ref EndTime, 0L);
        // uses_free_time defaults to true for every kind except EquipmentUpgrade, so Category must
        // be set before this line.
        json.FieldValue("uses_free_time", ref UsesFreeTime, Category != TaskType.EquipmentUpgrade);
    }

	public bool IsCompleted {
		// Strictly earlier: with EndTime 500, the task counts as complete only once the clock
		// reaches 501.
		get { return (EndTime < DorvaDex.AbstractManagers.GameTime.seconds); }
	}

	/// <summary>
	/// Only hero assignments refuse auto completion.
	/// </summary>
	public bool CanAutoComplete() {
        switch (Category) {
            case TaskType.HeroAssignment: return false;
            default: return true;
        }

	}

	public string Title {
		get {
			switch (Category) {
				// Construction tasks name the building being built in TaskID2; TaskID1 is the cell.
				case TaskType.Construction: {
					ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(TaskID2);
					return DorvaDex.AbstractManagers.Localization.Lookup(building.Name);
				}
				
				// A missing card looks up the <unknown> key instead of a name.
				case TaskType.HeroAssignment: {
					Card card = Managers.Card.GetCard(TaskID2);
					return DorvaDex.AbstractManagers.Localization.Lookup(card ? card.Name : "<unknown>");
				}
				
				case TaskType.VehicleConstruction: {
					ServiceVehicleDefinition vehicle = Managers.Vehicle.GetVehicle(TaskID2);
					return DorvaDex.AbstractManagers.Localization.Lookup(vehicle.Name);
				}

				// Equipment and research tasks key their definition by TaskID1, unlike the kinds
				// above, which use TaskID2.
				case TaskType.EquipmentUpgrade: {
					ServiceVehicleEquipmentDefinition equipment = Managers.Vehicle.GetEquipment(TaskID1);
					return DorvaDex.AbstractManagers.Localization.Lookup(equipment.Name);
				}

				case TaskType.Research: {
					ServiceResearchableDefinition researchable = Managers.Research.GetResearchDef(TaskID1);
					return DorvaDex.AbstractManagers.Localization.Lookup(researchable.Name);
				}

				default: {
					return "<unknown>";
				}
			}
		}
	}

	/// <summary>
	/// Construction, hero, equipment and research icons arrive in callbacks after the method
	/// returns, so the image changes later; vehicle construction sets a shared icon at once.
	/// </summary>
	public void SetSprite(Image image) {

        if (image == null) {
            return;
        }

		switch (Category) {
			case TaskType.Construction: {
				ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(TaskID2);

				// The building's art definition is loaded from Hideout/RoomData/ and only its
				// buildingIcon is used.
				AssetUtils.Load<HideoutSpaceArtDefinition>(building.PrefabData, def => {
					image.sprite = def.buildingIcon;
				}, "Hideout/RoomData/");

				break;
			}

			case TaskType.HeroAssignment: {

				Managers.Card.LoadCardPortrait(TaskID2, sprite => {
					image.sprite = sprite;
				});

				break;
			}

			case TaskType.VehicleConstruction: {
				image.sprite = Managers.Vehicle.TaskIcon;
				break;
			}

			case TaskType.EquipmentUpgrade: {
				ServiceVehicleEquipmentDefinition equipment = Managers.Vehicle.GetEquipment(TaskID1);

				AssetUtils.Load<Sprite>(equipment.Icon, sprite => {
					image.sprite = sprite;
				}, "ItemIcons/");

				break;
			}

			case TaskType.Research: {
				ServiceResearchableDefinition researchable = Managers.Research.GetResearchDef(TaskID1);

				AssetUtils.Load<Sprite>(researchable.Icon, sprite => {
					image.sprite = sprite;
				}, "ItemIcons/");

				break;
			}
		}
	}

	/// <summary>
	/// Same lookups as the Image overload, but hands the sprite to the loader's Populate.
	/// </summary>
	public void SetSprite(ItemImageLoader image) {

        if (image == null) {
            return;
        }

		switch (Category) {
			case TaskType.Construction: {
				ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(TaskID2);

				AssetUtils.Load<HideoutSpaceArtDefinition>(building.PrefabData, def => {
					image.Populate(def.buildingIcon);
				}, "Hideout/RoomData/");

				break;
			}

			case TaskType.HeroAssignment: {

				Managers.Card.LoadCardPortrait(TaskID2, sprite => {
					image.Populate(sprite);
				});

				break;
			}

			case TaskType.VehicleConstruction: {
				image.Populate(Managers.Vehicle.TaskIcon);
				break;
			}

			case TaskType.EquipmentUpgrade: {
				ServiceVehicleEquipmentDefinition equipment = Managers.Vehicle.GetEquipment(TaskID1);

				AssetUtils.Load<Sprite>(equipment.Icon, sprite => {
					image.Populate(sprite);
				}, "ItemIcons/");

				break;
			}

			case TaskType.Research: {
				ServiceResearchableDefinition researchable = Managers.Research.GetResearchDef(TaskID1);

				AssetUtils.Load<Sprite>(researchable.Icon, sprite => {
					image.Populate(sprite);
				}, "ItemIcons/");

				break;
			}
		}
	}

	public override IServiceData Create(JSONObject json)
    {
        return new ServiceTaskData(json);
    }
}
