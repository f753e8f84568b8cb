namespace Business.Entities.Entities
{
    /// <summary>
    /// A unit of table unit_type and the number of decimals its quantities take.
    /// </summary>
    public class unit_type
    {
        public long Id { get; set; }
        public string type { get; set; }
        public int decimal_part { get; set; }
    }
}
