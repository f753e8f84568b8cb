#pragma warning disable 1591

namespace LocalResources {
    // Neutral (English) strings of LocalResources.TitleResources; the resx is embedded as "LocalResources.TitleResources.resources".
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TitleResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TitleResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LocalResources.TitleResources", typeof(TitleResources).Assembly);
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
        
        public static string Customers_Detail => ResourceManager.GetString("Customers_Detail", resourceCulture);
        
        public static string Journal => ResourceManager.GetString("Journal", resourceCulture);
        
        public static string Payment => ResourceManager.GetString("Payment", resourceCulture);
        
        public static string Receipt => ResourceManager.GetString("Receipt", resourceCulture);
        
        public static string Select_Batch_from => ResourceManager.GetString("Select_Batch_from", resourceCulture);
        
        public static string Suppliers_Detail => ResourceManager.GetString("Suppliers_Detail", resourceCulture);
    }
}
#pragma warning restore 1591
