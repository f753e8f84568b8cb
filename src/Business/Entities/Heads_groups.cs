using System.ComponentModel;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// An account group of table Heads_groups. IsSelected is the tick of the group picker and
    /// raises PropertyChanged, which GLedgerSelect listens to.
    /// </summary>
    public class Heads_groups : INotifyPropertyChanged
    {
        private bool _IsSelected;

        public long Id { get; set; }
        public string Group_Name { get; set; }

        [NotMapped]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
