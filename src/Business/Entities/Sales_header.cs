using System;
using System.Collections.Generic;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A sale (type S) or sale return (type C) bill, table Sales_header. Sales_Address,
    /// Sales_invoice and User are filled by the sales search.
    /// </summary>
    public class Sales_header
    {
        public long Id { get; set; }
        public long bill_no { get; set; }
        public DateTime bill_dt { get; set; }
        public string ref_no { get; set; }
        public long Head_Id { get; set; }
        public decimal? cheque_amt { get; set; }
        public decimal? cash_amt { get; set; }
        public decimal? bank_other_amt { get; set; }
        public decimal? creditcard_amt { get; set; }
        public decimal? rounded_amt { get; set; }
        public decimal? net_amount { get; set; }
        public string type { get; set; }
        public long? modifiedBy { get; set; }
        public DateTime? modifiedOn { get; set; }

        [NotMapped]
        public Sales_address Sales_Address { get; set; }
        [NotMapped]
        public List<Sales_invoice> Sales_invoice { get; set; }
        [NotMapped]
        public Users User { get; set; }
    }
}
