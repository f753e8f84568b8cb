namespace Business.Entities.Entities
{
    /// <summary>
    /// An item group of table Item_groups: stock_type 1 by quantity, 2 by batch, 3 none; the
    /// ledgers its purchases, sales and returns are posted to.
    /// </summary>
    public class Item_groups
    {
        public long Id { get; set; }
        public string group_name { get; set; }
        public int stock_type { get; set; }
        public bool? show_expiredt { get; set; }
        public bool? show_batchno { get; set; }
        public long? purchase_Head_Id { get; set; }
        public long? purchaseReturn_Head_Id { get; set; }
        public long? sales_Head_Id { get; set; }
        public long? SalesReturn_Head_Id { get; set; }
    }
}
