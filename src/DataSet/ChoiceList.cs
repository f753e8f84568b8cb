namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A choice of a combo box: value and shown text (stock types of the item groups dialog).
    /// </summary>
    public class ChoiceList
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
