namespace MeterFramework.SellaLio.Properties
{
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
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
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MeterFramework.SellaLio.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Channel {0}.
        /// </summary>
        internal static string CoreADCBase_InitSynchSettings_Ch {
            get {
                return ResourceManager.GetString("CoreADCBase_InitSynchSettings_Ch", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на External.
        /// </summary>
        internal static string Device_SynchSource_Ext {
            get {
                return ResourceManager.GetString("Device_SynchSource_Ext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Meter_24px {
            get {
                object obj = ResourceManager.GetObject("Meter_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RootPage.
        /// </summary>
        internal static string RootPage {
            get {
                return ResourceManager.GetString("RootPage", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на ADC.
        /// </summary>
        internal static string Str_ADC {
            get {
                return ResourceManager.GetString("Str_ADC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Channel.
        /// </summary>
        internal static string Str_Channel {
            get {
                return ResourceManager.GetString("Str_Channel", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Vrms.
        /// </summary>
        internal static string Units_V {
            get {
                return ResourceManager.GetString("Units_V", resourceCulture);
            }
        }
    }
}
