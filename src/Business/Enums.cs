namespace Business.Entities
{
    /// <summary>
    /// Named by the alias PaymentModes in GeneralLedgerViewModel; no member is used.
    /// </summary>
    public enum PaymentModes
    {
    }
}

namespace Business.Entities.Enums
{
    /// <summary>
    /// Stock keeping of an item group, compared with Item_groups.stock_type (2 = by batch).
    /// </summary>
    public enum StockMethod
    {
        WeightedAverageBatchwise = 2
    }
}

// Namespaces that files of src import but take no type from.
namespace Business.Entities.Repository { }
namespace Business.Entities.ViewModel { }
namespace Business.Entities.SearchCriteria { }
namespace Business.Entities.Entities.Views { }
namespace Business.Repository.Repositories { }
namespace InventoryPlus.Model { }
namespace InventoryPlus.DataModel { }
