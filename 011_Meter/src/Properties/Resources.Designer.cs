namespace Meter.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Meter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DefaultTheme {
            get {
                return ResourceManager.GetString("DefaultTheme", resourceCulture);
            }
        }
        
        internal static string FormMain_Meter32 {
            get {
                return ResourceManager.GetString("FormMain_Meter32", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon GraphPanelIcon {
            get {
                object obj = ResourceManager.GetObject("GraphPanelIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon MeasurementPanelIcon {
            get {
                object obj = ResourceManager.GetObject("MeasurementPanelIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap MeterMode_24px {
            get {
                object obj = ResourceManager.GetObject("MeterMode_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B360I {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B360I", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B360S {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B360S", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B380 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B380", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B390 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio1_Add_ADC_B390", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B363 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B363", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B384 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B384", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B386 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B386", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B391 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands__SellaLio2_Add_ADC_B391", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands_AddVirtualDevice {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands_AddVirtualDevice", resourceCulture);
            }
        }
        
        internal static string Osc3Measurement_CreateGuiCommands_SellaLio2_Add_ADC_B362 {
            get {
                return ResourceManager.GetString("Osc3Measurement_CreateGuiCommands_SellaLio2_Add_ADC_B362", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap OscilloscopeMode_24px {
            get {
                object obj = ResourceManager.GetObject("OscilloscopeMode_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PrintTheme {
            get {
                return ResourceManager.GetString("PrintTheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon PropertiesPanelIcon {
            get {
                object obj = ResourceManager.GetObject("PropertiesPanelIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
