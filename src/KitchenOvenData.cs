using UnityEngine;
using System;
using System.Runtime.Serialization;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;

[Serializable]
public class KitchenOvenData :  DorvaDex.Data.ServiceData, ISerializable
{
	public int ID;
    /// <summary>
    /// RecipeID and StartCookTime both stay -1 while the oven is empty, and FinishRecipe resets
    /// both to -1 afterwards.
    /// </summary>
    public int RecipeID = -1;
    public long StartCookTime = -1;
    public int LevelLock;

    public KitchenOvenData():base()
    {

    }

    public KitchenOvenData(DorvaDex.Data.JSONObject json):base(json)
    {
       
    }

    /// <summary>
    /// Reads the same keys that GetObjectData writes, so a key renamed in one place must be renamed
    /// in the other.
    /// </summary>
    public KitchenOvenData(SerializationInfo info, StreamingContext context)
    {
        this.ID = (int)info.GetValue("id", typeof(int));
        this.RecipeID = (int)info.GetValue("recipe_id", typeof(int));
        this.StartCookTime = (long)info.GetValue("start_cook_time", typeof(long));
        this.LevelLock = (int)info.GetValue("level_lock",typeof(int));
    }

    public override DorvaDex.Data.IServiceData Create(DorvaDex.Data.JSONObject json)
    {
        return new KitchenOvenData(json);
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("id", ID);
        info.AddValue("recipe_id", RecipeID);
        info.AddValue("start_cook_time", StartCookTime);
        info.AddValue("level_lock", this.LevelLock);
    }



    /// <summary>
    /// Gives the user one of the recipe's item and clears the oven. RecipeID must name a valid
    /// recipe when this is called.
    /// </summary>
    public void FinishRecipe()
    {
        KitchenRecipe _recipe = Managers.Kitchen.GetRecipe(this.RecipeID);
        Managers.Inventory.AddUserItem(_recipe.ItemID,1,false);
        this.StartCookTime = -1;
        this.RecipeID = -1;
        Managers.Audio.PlaySound(AudioKeys.ROOM_CONSTRUCTION_FINISH);
        Messenger.Broadcast("RECIPE_COMPLETED");
    }

    public void SpeedUpBaking()
    {
        KitchenRecipe _recipe = Managers.Kitchen.GetRecipe(this.RecipeID);
        // A recipe ends at StartCookTime + CookTime, and subtracting FreeTime finishes it at no
        // cost near the end. For example, start 1000, cook 300 and free 60 finish for free once
        // GameTime.seconds passes 1240.
        if (StartCookTime + _recipe.CookTime - Managers.Task.FreeTime < GameTime.seconds)
        {
            FinishRecipe();
        }
        else
        {
            ServiceItemDefinition d = Managers.Inventory.GetItem(_recipe.ItemID);
            SpeedUpPopup _popup = ResourcePopup.StaticLoadAndOpenPopup<SpeedUpPopup>();
            // The popup gets the absolute end time. The oven is finished only if RemoveUserItem
            // succeeds in taking the payment.
            _popup.Populate(StartCookTime + _recipe.CookTime, (int itemID,long cost) => {
                if(Managers.Inventory.RemoveUserItem(itemID,cost))
                {
                    FinishRecipe();
                }
            }, "Speed Up", "Finish cooking of "+ d.Name + " for {0}{1}{2}?");
        }
    }

}
