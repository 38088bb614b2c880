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
        /// For each item tier: the unlock it gives and its cost in efficiency percent, set by the host.
        /// </summary>
        public static (int UnlockId, int Cost)[] UnlockCosts = Array.Empty<(int, int)>();
    }
}
