using System;
using System.ComponentModel;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A line of a sale or sale-return bill, table Sales_invoice; batch lines name the purchase
    /// bill of the batch (purchase_no, purchase_dt). The NotMapped members are worked out on the
    /// sales page; discount, totalAmount and vat_amt raise PropertyChanged because the page
    /// recalculates them on a row the grid already shows.
    /// </summary>
    public class Sales_invoice : INotifyPropertyChanged
    {
        private decimal? _discount;
        private decimal? _vat_amt;
        private decimal _totalAmount;

        public long Id { get; set; }
        public long Item_Id { get; set; }
        public long bill_no { get; set; }
        public DateTime? bill_dt { get; set; }
        public decimal? mrp { get; set; }
        public decimal qty { get; set; }
        public decimal rate { get; set; }
        public string type { get; set; }
        public string batch_no { get; set; }
        public DateTime? batch_dt { get; set; }
        public decimal? vat_per { get; set; }
        public decimal? vat_amt
        {
            get { return _vat_amt; }
            set { _vat_amt = value; OnPropertyChanged("vat_amt"); }
        }
        public decimal? discount
        {
            get { return _discount; }
            set { _discount = value; OnPropertyChanged("discount"); }
        }
        public string purchase_no { get; set; }
        public DateTime? purchase_dt { get; set; }

        [NotMapped]
        public string Item_Name { get; set; }
        [NotMapped]
        public decimal totalAmount
        {
            get { return _totalAmount; }
            set { _totalAmount = value; OnPropertyChanged("totalAmount"); }
        }
        [NotMapped]
        public decimal? stock_qty { get; set; }
        [NotMapped]
        public bool IsNewEntry { get; set; }
        [NotMapped]
        public string rack_no { get; set; }
        [NotMapped]
        public decimal? mrp_discount { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
