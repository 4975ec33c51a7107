namespace Multimeter.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Multimeter.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to Ошибка.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Не удалось создать новое измерение..
        /// </summary>
        internal static string MainForm_MsgBox_CreateNewMeasFailed {
            get {
                return ResourceManager.GetString("MainForm_MsgBox_CreateNewMeasFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Не удалось открыть шаблон..
        /// </summary>
        internal static string MainForm_MsgBox_OpenSettingsFailed {
            get {
                return ResourceManager.GetString("MainForm_MsgBox_OpenSettingsFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Не удалось сохранить шаблон..
        /// </summary>
        internal static string MainForm_MsgBox_SaveSettingsFailed {
            get {
                return ResourceManager.GetString("MainForm_MsgBox_SaveSettingsFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Проверьте настройки и повторите попытку. Если ошибка повторяется, обратитесь в службу технической поддержки..
        /// </summary>
        internal static string MainForm_MsgBox_TryGetHelp {
            get {
                return ResourceManager.GetString("MainForm_MsgBox_TryGetHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Мультиметр не подключен.
        /// </summary>
        internal static string MainForm_MultimeterIsNotConnected {
            get {
                return ResourceManager.GetString("MainForm_MultimeterIsNotConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Шаблоны мультиметра (*.mms)|*.mms|Все файлы (*.*)|*.*.
        /// </summary>
        internal static string MainForm_OpenDlg_Filter {
            get {
                return ResourceManager.GetString("MainForm_OpenDlg_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Открыть шаблон.
        /// </summary>
        internal static string MainForm_OpenDlg_Title {
            get {
                return ResourceManager.GetString("MainForm_OpenDlg_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Шаблон.
        /// </summary>
        internal static string MainForm_SaveDlg_DefFileName {
            get {
                return ResourceManager.GetString("MainForm_SaveDlg_DefFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Сохранить шаблон.
        /// </summary>
        internal static string MainForm_SaveDlg_Title {
            get {
                return ResourceManager.GetString("MainForm_SaveDlg_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Новое измерение.
        /// </summary>
        internal static string NewMeasurement {
            get {
                return ResourceManager.GetString("NewMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to № .
        /// </summary>
        internal static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to А.
        /// </summary>
        internal static string Units_A {
            get {
                return ResourceManager.GetString("Units_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to мА.
        /// </summary>
        internal static string Units_mA {
            get {
                return ResourceManager.GetString("Units_mA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to В.
        /// </summary>
        internal static string Units_V {
            get {
                return ResourceManager.GetString("Units_V", resourceCulture);
            }
        }
    }
}
