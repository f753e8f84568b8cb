using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// The customer's name and address as printed on one bill, table Sales_address.
    /// </summary>
    public class Sales_address
    {
        public long Id { get; set; }
        public long bill_no { get; set; }
        public DateTime bill_dt { get; set; }
        public string type { get; set; }
        public long Head_Id { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string phone { get; set; }
        public string Email { get; set; }
    }
}
