using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A quick-link button of the sales page, table Sales_QuickLink: the item, its image file and
    /// caption. Item_Name comes from the join with Items.
    /// </summary>
    public class sales_quicklink
    {
        public long Id { get; set; }
        public long Item_Id { get; set; }
        public string src { get; set; }
        public string text { get; set; }

        [NotMapped]
        public string Item_Name { get; set; }
    }
}
