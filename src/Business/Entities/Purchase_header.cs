using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A purchase (type P) or purchase return (type R) bill of a supplier, table Purchase_header.
    /// </summary>
    public class Purchase_header
    {
        public long Id { get; set; }
        public long Head_Id { get; set; }
        public string bill_no { get; set; }
        public DateTime bill_dt { get; set; }
        public string type { get; set; }
        public string particular { get; set; }
        public decimal? net_amount { get; set; }
        public decimal? cash { get; set; }
        public long? modifiedBy { get; set; }
        public DateTime? modifiedOn { get; set; }
    }
}
