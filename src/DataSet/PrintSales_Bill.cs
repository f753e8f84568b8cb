/*
 * Carries one printed line of a sales bill to the report: the line's item, unit, batch, quantity,
 * rate, discount and tax, followed by the bill's totals, payments and customer, which are copied
 * onto every line so the report can show them from any row.
 */
using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A line of the printed sales bill (dataset dsSalesBill of rptSalesBill.rdlc), with the bill
    /// totals and customer repeated on every line.
    /// </summary>
    public class PrintSales_Bill
    {
        /// <summary>
        /// billno and type together name the bill, as on Sales_header, where type is S for a sale
        /// or C for a return.
        /// </summary>
        public long billno { get; set; }
        public DateTime billdt { get; set; }
        public string type { get; set; }
        public string item_name { get; set; }
        public string alias { get; set; }
        public string unit_type { get; set; }
        public float? unit_decimalpart { get; set; }
        public string batch_no { get; set; }
        public DateTime? batch_date { get; set; }
        public decimal? mrp { get; set; }
        /// <summary>
        /// qty, rate and amount are not nullable, so a line that never set them reaches the report
        /// as zero rather than blank.
        /// </summary>
        public decimal qty { get; set; }
        public decimal rate { get; set; }
        public decimal? discount { get; set; }
        public decimal amount { get; set; }
        public decimal? vat { get; set; }
        public decimal? vat_per { get; set; }
        public decimal? net_amount { get; set; }
        public decimal? cash_amt { get; set; }
        public decimal? cheque_amt { get; set; }
        public decimal? creditcard_amt { get; set; }
        public decimal? round_amt { get; set; }
        public decimal? other_charge { get; set; }
        public string inwords { get; set; }
        public string cust_name { get; set; }
        public string cust_add1 { get; set; }
        public string cust_add2 { get; set; }
        public string cust_add3 { get; set; }
    }
}
