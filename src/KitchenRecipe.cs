/*
 * Recipe record parsed from JSON: the constructor reads the name, IDs, cook time and level and the
 * required item list, and Create builds a new instance from a JSON object.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class KitchenRecipe : ServiceData
{
	public string Name;
    public int RecipeID;
	public int ItemID;
    public long CookTime;
	public long CookLevel;
	public List<ServiceUserItemData> RequiredItems;


    /// <summary>
    /// Leaves every field at its default, with RequiredItems null.
    /// </summary>
    public KitchenRecipe() {}

	public KitchenRecipe(JSONObject json)
	{
		RequiredItems = new List<ServiceUserItemData>();
		json.FieldValue("name", out Name);
		json.FieldValue("recipe_id", out RecipeID);
		json.FieldValue("item_id", out ItemID);
		json.FieldValue("cook_time", out CookTime);
		json.FieldValue("cook_level", out CookLevel);
		json.FieldValue("required_items", ref RequiredItems);
	}


    public override IServiceData Create(JSONObject json)
    {
        return new KitchenRecipe(json);
    }
}
