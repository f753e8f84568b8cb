using System;
using System.Collections.Generic;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// Stock movement of an item over a period (opening, purchases, returns, sales, closing), for
    /// the stock book reports (dsItemStockReports); Item_Details lists its stock by batch.
    /// </summary>
    public class Items_StockReports
    {
        public long Id { get; set; }
        public DateTime? fromDate { get; set; }
        public DateTime? toDate { get; set; }
        public string Item { get; set; }
        public string Group { get; set; }
        public decimal? qty_OB { get; set; }
        public decimal? qty_Purchase { get; set; }
        public decimal? qty_PurchaseReturn { get; set; }
        public decimal? qty_Sales { get; set; }
        public decimal? qty_SalesReturn { get; set; }
        public decimal? qty_CB { get; set; }
        public decimal? amount_OB { get; set; }
        public decimal? amount_Purchase { get; set; }
        public decimal? amount_PurchaseReturn { get; set; }
        public decimal? amount_Sales { get; set; }
        public decimal? amount_SalesReturn { get; set; }
        public decimal? amount_CB { get; set; }
        public List<Stock_List> Item_Details { get; set; }
    }
}
