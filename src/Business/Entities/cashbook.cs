using System;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A row of table cashbook (receipt R, payment P, journal J, and the cheque / card parts of
    /// sales S and returns C), also the row of every ledger extract. The members marked NotMapped
    /// are worked out by the program (running balance, ledger and group names, labels).
    /// </summary>
    public class cashbook
    {
        public ulong Id { get; set; }
        public DateTime? date { get; set; }
        public string particular { get; set; }
        public decimal? credit { get; set; }
        public decimal? debit { get; set; }
        public long Head_Id { get; set; }
        public string vrano { get; set; }
        public string vratype { get; set; }
        public long? modifiedBy { get; set; }
        public DateTime? modifiedOn { get; set; }

        [NotMapped]
        public decimal? balance { get; set; }
        [NotMapped]
        public string type { get; set; }
        [NotMapped]
        public string Head { get; set; }
        [NotMapped]
        public long? Group_Id { get; set; }
        [NotMapped]
        public string Group_Name { get; set; }
        [NotMapped]
        public string transactionType { get; set; }
    }
}
