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


    public KitchenRecipe() {}

	/// <summary>
	/// The JSON constructor sets no fields, so every recipe created from JSON keeps default values.
	/// </summary>
	public KitchenRecipe(JSONObject json)
	{
	}


    public override IServiceData Create(JSONObject json)
    {
        return new KitchenRecipe(json);
    }
}
