/*
 * Shows which toppings a pizza item uses: each configured ingredient object is switched on only
 * when the item's recipe requires that ingredient's ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class PizzaPieDisplay : MonoBehaviour
{
    [SerializeField]
    List<IngredientLookup> IngredientList;

    [System.Serializable]
    struct IngredientLookup
    {
        public string Name;
        public int ID;
        public GameObject GO;
    }
    #region Load

    public void Load(ServiceItemDefinition def)
    {
        KitchenRecipe recipe = Managers.Kitchen.GetRecipe(def.RecipeID);

        // With no recipe found, every ingredient object keeps its previous state.
        if (recipe != null)
        {
            foreach (IngredientLookup pair in IngredientList)
            {
                pair.GO.SetActive(recipe.RequiredItems.Find(ing => { return ing.ItemID == pair.ID; }) != null);
            }
        }
    }

    #endregion
}
