#pragma warning disable 1591

namespace LocalResources {
    // Neutral (English) strings of LocalResources.LabelResources; the resx is embedded as "LocalResources.LabelResources.resources".
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LabelResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LabelResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LocalResources.LabelResources", typeof(LabelResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Barcode => ResourceManager.GetString("Barcode", resourceCulture);
        
        public static string Bill_no => ResourceManager.GetString("Bill_no", resourceCulture);
        
        public static string Customer_Details => ResourceManager.GetString("Customer_Details", resourceCulture);
        
        public static string Customers => ResourceManager.GetString("Customers", resourceCulture);
        
        public static string Details => ResourceManager.GetString("Details", resourceCulture);
        
        public static string From => ResourceManager.GetString("From", resourceCulture);
        
        public static string Journal => ResourceManager.GetString("Journal", resourceCulture);
        
        public static string Last_saved_bill_number => ResourceManager.GetString("Last_saved_bill_number", resourceCulture);
        
        public static string Manage_Stock_Is_Not_Required => ResourceManager.GetString("Manage_Stock_Is_Not_Required", resourceCulture);
        
        public static string Manage_Stock_by_Batch => ResourceManager.GetString("Manage_Stock_by_Batch", resourceCulture);
        
        public static string Manage_Stock_by_Quantity => ResourceManager.GetString("Manage_Stock_by_Quantity", resourceCulture);
        
        public static string OB => ResourceManager.GetString("OB", resourceCulture);
        
        public static string Opening_Balance => ResourceManager.GetString("Opening_Balance", resourceCulture);
        
        public static string Payment => ResourceManager.GetString("Payment", resourceCulture);
        
        public static string Purchase => ResourceManager.GetString("Purchase", resourceCulture);
        
        public static string Purchase_Return => ResourceManager.GetString("Purchase_Return", resourceCulture);
        
        public static string Qty => ResourceManager.GetString("Qty", resourceCulture);
        
        public static string Re_Order_level => ResourceManager.GetString("Re_Order_level", resourceCulture);
        
        public static string Receipt => ResourceManager.GetString("Receipt", resourceCulture);
        
        public static string RoleAdministrator => ResourceManager.GetString("RoleAdministrator", resourceCulture);
        
        public static string RoleContributor => ResourceManager.GetString("RoleContributor", resourceCulture);
        
        public static string RoleMasterEntryContributor => ResourceManager.GetString("RoleMasterEntryContributor", resourceCulture);
        
        public static string RoleMasterEntryView => ResourceManager.GetString("RoleMasterEntryView", resourceCulture);
        
        public static string RolePurchaseContributor => ResourceManager.GetString("RolePurchaseContributor", resourceCulture);
        
        public static string RolePurchaseView => ResourceManager.GetString("RolePurchaseView", resourceCulture);
        
        public static string RoleReportsView => ResourceManager.GetString("RoleReportsView", resourceCulture);
        
        public static string RoleSalesAddNewUser => ResourceManager.GetString("RoleSalesAddNewUser", resourceCulture);
        
        public static string RoleSalesContributor => ResourceManager.GetString("RoleSalesContributor", resourceCulture);
        
        public static string RoleSalesView => ResourceManager.GetString("RoleSalesView", resourceCulture);
        
        public static string RoleViewer => ResourceManager.GetString("RoleViewer", resourceCulture);
        
        public static string RoleVoucherContributor => ResourceManager.GetString("RoleVoucherContributor", resourceCulture);
        
        public static string RoleVoucherView => ResourceManager.GetString("RoleVoucherView", resourceCulture);
        
        public static string Sales => ResourceManager.GetString("Sales", resourceCulture);
        
        public static string Sales_Bill_No => ResourceManager.GetString("Sales_Bill_No", resourceCulture);
        
        public static string Sales_Return => ResourceManager.GetString("Sales_Return", resourceCulture);
        
        public static string Sales_Return_Transaction => ResourceManager.GetString("Sales_Return_Transaction", resourceCulture);
        
        public static string Sales_Transaction => ResourceManager.GetString("Sales_Transaction", resourceCulture);
        
        public static string StatusBarDescriptionStartNewFinancialYear => ResourceManager.GetString("StatusBarDescriptionStartNewFinancialYear", resourceCulture);
        
        public static string Supplier_Details => ResourceManager.GetString("Supplier_Details", resourceCulture);
        
        public static string Suppliers => ResourceManager.GetString("Suppliers", resourceCulture);
        
        public static string To => ResourceManager.GetString("To", resourceCulture);
        
        public static string Total_Available_Stock => ResourceManager.GetString("Total_Available_Stock", resourceCulture);
        
        public static string Total_Items => ResourceManager.GetString("Total_Items", resourceCulture);
        
        public static string Total_Qty => ResourceManager.GetString("Total_Qty", resourceCulture);
        
        public static string User => ResourceManager.GetString("User", resourceCulture);
    }
}
#pragma warning restore 1591
