using System;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A line of a purchase (P), purchase return (R) or opening stock (O), table Purchase_invoice.
    /// totalAmount and Item_Name come from report queries.
    /// </summary>
    public class Purchase_invoice
    {
        public long Id { get; set; }
        public long Item_Id { get; set; }
        public long Head_Id { get; set; }
        public string bill_no { get; set; }
        public DateTime? bill_dt { get; set; }
        public string type { get; set; }
        public string barcode { get; set; }
        public string batch_no { get; set; }
        public DateTime? batch_dt { get; set; }
        public DateTime? expire_dt { get; set; }
        public decimal? mrp { get; set; }
        public decimal? rate { get; set; }
        public decimal? lc { get; set; }
        public decimal? qty { get; set; }
        public decimal? vat_per { get; set; }
        public decimal? amount { get; set; }
        public decimal? vat_amt { get; set; }

        [NotMapped]
        public decimal? totalAmount { get; set; }
        [NotMapped]
        public string Item_Name { get; set; }
    }
}
