namespace Business.Entities.Entities
{
    /// <summary>
    /// The single row of table defaults: next voucher numbers, last sale / sale-return bill
    /// numbers, the ledgers used by sales and the print and stock-warning switches.
    /// </summary>
    public class defaults
    {
        public long Id { get; set; }
        public long receiptno { get; set; }
        public long paymentno { get; set; }
        public long adjno { get; set; }
        public long salesbill_no { get; set; }
        public long creditbill_no { get; set; }
        public long? cashaccount_head { get; set; }
        public long? roundamt_head { get; set; }
        public long? addother_head { get; set; }
        public long? bank_chrg_head { get; set; }
        public long? creditcard_head { get; set; }
        public bool? barcode_enabled { get; set; }
        public bool? show_stock_warning { get; set; }
        public bool? salesbillprint { get; set; }
        public bool? billprintpreview { get; set; }
        public bool? vraprintpreview { get; set; }
        public string bill_printer_name { get; set; }
        public int netamontdecimalround { get; set; }
    }
}
