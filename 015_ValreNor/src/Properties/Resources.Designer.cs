namespace ValreNor.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValreNor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to п.
        /// </summary>
        internal static string NumPrefix_p {
            get {
                return ResourceManager.GetString("NumPrefix_p", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to н.
        /// </summary>
        internal static string NumPrefix_n {
            get {
                return ResourceManager.GetString("NumPrefix_n", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to мк.
        /// </summary>
        internal static string NumPrefix_u {
            get {
                return ResourceManager.GetString("NumPrefix_u", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to м.
        /// </summary>
        internal static string NumPrefix_m {
            get {
                return ResourceManager.GetString("NumPrefix_m", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to к.
        /// </summary>
        internal static string NumPrefix_k {
            get {
                return ResourceManager.GetString("NumPrefix_k", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to М.
        /// </summary>
        internal static string NumPrefix_Mega {
            get {
                return ResourceManager.GetString("NumPrefix_Mega", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Г.
        /// </summary>
        internal static string NumPrefix_G {
            get {
                return ResourceManager.GetString("NumPrefix_G", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Т.
        /// </summary>
        internal static string NumPrefix_T {
            get {
                return ResourceManager.GetString("NumPrefix_T", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка.
        /// </summary>
        internal static string STR_Error {
            get {
                return ResourceManager.GetString("STR_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Внутренняя ошибка.
        /// </summary>
        internal static string STR_InnerError {
            get {
                return ResourceManager.GetString("STR_InnerError", resourceCulture);
            }
        }
    }
}
