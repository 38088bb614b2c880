using System;
using System.Collections.Generic;

namespace CG.DataTable
{
    [Serializable]
    public class RigidItemData
    {
        public int Id;
        public int Tier;
    }

    /// <summary>
    /// The table of rigid items.
    /// </summary>
    public class RigidItemTable : DataTable<RigidItemTable>
    {
        public List<RigidItemData> Items;
    }

    public static class DataTableManager
    {
        /// <summary>
        /// The item with that id, or null.
        /// </summary>
        public static RigidItemData GetRigidItem(int id) => RigidItemTable.Data.Items.Find(item => item.Id == id);
    }

    public static class ItemPurchaseData
    {
        /// <summary>
        /// For each item tier: the unlock it gives and its cost in efficiency percent.
        /// </summary>
        public static (int UnlockId, int Cost)[] UnlockCosts = { (0, 0), (1, 25), (2, 50), (3, 75) };
    }
}
