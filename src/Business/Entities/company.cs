using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// The single row of table company: name and contact, start of the financial year (Period),
    /// last entry date, start-up/hidden flags and the registration code (company_meta).
    /// </summary>
    public class company
    {
        public long Id { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public DateTime Period { get; set; }
        public DateTime? last_date_of_entry { get; set; }
        public bool? IsStartupCompany { get; set; }
        public bool? hide_Company { get; set; }
        public string company_meta { get; set; }
    }
}
