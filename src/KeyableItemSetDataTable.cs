using System;
using ResourceAssets;

/// <summary>
/// Keyable items and the crafting recipes (buildboxes) that make them.
/// </summary>
public class KeyableItemSetDataTable : DataTable<KeyableItemSetDataTable>
{
    public CraftingRecipe[] CraftingRecipes;

    /// <summary>
    /// The recipe GUID of the item, or null when the item has no recipe.
    /// </summary>
    public Guid? GetCraftingRecipeGUID(GUIDUnion itemGuid)
    {
        foreach (var recipe in CraftingRecipes)
        {
            if (recipe.Item == itemGuid)
                return recipe.Recipe.Value;
        }
        return null;
    }

    [Serializable]
    public class CraftingRecipe
    {
        public GUIDUnion Item;
        public GUIDUnion Recipe;
    }
}
