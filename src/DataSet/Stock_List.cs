using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// Stock in hand of an item, or of one batch of it (batch and purchase bill), for the batch
    /// picker and the stock reports (dsStock_List, Item_Details).
    /// </summary>
    public class Stock_List
    {
        public long Id { get; set; }
        public string item_name { get; set; }
        public string batch_no { get; set; }
        public DateTime? batch_dt { get; set; }
        public decimal? mrp { get; set; }
        public decimal qty { get; set; }
        public decimal? min_qty { get; set; }
        public decimal? selling_rate { get; set; }
        public decimal? mrp_discount { get; set; }
        public string rack_no { get; set; }
        public string inv_no { get; set; }
        public DateTime? inv_dt { get; set; }
    }
}
