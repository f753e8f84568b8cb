using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A row of the stock queries of SQLHelper: quantity and amount (rate) per transaction type,
    /// or per batch with its purchase bill (inv_no, inv_dt).
    /// </summary>
    public class Items_BatchDetails
    {
        public string type { get; set; }
        public decimal? qty { get; set; }
        public decimal? rate { get; set; }
        public string batch_no { get; set; }
        public DateTime? batch_dt { get; set; }
        public decimal? mrp { get; set; }
        public string inv_no { get; set; }
        public DateTime? inv_dt { get; set; }
    }
}
