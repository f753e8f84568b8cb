#pragma warning disable 1591

namespace LocalResources {
    // Neutral (English) strings of LocalResources.MessageResources; the resx is embedded as "LocalResources.MessageResources.resources".
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MessageResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MessageResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LocalResources.MessageResources", typeof(MessageResources).Assembly);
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
        
        public static string Access_denied => ResourceManager.GetString("Access_denied", resourceCulture);
        
        public static string Account_exist_in_general_transaction => ResourceManager.GetString("Account_exist_in_general_transaction", resourceCulture);
        
        public static string Account_exist_in_purchase_transaction => ResourceManager.GetString("Account_exist_in_purchase_transaction", resourceCulture);
        
        public static string Account_exist_in_sales_transaction => ResourceManager.GetString("Account_exist_in_sales_transaction", resourceCulture);
        
        public static string Added_Sucessfully => ResourceManager.GetString("Added_Sucessfully", resourceCulture);
        
        public static string Admin_user_cannot_be_deleted => ResourceManager.GetString("Admin_user_cannot_be_deleted", resourceCulture);
        
        public static string Admin_user_cannot_be_modified => ResourceManager.GetString("Admin_user_cannot_be_modified", resourceCulture);
        
        public static string Alias_already_exist => ResourceManager.GetString("Alias_already_exist", resourceCulture);
        
        public static string Amount_can_not_be_blank => ResourceManager.GetString("Amount_can_not_be_blank", resourceCulture);
        
        public static string Batch_No_Barcode_does_not_exist => ResourceManager.GetString("Batch_No_Barcode_does_not_exist", resourceCulture);
        
        public static string Batch_No_Not_found_in_Purchase_Ledger => ResourceManager.GetString("Batch_No_Not_found_in_Purchase_Ledger", resourceCulture);
        
        public static string Batch_No_found_in_Purchase_Ledger => ResourceManager.GetString("Batch_No_found_in_Purchase_Ledger", resourceCulture);
        
        public static string Batch_number_not_selected_or_entered => ResourceManager.GetString("Batch_number_not_selected_or_entered", resourceCulture);
        
        public static string Can_not_be_deleted => ResourceManager.GetString("Can_not_be_deleted", resourceCulture);
        
        public static string Deleted_Sucessfully => ResourceManager.GetString("Deleted_Sucessfully", resourceCulture);
        
        public static string Do_not_enter_special_charector => ResourceManager.GetString("Do_not_enter_special_charector", resourceCulture);
        
        public static string Do_you_want_to_Continue => ResourceManager.GetString("Do_you_want_to_Continue", resourceCulture);
        
        public static string Do_you_want_to_Create_the_Group => ResourceManager.GetString("Do_you_want_to_Create_the_Group", resourceCulture);
        
        public static string Do_you_want_to_Create_the_Material => ResourceManager.GetString("Do_you_want_to_Create_the_Material", resourceCulture);
        
        public static string Do_you_want_to_Create_the_Unit => ResourceManager.GetString("Do_you_want_to_Create_the_Unit", resourceCulture);
        
        public static string Do_you_want_to_Delete => ResourceManager.GetString("Do_you_want_to_Delete", resourceCulture);
        
        public static string Do_you_want_to_Save => ResourceManager.GetString("Do_you_want_to_Save", resourceCulture);
        
        public static string Do_you_want_to_Update => ResourceManager.GetString("Do_you_want_to_Update", resourceCulture);
        
        public static string Do_you_want_to_Update_the_Group => ResourceManager.GetString("Do_you_want_to_Update_the_Group", resourceCulture);
        
        public static string Do_you_want_to_Update_the_Unit => ResourceManager.GetString("Do_you_want_to_Update_the_Unit", resourceCulture);
        
        public static string Do_you_want_to_Update_the_material => ResourceManager.GetString("Do_you_want_to_Update_the_material", resourceCulture);
        
        public static string Do_you_want_to_create_new_company => ResourceManager.GetString("Do_you_want_to_create_new_company", resourceCulture);
        
        public static string Do_you_want_to_create_new_financial_year => ResourceManager.GetString("Do_you_want_to_create_new_financial_year", resourceCulture);
        
        public static string Do_you_want_to_delete_Quicklink => ResourceManager.GetString("Do_you_want_to_delete_Quicklink", resourceCulture);
        
        public static string Do_you_want_to_delete_the_Group => ResourceManager.GetString("Do_you_want_to_delete_the_Group", resourceCulture);
        
        public static string Do_you_want_to_delete_the_Unit => ResourceManager.GetString("Do_you_want_to_delete_the_Unit", resourceCulture);
        
        public static string Do_you_want_to_delete_the_material => ResourceManager.GetString("Do_you_want_to_delete_the_material", resourceCulture);
        
        public static string Do_you_want_to_refresh_the_screen => ResourceManager.GetString("Do_you_want_to_refresh_the_screen", resourceCulture);
        
        public static string Do_you_want_to_save_Quicklink => ResourceManager.GetString("Do_you_want_to_save_Quicklink", resourceCulture);
        
        public static string Do_you_want_to_update_the_OB_with_previous_year_CB => ResourceManager.GetString("Do_you_want_to_update_the_OB_with_previous_year_CB", resourceCulture);
        
        public static string Enter_Inventoryplus_file_name => ResourceManager.GetString("Enter_Inventoryplus_file_name", resourceCulture);
        
        public static string Enter_Valid_Journal_Detail_to_Save => ResourceManager.GetString("Enter_Valid_Journal_Detail_to_Save", resourceCulture);
        
        public static string Enter_Valid_Voucher_Details_to_Save => ResourceManager.GetString("Enter_Valid_Voucher_Details_to_Save", resourceCulture);
        
        public static string Enter_Valid_batch_number => ResourceManager.GetString("Enter_Valid_batch_number", resourceCulture);
        
        public static string Enter_valid_item_details => ResourceManager.GetString("Enter_valid_item_details", resourceCulture);
        
        public static string File_Exist => ResourceManager.GetString("File_Exist", resourceCulture);
        
        public static string Group_Exist_in_material => ResourceManager.GetString("Group_Exist_in_material", resourceCulture);
        
        public static string Group_already_exist => ResourceManager.GetString("Group_already_exist", resourceCulture);
        
        public static string InvalidRegistrationCode => ResourceManager.GetString("InvalidRegistrationCode", resourceCulture);
        
        public static string Invalid_old_password => ResourceManager.GetString("Invalid_old_password", resourceCulture);
        
        public static string InventoryPlus_initiation_file_does_not_exist_contact_vendor => ResourceManager.GetString("InventoryPlus_initiation_file_does_not_exist_contact_vendor", resourceCulture);
        
        public static string Item_Name_can_not_be_blank => ResourceManager.GetString("Item_Name_can_not_be_blank", resourceCulture);
        
        public static string Journal_Entry_Not_Tallyed => ResourceManager.GetString("Journal_Entry_Not_Tallyed", resourceCulture);
        
        public static string MRP_should_be_greater_then_zero => ResourceManager.GetString("MRP_should_be_greater_then_zero", resourceCulture);
        
        public static string Material_already_exist => ResourceManager.GetString("Material_already_exist", resourceCulture);
        
        public static string Material_exists_in_purchase_ledger => ResourceManager.GetString("Material_exists_in_purchase_ledger", resourceCulture);
        
        public static string Material_exists_in_sales_ledger => ResourceManager.GetString("Material_exists_in_sales_ledger", resourceCulture);
        
        public static string Message => ResourceManager.GetString("Message", resourceCulture);
        
        public static string Name_Already_Exists => ResourceManager.GetString("Name_Already_Exists", resourceCulture);
        
        public static string Name_Cannot_Be_Blank => ResourceManager.GetString("Name_Cannot_Be_Blank", resourceCulture);
        
        public static string NotSaved => ResourceManager.GetString("NotSaved", resourceCulture);
        
        public static string Nothing_to_Save => ResourceManager.GetString("Nothing_to_Save", resourceCulture);
        
        public static string Password_changed_sucessfully => ResourceManager.GetString("Password_changed_sucessfully", resourceCulture);
        
        public static string Quantity_can_not_be_blank => ResourceManager.GetString("Quantity_can_not_be_blank", resourceCulture);
        
        public static string Rate_can_not_be_blank => ResourceManager.GetString("Rate_can_not_be_blank", resourceCulture);
        
        public static string Refresh_Screen => ResourceManager.GetString("Refresh_Screen", resourceCulture);
        
        public static string Registered_successfully => ResourceManager.GetString("Registered_successfully", resourceCulture);
        
        public static string Saved => ResourceManager.GetString("Saved", resourceCulture);
        
        public static string Select_criteria_to_filter => ResourceManager.GetString("Select_criteria_to_filter", resourceCulture);
        
        public static string Selected_company_doest_not_exist => ResourceManager.GetString("Selected_company_doest_not_exist", resourceCulture);
        
        public static string Selling_rate_should_be_greater_then_zero => ResourceManager.GetString("Selling_rate_should_be_greater_then_zero", resourceCulture);
        
        public static string Special_ledger_cannot_be_deleted => ResourceManager.GetString("Special_ledger_cannot_be_deleted", resourceCulture);
        
        public static string Stock_is_NILL => ResourceManager.GetString("Stock_is_NILL", resourceCulture);
        
        public static string Stock_is_less_than_Re_Order_Level => ResourceManager.GetString("Stock_is_less_than_Re_Order_Level", resourceCulture);
        
        public static string TrialPeriodExpired => ResourceManager.GetString("TrialPeriodExpired", resourceCulture);
        
        public static string Unit_already_exist => ResourceManager.GetString("Unit_already_exist", resourceCulture);
        
        public static string Updated_Sucessfully => ResourceManager.GetString("Updated_Sucessfully", resourceCulture);
        
        public static string User_access_Denied => ResourceManager.GetString("User_access_Denied", resourceCulture);
        
        public static string User_does_not_have_privilege_to_modify_transaction => ResourceManager.GetString("User_does_not_have_privilege_to_modify_transaction", resourceCulture);
        
        public static string User_name_already_exist => ResourceManager.GetString("User_name_already_exist", resourceCulture);
        
        public static string Warning => ResourceManager.GetString("Warning", resourceCulture);
        
        public static string new_password_and_confirm_password_do_not_match => ResourceManager.GetString("new_password_and_confirm_password_do_not_match", resourceCulture);
        
        public static string old_password_and_new_password_cannot_be_same => ResourceManager.GetString("old_password_and_new_password_cannot_be_same", resourceCulture);
        
        public static string sale_entry_not_saved_Do_you_want_to_close_the_window => ResourceManager.GetString("sale_entry_not_saved_Do_you_want_to_close_the_window", resourceCulture);
        
        public static string select_the_Customer_for_credit_transaction => ResourceManager.GetString("select_the_Customer_for_credit_transaction", resourceCulture);
    }
}
#pragma warning restore 1591
