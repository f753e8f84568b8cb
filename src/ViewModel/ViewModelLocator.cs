/*
 * Exposes view models to XAML bindings through MvvmLight's SimpleIoc container. The constructor
 * makes SimpleIoc the provider behind CommonServiceLocator and registers each view model type.
 * Each property then resolves its type through ServiceLocator.Current, so repeated reads return
 * the container's cached instance. Cleanup drops the registrations and adds them back, so the next
 * reads build fresh instances.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
namespace InventoryPlus.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // The provider must be set before any property reads ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            RegisterVM();
        }

        public MainViewModel Main
        {
            get
            {
                // The first read builds MainViewModel, whose constructor loads the recent list and
                // languages.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public PurchaseViewModel Purchase
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PurchaseViewModel>();
            }
        }
        public SalesViewModel Sales
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SalesViewModel>();
            }
        }
        public VoucherViewModel Voucher
        {
            get
            {
                return ServiceLocator.Current.GetInstance<VoucherViewModel>();
            }
        }
        public ItemDetailsViewModel ItemsDetails
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ItemDetailsViewModel>();
            }
        }
        public ItemsGroupsViewModel ItemsGroupsUnits
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ItemsGroupsViewModel>();
            }
        }
        public TradersViewModel Traders
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TradersViewModel>();
            }
        }

        public UsersViewModel Users
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UsersViewModel>();
            }
        }
        public SalesQuickLinkModel SalesQuickLink
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SalesQuickLinkModel>();
            }
        }
        public SettingsViewModel Settings
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SettingsViewModel>();
            }
        }

        public StockbookViewModel Stockbook
        {
            get
            {
                return ServiceLocator.Current.GetInstance<StockbookViewModel>();
            }
        }

        public GeneralLedgerViewModel GeneralLedger
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GeneralLedgerViewModel>();
            }
        }

        public AccountInfoViewModel AccountInfo {
            get {
                return ServiceLocator.Current.GetInstance<AccountInfoViewModel>();
            }
        }


        /// <summary>
        /// Unregister runs first so the cached instances are dropped. RegisterVM then makes all
        /// thirteen types resolvable again, with new instances created on next use.
        /// </summary>
        public static void Cleanup()
        {
            UnRegisterVM();
            RegisterVM();
        }

        /// <summary>
        /// Only types are registered here, and instances are created when first requested. A new
        /// view model needs a line here, a matching line in UnRegisterVM and a property above.
        /// </summary>
        public static void RegisterVM()
        {
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<PurchaseViewModel>();
            SimpleIoc.Default.Register<SalesViewModel>();
            SimpleIoc.Default.Register<VoucherViewModel>();
            SimpleIoc.Default.Register<ItemDetailsViewModel>();
            SimpleIoc.Default.Register<ItemsGroupsViewModel>();
            SimpleIoc.Default.Register<TradersViewModel>();
            SimpleIoc.Default.Register<UsersViewModel>();
            SimpleIoc.Default.Register<SalesQuickLinkModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<StockbookViewModel>();
            SimpleIoc.Default.Register<GeneralLedgerViewModel>();
            SimpleIoc.Default.Register<AccountInfoViewModel>();
        }

        /// <summary>
        /// Removes each registration along with any instance the container has cached for it.
        /// </summary>
        public static void UnRegisterVM()
        {
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Unregister<PurchaseViewModel>();
            SimpleIoc.Default.Unregister<SalesViewModel>();
            SimpleIoc.Default.Unregister<VoucherViewModel>();
            SimpleIoc.Default.Unregister<ItemDetailsViewModel>();
            SimpleIoc.Default.Unregister<ItemsGroupsViewModel>();
            SimpleIoc.Default.Unregister<TradersViewModel>();
            SimpleIoc.Default.Unregister<UsersViewModel>();
            SimpleIoc.Default.Unregister<SalesQuickLinkModel>();
            SimpleIoc.Default.Unregister<SettingsViewModel>();
            SimpleIoc.Default.Unregister<StockbookViewModel>();
            SimpleIoc.Default.Unregister<GeneralLedgerViewModel>();
            SimpleIoc.Default.Unregister<AccountInfoViewModel>();
        }
    }
}
