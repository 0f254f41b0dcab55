using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Display data for one yard row. ID is 0 for slots with no vehicle.
/// </summary>
public class VehicleYardSlotData : DataObject
{
    public enum VehicleYardSlotState
    {
        Locked,
        Buildable,
        Idle,
        Tasked,
    }

    public VehicleYardSlotState State;    // Determines what types of views need to be displayed on the element
    public bool IsBuildable;            // Determines whether to show BUILD button
    public bool InLaunchMode;           // Determines whether to display battle results or launch button
    public int ID;                      // UserVehicle ID
    public ServiceRiftMapNode AssociatedNode;
    public ServiceTaskData AssociatedTask;
    public string lockedMessage;           // upgrade it to unlock message

    public static ServiceTaskData GetAssociatedTask(int id)
    {
        // This finds the vehicle construction task whose TaskID1 matches the given ID. Populate
        // treats a null result as Idle.
        return Managers.Task.GetTask(obj => (obj.TaskID1 == id && obj.Category == ServiceTaskData.TaskType.VehicleConstruction));
    }
}
