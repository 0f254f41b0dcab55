/*
 * Manages the kitchen's recipes, loaded from a bundled text asset, and four brick ovens. Startup
 * loads the recipes and fills in any missing oven slots, so IDs 0 to 3 exist in order.
 * StartCooking checks every ingredient before marking the oven as cooking and removing them, so a
 * failed check changes nothing. Server responses and save data pass to the base class unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class KitchenManager : AbstractManager
{
    public const int BRICK_OVEN_COUNT = 4;
    public const string RECIPE_DATA_PATH = "Kitchen/Recipes";

    List<KitchenRecipe> _recipes = new List<KitchenRecipe>();
    List<KitchenOvenData> _ovens = new List<KitchenOvenData>();

    public ReadOnlyCollection<KitchenRecipe> Recipes
    {
        get { return _recipes.AsReadOnly(); }
    }

    public ReadOnlyCollection<KitchenOvenData> Ovens
    {
        get { return _ovens.AsReadOnly(); }
    }

    public override void PreInit()
    {
    }

    public override void Startup()
    {
        LoadRecipeData();

        // The slot pass below only runs when fewer than four ovens exist.
        if (_ovens == null)
        {
            _ovens = new List<KitchenOvenData>();
        }

        // We need to fill in missing data.
        if (_ovens.Count < BRICK_OVEN_COUNT)
        {
            for (var i = 0; i < BRICK_OVEN_COUNT; ++i)
            {
                // Copied per iteration so the lambda compares against this pass's ID.
                int index = i;
                if (_ovens.FindIndex(oven => oven.ID == index) < 0)
                {
                    // New ovens are idle, marked by -1 for recipe and start time, and LevelLock
                    // grows by 3 per slot: 0, 3, 6, 9.
                    _ovens.Add(new KitchenOvenData { ID = i, RecipeID = -1, StartCookTime = -1, LevelLock = i * 3 });
                }
            }
            // Sorted so that list order matches oven ID after appending.
            _ovens.Sort((x, y) => x.ID.CompareTo(y.ID));
        }
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        base.OnAPIResponse(json);
    }

    public override void AppendSaveData(JSONObject saveData)
    {
        base.AppendSaveData(saveData);
    }

    /// <summary>
    /// The recipes ship with the game as the text asset RECIPE_DATA_PATH: {"recipe_data":[...]}.
    /// </summary>
    public void LoadRecipeData()
    {
        // A missing or empty asset leaves the current recipe list as it is.
        TextAsset asset = Resources.Load<TextAsset>(RECIPE_DATA_PATH);
        if (asset != null && !string.IsNullOrEmpty(asset.text))
        {
            new JSONObject(asset.text).FieldValue("recipe_data", ref _recipes);
        }
    }

    public KitchenRecipe GetRecipe(int id)
    {
        return _recipes.Find(recipe => recipe.RecipeID == id);
    }

    public KitchenOvenData GetOven(int id)
    {
        return _ovens.Find(oven => oven.ID == id);
    }

    /// <summary>
    /// The start time is recorded in game-time seconds, and ingredients are removed only after
    /// every check has passed.
    /// </summary>
    public bool StartCooking(KitchenOvenData oven, KitchenRecipe recipe)
    {
        bool hasItems = true;
        foreach (ServiceUserItemData item in recipe.RequiredItems)
        {
            // GetUserItem creates zero entries, so a never-held ingredient reads as 0 rather than
            // null.
            ServiceUserItemData myItem = Managers.Inventory.GetUserItem(item.ItemID);
            if (myItem.Quantity < item.Quantity)
            {
                hasItems = false;
                break;
            }
        }

        if (hasItems)
        {
            oven.RecipeID = recipe.RecipeID;
            oven.StartCookTime = DorvaDex.AbstractManagers.GameTime.seconds;
            foreach (ServiceUserItemData item in recipe.RequiredItems)
            {
                Managers.Inventory.RemoveUserItem(item);
            }
        }

        return hasItems;
    }
}
