namespace MeterFramework.Gui {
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
    public class GuiResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal GuiResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MeterFramework.Gui.GuiResources", typeof(GuiResources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ag25_20pt {
            get {
                object obj = ResourceManager.GetObject("ag25_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Average_20pt {
            get {
                object obj = ResourceManager.GetObject("Average_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Average_32pt {
            get {
                object obj = ResourceManager.GetObject("Average_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap CloseInput_24px {
            get {
                object obj = ResourceManager.GetObject("CloseInput_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap EffectiveValue_20pt {
            get {
                object obj = ResourceManager.GetObject("EffectiveValue_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap EffectiveValue_32pt {
            get {
                object obj = ResourceManager.GetObject("EffectiveValue_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Energy_20pt {
            get {
                object obj = ResourceManager.GetObject("Energy_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Energy_32pt {
            get {
                object obj = ResourceManager.GetObject("Energy_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FallTime_20pt {
            get {
                object obj = ResourceManager.GetObject("FallTime_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FallTime_32pt {
            get {
                object obj = ResourceManager.GetObject("FallTime_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FilterOff_24px {
            get {
                object obj = ResourceManager.GetObject("FilterOff_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FilterOn_24px {
            get {
                object obj = ResourceManager.GetObject("FilterOn_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Frequency_20pt {
            get {
                object obj = ResourceManager.GetObject("Frequency_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Frequency_32pt {
            get {
                object obj = ResourceManager.GetObject("Frequency_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Graph_16pt {
            get {
                object obj = ResourceManager.GetObject("Graph_16pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GraphXToolA_16pt {
            get {
                object obj = ResourceManager.GetObject("GraphXToolA_16pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GraphXToolB_16pt {
            get {
                object obj = ResourceManager.GetObject("GraphXToolB_16pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GreenPoint_10px {
            get {
                object obj = ResourceManager.GetObject("GreenPoint_10px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой 1 фазной диаграмме.
        /// </summary>
        public static string GuiCmdAdd1Phase {
            get {
                return ResourceManager.GetString("GuiCmdAdd1Phase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой 3 фазной диаграмме.
        /// </summary>
        public static string GuiCmdAdd3Phase {
            get {
                return ResourceManager.GetString("GuiCmdAdd3Phase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой диаграмме ускорения.
        /// </summary>
        public static string GuiCmdAddAcceleration {
            get {
                return ResourceManager.GetString("GuiCmdAddAcceleration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой диаграмме сигнала 1 канала.
        /// </summary>
        public static string GuiCmdAddFor1ch {
            get {
                return ResourceManager.GetString("GuiCmdAddFor1ch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой диаграмме сигнала по выбранному каналу.
        /// </summary>
        public static string GuiCmdAddForNch {
            get {
                return ResourceManager.GetString("GuiCmdAddForNch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string GuiCmdAddFrameMath_Parameters {
            get {
                return ResourceManager.GetString("GuiCmdAddFrameMath_Parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой диаграмме (n-ый проход).
        /// </summary>
        public static string GuiCmdAddGlobal {
            get {
                return ResourceManager.GetString("GuiCmdAddGlobal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string GuiCmdAddGlobalParameter_AddParam {
            get {
                return ResourceManager.GetString("GuiCmdAddGlobalParameter_AddParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой диаграмме мощности.
        /// </summary>
        public static string GuiCmdAddPower {
            get {
                return ResourceManager.GetString("GuiCmdAddPower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новой диаграмме скорости.
        /// </summary>
        public static string GuiCmdAddSpeed {
            get {
                return ResourceManager.GetString("GuiCmdAddSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фильтр Баттерворта.
        /// </summary>
        public static string GuiCmdButterworthFilter {
            get {
                return ResourceManager.GetString("GuiCmdButterworthFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string GuiCmdDelete {
            get {
                return ResourceManager.GetString("GuiCmdDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор формата файла.
        /// </summary>
        public static string GuiCmdFileTypeSelect {
            get {
                return ResourceManager.GetString("GuiCmdFileTypeSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр фрейма.
        /// </summary>
        public static string GuiCmdFrame_Parameter {
            get {
                return ResourceManager.GetString("GuiCmdFrame_Parameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фильтр нижних частот.
        /// </summary>
        public static string GuiCmdLPF {
            get {
                return ResourceManager.GetString("GuiCmdLPF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string GuiCmdMathParameters {
            get {
                return ResourceManager.GetString("GuiCmdMathParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства.
        /// </summary>
        public static string GuiCmdProperties {
            get {
                return ResourceManager.GetString("GuiCmdProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение сигнала.
        /// </summary>
        public static string GuiCmdSaveSignal {
            get {
                return ResourceManager.GetString("GuiCmdSaveSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить в файле.
        /// </summary>
        public static string GuiCmdSaveSignInFile {
            get {
                return ResourceManager.GetString("GuiCmdSaveSignInFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отобразить панель глобальных параметров.
        /// </summary>
        public static string GuiCmdShowGlobalParametersPanel_ShowParamPanel {
            get {
                return ResourceManager.GetString("GuiCmdShowGlobalParametersPanel_ShowParamPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Показать лист.
        /// </summary>
        public static string GuiCmdShowSheet {
            get {
                return ResourceManager.GetString("GuiCmdShowSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отобразить на листе.
        /// </summary>
        public static string GuiCmdShowSignOnSheet {
            get {
                return ResourceManager.GetString("GuiCmdShowSignOnSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сглаживание.
        /// </summary>
        public static string GuiCmdSmoothing {
            get {
                return ResourceManager.GetString("GuiCmdSmoothing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Running.
        /// </summary>
        public static string GuiDescription_RunningState_Running {
            get {
                return ResourceManager.GetString("GuiDescription_RunningState_Running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stopping....
        /// </summary>
        public static string GuiDescription_RunningState_Stop {
            get {
                return ResourceManager.GetString("GuiDescription_RunningState_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stopped.
        /// </summary>
        public static string GuiDescription_RunningState_Stopped {
            get {
                return ResourceManager.GetString("GuiDescription_RunningState_Stopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Страница «{0}».
        /// </summary>
        public static string GuiGraph_GuiGraph_Sheet {
            get {
                return ResourceManager.GetString("GuiGraph_GuiGraph_Sheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Листы.
        /// </summary>
        public static string GuiGraphs_GuiGraphs_Sheets {
            get {
                return ResourceManager.GetString("GuiGraphs_GuiGraphs_Sheets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключить.
        /// </summary>
        public static string GuiLinearTransform_Off {
            get {
                return ResourceManager.GetString("GuiLinearTransform_Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить.
        /// </summary>
        public static string GuiLinearTransform_On {
            get {
                return ResourceManager.GetString("GuiLinearTransform_On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модуль.
        /// </summary>
        public static string GuiMathABS {
            get {
                return ResourceManager.GetString("GuiMathABS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Производная.
        /// </summary>
        public static string GuiMathDerivative {
            get {
                return ResourceManager.GetString("GuiMathDerivative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Деление.
        /// </summary>
        public static string GuiMathDiv {
            get {
                return ResourceManager.GetString("GuiMathDiv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Математика.
        /// </summary>
        public static string GuiMathematics_Maths {
            get {
                return ResourceManager.GetString("GuiMathematics_Maths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Макс.
        /// </summary>
        public static string GuiMathMax {
            get {
                return ResourceManager.GetString("GuiMathMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мин.
        /// </summary>
        public static string GuiMathMin {
            get {
                return ResourceManager.GetString("GuiMathMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Умножение.
        /// </summary>
        public static string GuiMathMult {
            get {
                return ResourceManager.GetString("GuiMathMult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вычитание.
        /// </summary>
        public static string GuiMathSub {
            get {
                return ResourceManager.GetString("GuiMathSub", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сложение.
        /// </summary>
        public static string GuiMathSum {
            get {
                return ResourceManager.GetString("GuiMathSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измерение.
        /// </summary>
        public static string GuiMeasurement_Name_Measurement {
            get {
                return ResourceManager.GetString("GuiMeasurement_Name_Measurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на не установлен.
        /// </summary>
        public static string GuiMsgNotSet {
            get {
                return ResourceManager.GetString("GuiMsgNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 1. Задать настройки соединения.
        ///2. Подключиться..
        /// </summary>
        public static string GuiNetworkSettings_ToString_Connect {
            get {
                return ResourceManager.GetString("GuiNetworkSettings_ToString_Connect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключиться.
        /// </summary>
        public static string GuiNetworkSettings_ToString_Disconnect {
            get {
                return ResourceManager.GetString("GuiNetworkSettings_ToString_Disconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Между курсорами.
        /// </summary>
        public static string GuiParamBetweenCursors {
            get {
                return ResourceManager.GetString("GuiParamBetweenCursors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отказ.
        /// </summary>
        public static string GuiParamCancelButton {
            get {
                return ResourceManager.GetString("GuiParamCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нечёт.
        /// </summary>
        public static string GuiParamDev {
            get {
                return ResourceManager.GetString("GuiParamDev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длит. спада.
        /// </summary>
        public static string GuiParamFallTime {
            get {
                return ResourceManager.GetString("GuiParamFallTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Клиренс фактора формы..
        /// </summary>
        public static string GuiParamForReg {
            get {
                return ResourceManager.GetString("GuiParamForReg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Частота.
        /// </summary>
        public static string GuiParamFreq {
            get {
                return ResourceManager.GetString("GuiParamFreq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на    Установите курсоры.
        /// </summary>
        public static string GuiParamHowTo {
            get {
                return ResourceManager.GetString("GuiParamHowTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Интеграл.
        /// </summary>
        public static string GuiParamIntеgral {
            get {
                return ResourceManager.GetString("GuiParamIntеgral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последние 10мс.
        /// </summary>
        public static string GuiParamLastms {
            get {
                return ResourceManager.GetString("GuiParamLastms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среднее.
        /// </summary>
        public static string GuiParamMean {
            get {
                return ResourceManager.GetString("GuiParamMean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Площадь.
        /// </summary>
        public static string GuiParamMeasArea {
            get {
                return ResourceManager.GetString("GuiParamMeasArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        public static string GuiParamOkButton {
            get {
                return ResourceManager.GetString("GuiParamOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Макс.пик.
        /// </summary>
        public static string GuiParamPeakMax {
            get {
                return ResourceManager.GetString("GuiParamPeakMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позиция макс.пика.
        /// </summary>
        public static string GuiParamPeakMaxPlace {
            get {
                return ResourceManager.GetString("GuiParamPeakMaxPlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мин.пик.
        /// </summary>
        public static string GuiParamPeakMin {
            get {
                return ResourceManager.GetString("GuiParamPeakMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позиция мин.пика.
        /// </summary>
        public static string GuiParamPeakMinPlace {
            get {
                return ResourceManager.GetString("GuiParamPeakMinPlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Период.
        /// </summary>
        public static string GuiParamPeriod {
            get {
                return ResourceManager.GetString("GuiParamPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сдвиг фазы.
        /// </summary>
        public static string GuiParamPhaseShift {
            get {
                return ResourceManager.GetString("GuiParamPhaseShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумм. мощность.
        /// </summary>
        public static string GuiParamPower {
            get {
                return ResourceManager.GetString("GuiParamPower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на количество of peak-to-peak (pp).
        /// </summary>
        public static string GuiParamPtp {
            get {
                return ResourceManager.GetString("GuiParamPtp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длительность импульса.
        /// </summary>
        public static string GuiParamPulseDuration {
            get {
                return ResourceManager.GetString("GuiParamPulseDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество импульсов.
        /// </summary>
        public static string GuiParamPulseQuant {
            get {
                return ResourceManager.GetString("GuiParamPulseQuant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длит. фронта.
        /// </summary>
        public static string GuiParamRiseTime {
            get {
                return ResourceManager.GetString("GuiParamRiseTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на СКЗ.
        /// </summary>
        public static string GuiParamRMS {
            get {
                return ResourceManager.GetString("GuiParamRMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сигналы.
        /// </summary>
        public static string GuiParamSignals {
            get {
                return ResourceManager.GetString("GuiParamSignals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Весь сигнал.
        /// </summary>
        public static string GuiParamWholeSignal {
            get {
                return ResourceManager.GetString("GuiParamWholeSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задать параметры.
        /// </summary>
        public static string GuiSetParam {
            get {
                return ResourceManager.GetString("GuiSetParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источники сигнала.
        /// </summary>
        public static string GuiSources_GuiSources_Signal_sources {
            get {
                return ResourceManager.GetString("GuiSources_GuiSources_Signal_sources", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Гц.
        /// </summary>
        public static string GuiTimeBaseSettings_Freq {
            get {
                return ResourceManager.GetString("GuiTimeBaseSettings_Freq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gц.
        /// </summary>
        public static string GuiTimeBaseSettings_Frequency_SPS {
            get {
                return ResourceManager.GetString("GuiTimeBaseSettings_Frequency_SPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мc.
        /// </summary>
        public static string GuiTimeBaseSettings_Period_S {
            get {
                return ResourceManager.GetString("GuiTimeBaseSettings_Period_S", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO10_ImportedDark {
            get {
                object obj = ResourceManager.GetObject("ICO10_ImportedDark", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO10_ImportedLight {
            get {
                object obj = ResourceManager.GetObject("ICO10_ImportedLight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_ActiveFolder {
            get {
                object obj = ResourceManager.GetObject("ICO24_ActiveFolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_DisabledFolder {
            get {
                object obj = ResourceManager.GetObject("ICO24_DisabledFolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_Graph {
            get {
                object obj = ResourceManager.GetObject("ICO24_Graph", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_InputExt1 {
            get {
                object obj = ResourceManager.GetObject("ICO24_InputExt1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_InputExt10 {
            get {
                object obj = ResourceManager.GetObject("ICO24_InputExt10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_InversionOff {
            get {
                object obj = ResourceManager.GetObject("ICO24_InversionOff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_InversionOn {
            get {
                object obj = ResourceManager.GetObject("ICO24_InversionOn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_Measurement {
            get {
                object obj = ResourceManager.GetObject("ICO24_Measurement", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_Range {
            get {
                object obj = ResourceManager.GetObject("ICO24_Range", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_RangeInvalid {
            get {
                object obj = ResourceManager.GetObject("ICO24_RangeInvalid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_SimpleGenerator {
            get {
                object obj = ResourceManager.GetObject("ICO24_SimpleGenerator", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_SynchModeAuto {
            get {
                object obj = ResourceManager.GetObject("ICO24_SynchModeAuto", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_SynchModeWait {
            get {
                object obj = ResourceManager.GetObject("ICO24_SynchModeWait", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_SynchNegativeEdge {
            get {
                object obj = ResourceManager.GetObject("ICO24_SynchNegativeEdge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_SynchPositiveEdge {
            get {
                object obj = ResourceManager.GetObject("ICO24_SynchPositiveEdge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ICO24_ZeroInput {
            get {
                object obj = ResourceManager.GetObject("ICO24_ZeroInput", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Integral_20pt {
            get {
                object obj = ResourceManager.GetObject("Integral_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Integral_32pt {
            get {
                object obj = ResourceManager.GetObject("Integral_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap LinTransformOff_24px {
            get {
                object obj = ResourceManager.GetObject("LinTransformOff_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap LinTransformOn_24px {
            get {
                object obj = ResourceManager.GetObject("LinTransformOn_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MaxPeak_20pt {
            get {
                object obj = ResourceManager.GetObject("MaxPeak_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MaxPeak_32pt {
            get {
                object obj = ResourceManager.GetObject("MaxPeak_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MaxPeakPos_20pt {
            get {
                object obj = ResourceManager.GetObject("MaxPeakPos_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MaxPeakPos_32pt {
            get {
                object obj = ResourceManager.GetObject("MaxPeakPos_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MinPeak_20pt {
            get {
                object obj = ResourceManager.GetObject("MinPeak_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MinPeak_32pt {
            get {
                object obj = ResourceManager.GetObject("MinPeak_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MinPeakPos_20pt {
            get {
                object obj = ResourceManager.GetObject("MinPeakPos_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MinPeakPos_32pt {
            get {
                object obj = ResourceManager.GetObject("MinPeakPos_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap NotDefined_20pt {
            get {
                object obj = ResourceManager.GetObject("NotDefined_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap NotDefined_32pt {
            get {
                object obj = ResourceManager.GetObject("NotDefined_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap OpenInput_24px {
            get {
                object obj = ResourceManager.GetObject("OpenInput_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap OrangePoint_10px {
            get {
                object obj = ResourceManager.GetObject("OrangePoint_10px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Period_20pt {
            get {
                object obj = ResourceManager.GetObject("Period_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Period_32pt {
            get {
                object obj = ResourceManager.GetObject("Period_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PeriodsCount_20pt {
            get {
                object obj = ResourceManager.GetObject("PeriodsCount_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PeriodsCount_32pt {
            get {
                object obj = ResourceManager.GetObject("PeriodsCount_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PhaseShift_20pt {
            get {
                object obj = ResourceManager.GetObject("PhaseShift_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PhaseShift_32pt {
            get {
                object obj = ResourceManager.GetObject("PhaseShift_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PositiveTime_20pt {
            get {
                object obj = ResourceManager.GetObject("PositiveTime_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PositiveTime_32pt {
            get {
                object obj = ResourceManager.GetObject("PositiveTime_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства.
        /// </summary>
        public static string PropertiesView_UpdatePropertyGridCaption_Properties {
            get {
                return ResourceManager.GetString("PropertiesView_UpdatePropertyGridCaption_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Question_24px {
            get {
                object obj = ResourceManager.GetObject("Question_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RaiseTime_20pt {
            get {
                object obj = ResourceManager.GetObject("RaiseTime_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RaiseTime_32pt {
            get {
                object obj = ResourceManager.GetObject("RaiseTime_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Range_20pt {
            get {
                object obj = ResourceManager.GetObject("Range_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Range_32pt {
            get {
                object obj = ResourceManager.GetObject("Range_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RedPoint_10px {
            get {
                object obj = ResourceManager.GetObject("RedPoint_10px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SmothingOff_24px {
            get {
                object obj = ResourceManager.GetObject("SmothingOff_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SmothingOn_24px {
            get {
                object obj = ResourceManager.GetObject("SmothingOn_24px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap StdDeviation_20pt {
            get {
                object obj = ResourceManager.GetObject("StdDeviation_20pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap StdDeviation_32pt {
            get {
                object obj = ResourceManager.GetObject("StdDeviation_32pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
