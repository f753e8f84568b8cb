using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// An entry of data\RecentCompannies.xml (XmlSerializer): a company file that was opened.
    /// </summary>
    public class RecentCompannies
    {
        public string CompanyName { get; set; }
        public string Path { get; set; }
        public bool IsDefaultCompany { get; set; }
        public DateTime LastAccessed { get; set; }
        public string FinancialYear { get; set; }
    }
}
