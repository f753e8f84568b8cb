using System;
using System.ComponentModel;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A ledger of table Heads (suppliers, customers, cash, bank, sales, purchase, tax ...).
    /// Group_Id is the Heads_groups id. IsSelected is the tick of the ledger picker and raises
    /// PropertyChanged, which GLedgerSelect listens to.
    /// </summary>
    [Serializable]
    public class Heads : INotifyPropertyChanged
    {
        private bool _IsSelected;

        public long Id { get; set; }
        public string head { get; set; }
        public string name { get; set; }
        public long? Group_Id { get; set; }
        public long? COA_Type { get; set; }
        public bool? interstate_party { get; set; }
        public decimal? ob { get; set; }
        public string obtype { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string phone { get; set; }
        public string Email { get; set; }
        public long? modifiedBy { get; set; }
        public DateTime? modifiedOn { get; set; }

        [NotMapped]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
