using System;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// An item of table Items; gpname is the name of its Item_groups row and unit the type of its
    /// unit_type row. qty (stock in hand or opening stock on the item form) and stock_type (copied
    /// from the group) are set by the program.
    /// </summary>
    public class Items
    {
        public long Id { get; set; }
        public string name { get; set; }
        public string alias { get; set; }
        public string barcode { get; set; }
        public string gpname { get; set; }
        public string unit { get; set; }
        public decimal? purchase_unit { get; set; }
        public decimal? selling_rate { get; set; }
        public decimal? mrp { get; set; }
        public decimal? vat { get; set; }
        public long? vat_head_Id { get; set; }
        public decimal? discount { get; set; }
        public decimal? mrp_discount { get; set; }
        public decimal? reorder_level { get; set; }
        public string rack_no { get; set; }
        public long? modifiedBy { get; set; }
        public DateTime? modifiedOn { get; set; }

        [NotMapped]
        public decimal? qty { get; set; }
        [NotMapped]
        public int stock_type { get; set; }
    }
}
