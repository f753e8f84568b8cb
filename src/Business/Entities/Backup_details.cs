using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// The single row of table Backup_details: folder, frequency (0 daily, 1 weekly, 2 every two
    /// weeks), last backup and compaction dates, and the automatic / zipped switches.
    /// </summary>
    public class Backup_details
    {
        public long Id { get; set; }
        public string backupdir { get; set; }
        public float? Frequency { get; set; }
        public DateTime? lst_bkp_date { get; set; }
        public DateTime? lst_compac_date { get; set; }
        public bool? autobackup { get; set; }
        public string backupfile { get; set; }
        public bool? compresebackup { get; set; }
    }
}
