namespace MeterFramework.Gui.Localization {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SellaLioStrResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SellaLioStrResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MeterFramework.Gui.Localization.SellaLioStrResources", typeof(SellaLioStrResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 10 мВ.
        /// </summary>
        public static string EnumB360SSensorType_Range10mV {
            get {
                return ResourceManager.GetString("EnumB360SSensorType_Range10mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 40 мВ.
        /// </summary>
        public static string EnumB360SSensorType_Range40mV {
            get {
                return ResourceManager.GetString("EnumB360SSensorType_Range40mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 10 мВ.
        /// </summary>
        public static string EnumB362SensorType_Range10mV {
            get {
                return ResourceManager.GetString("EnumB362SensorType_Range10mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 15 мВ.
        /// </summary>
        public static string EnumB362SensorType_Range15mV {
            get {
                return ResourceManager.GetString("EnumB362SensorType_Range15mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользовательский .
        /// </summary>
        public static string EnumB362SensorType_User {
            get {
                return ResourceManager.GetString("EnumB362SensorType_User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Встроенный.
        /// </summary>
        public static string EnumB390SensorType_BuildIn {
            get {
                return ResourceManager.GetString("EnumB390SensorType_BuildIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на J (Fe-CuNi).
        /// </summary>
        public static string EnumB390SensorType_Jtype {
            get {
                return ResourceManager.GetString("EnumB390SensorType_Jtype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на K.
        /// </summary>
        public static string EnumB390SensorType_Ktype {
            get {
                return ResourceManager.GetString("EnumB390SensorType_Ktype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PT100.
        /// </summary>
        public static string EnumB390SensorType_PT100 {
            get {
                return ResourceManager.GetString("EnumB390SensorType_PT100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на .
        /// </summary>
        public static string GuiADCBaseChannel_Sensor_Description {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_Sensor_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измерительный преобразователь.
        /// </summary>
        public static string GuiADCBaseChannel_Sensor_Name {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_Sensor_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на НУЛЕВОЙ ГЕЙН пользовательского измерительного преобразователя.
        ///В(Вольт) = (значение с АЦП + значение якоря) * значение гейна.
        ///(Джоуль) = (значение с АЦП + значение якоря) * значение гейна..
        /// </summary>
        public static string GuiADCBaseChannel_UserSensorGain0_Description {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_UserSensorGain0_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нулевой гейн.
        /// </summary>
        public static string GuiADCBaseChannel_UserSensorGain0_Name {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_UserSensorGain0_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ПЕРВЫЙ ГЕЙН пользовательского измерительного преобразователя..
        /// </summary>
        public static string GuiADCBaseChannel_UserSensorGain1_Description {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_UserSensorGain1_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первый гейн.
        /// </summary>
        public static string GuiADCBaseChannel_UserSensorGain1_Name {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_UserSensorGain1_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ОФФСЕТ пользовательского измерительного преобразователя.
        ///В(Вольт) = (значение с АЦП + значение якоря) * значение гейна.
        ///(Джоуль) = (значение с АЦП + значение якоря) * значение гейна..
        /// </summary>
        public static string GuiADCBaseChannel_UserSensorOffset_Description {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_UserSensorOffset_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оффсет.
        /// </summary>
        public static string GuiADCBaseChannel_UserSensorOffset_Name {
            get {
                return ResourceManager.GetString("GuiADCBaseChannel_UserSensorOffset_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на КОЭФФИЦИЕНТ ДЕЛЕНИЯ ИМПУЛЬСОВ ДАТЧИКА ПЕРЕМЕЩЕНИЯ (КPS) ИЛИ ОДНОВРЕМЕННО ПЕРВЫЙ КОЭФФИЦИЕНТ ДЕЛЕНИЯ ИМПУЛЬСОВ ДАТЧИКА ПЕРЕМЕЩЕНИЯ (KPS1).
        ///n-ое количество пришествий n-ого кода вычисляется следующим образом:
        ///1)	В случае, когда KPS действует отдельно: Kolvo_Np=INT(Kolvo/KPS);
        ///2)	В случае, когда KPS, KPS1 работают одновременно: Kolvo_Np за отрезок времени While (n&lt;=Integer.Max) будет количеством таких циклов что: (n*KPS1)&lt;=N&lt;((n+1)*KPS1); где N – очередной код полуфазовых п [остальное обрезано]&quot;;.
        /// </summary>
        public static string GuiB362PosChannel_EncoderTickFactor_Description {
            get {
                return ResourceManager.GetString("GuiB362PosChannel_EncoderTickFactor_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первый коэфф. деления импульсов (KPS1).
        /// </summary>
        public static string GuiB362PosChannel_EncoderTickFactor_Name {
            get {
                return ResourceManager.GetString("GuiB362PosChannel_EncoderTickFactor_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешить/Запретить обслуживание протокола TCP/IPСервера модуля В390..
        /// </summary>
        public static string GuiB390Termometer_ServerEnabled_Description {
            get {
                return ResourceManager.GetString("GuiB390Termometer_ServerEnabled_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрещен.
        /// </summary>
        public static string GuiB390Termometer_ServerEnabled_False {
            get {
                return ResourceManager.GetString("GuiB390Termometer_ServerEnabled_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешить обслуживание протокола TCP/IP..
        /// </summary>
        public static string GuiB390Termometer_ServerEnabled_Name {
            get {
                return ResourceManager.GetString("GuiB390Termometer_ServerEnabled_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешен.
        /// </summary>
        public static string GuiB390Termometer_ServerEnabled_True {
            get {
                return ResourceManager.GetString("GuiB390Termometer_ServerEnabled_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запретить перевод во временной домен ISO в случае использования канала с количеством пришествий 0 (термометр CALIBRATION TIME).
        ///В случае, если обнаружен канал, количество пришествий которого равняется 0, то результат загружается в буфер канала в исходном виде.
        ///В противном случае обработка измеренных данных не происходит, а в буфер измеренных данных загружаются нули..
        /// </summary>
        public static string GuiB390Termometer_SkipConvertionToT_Description {
            get {
                return ResourceManager.GetString("GuiB390Termometer_SkipConvertionToT_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрещен.
        /// </summary>
        public static string GuiB390Termometer_SkipConvertionToT_False {
            get {
                return ResourceManager.GetString("GuiB390Termometer_SkipConvertionToT_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запретить перевод во временной домен.
        /// </summary>
        public static string GuiB390Termometer_SkipConvertionToT_Name {
            get {
                return ResourceManager.GetString("GuiB390Termometer_SkipConvertionToT_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешен.
        /// </summary>
        public static string GuiB390Termometer_SkipConvertionToT_True {
            get {
                return ResourceManager.GetString("GuiB390Termometer_SkipConvertionToT_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на .
        /// </summary>
        public static string GuiB390TermometerChannel_Sensor_Description {
            get {
                return ResourceManager.GetString("GuiB390TermometerChannel_Sensor_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измерительный преобразователь.
        /// </summary>
        public static string GuiB390TermometerChannel_Sensor_Name {
            get {
                return ResourceManager.GetString("GuiB390TermometerChannel_Sensor_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установить канал ноля.
        /// </summary>
        public static string GuiP141ADCBaseChannel_SetZeroInChannel_Name {
            get {
                return ResourceManager.GetString("GuiP141ADCBaseChannel_SetZeroInChannel_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон измерений модуля (1 — 32).
        /// </summary>
        public static string GuiP141ADCChannel_Range_Description {
            get {
                return ResourceManager.GetString("GuiP141ADCChannel_Range_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер диапазона.
        /// </summary>
        public static string GuiP141ADCChannel_Range_Name {
            get {
                return ResourceManager.GetString("GuiP141ADCChannel_Range_Name", resourceCulture);
            }
        }
    }
}
