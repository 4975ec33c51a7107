/*
 * Base class for GUI math units. It pairs a core math unit, created here when none is passed, with
 * one GuiInput child per core input. When the core unit reports an input-count change,
 * ProcessOnLocalChanged adds or disposes GuiInput children so the counts match. It then asks the
 * subclass's CreateMathFunction for a new core function built from the inputs' signal wrappers.
 * Linking fills the first input whose IsValid is false, and XML reading and writing pass through
 * to the inputs by position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Core.MathFunctions;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.Gui
{

    /// <summary>
    /// Представляет математическую операцию
    /// </summary>
    [Guid("693fbd63-d860-46ab-95f7-0b29d8e07f76")]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    public class GuiMathUnit : GuiOutput
    {
        #region Поля
        /// <summary>
        /// When true, GetVisibleOfProperty hides the InputCount property.
        /// </summary>
        protected bool _InputCountsIsFixed = true;
        /// <summary>
        /// Static, so every math unit instance shares the same two symbol painters for its active
        /// and inactive icons.
        /// </summary>
        private static SymbolPainter _ActiveSymbolPainter = new SymbolPainter("M", System.Drawing.Color.White) { X = 1 };
        private static SymbolPainter _InactiveSymbolPainter = new SymbolPainter("M", System.Drawing.Color.Gray) { X = 1 };
        #endregion

        #region Конструкторы, деструкторы
        public GuiMathUnit(GuiMeasurement measurement, CoreMathUnit coreMath)
            : base(measurement, 0)
        {
            _Name = "Мат. операция";
            _ObjectType = "Мат. операция";

            CoreMath = coreMath;
            // A null core unit is replaced by a new one on the measurement's core scheme, so
            // CoreMath is non-null from here on.
            if (CoreMath == null)
                CoreMath = new CoreMathUnit(measurement.CoreScheme);

            // One GUI input per existing core input, indexed from zero, each with the Clear delete
            // action.
            for (int i = 0; i < CoreMath.Inputs.Count; ++i)
            {
                var inp = new GuiInput(Measurement, i);
                inp.ActionOnDeleteInput = GuiInputActionOnDelete.Clear;
                AddChild(inp);
            }
            ApplyTheme(Measurement.Theme);
            // CoreUnit returns CoreMath, so this subscribes to the core math unit's change event;
            // Dispose removes the same handler.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }

        public GuiMathUnit(GuiMeasurement measurement)
            : this(measurement, null)
        { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed before base disposal, and the core unit is disposed only
                // after it and then set to null, so CoreUnit returns null afterwards.
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }
            base.Dispose(disposing);
            if (disposing)
            {
                CoreMath.Dispose();
                CoreMath = null;
            }
        }
        #endregion

        #region Внутренние методы
        protected override IEnumerable<IconLayerPainter> ActiveIconLayers
        {
            get
            {
                yield return _ActiveSymbolPainter;
                yield return _IconBorderPainter;
            }
        }
        protected override IEnumerable<IconLayerPainter> InactiveIconLayers
        {
            get
            {
                yield return _InactiveSymbolPainter;
                yield return _IconBorderPainter;
            }
        }

        /// <summary>
        /// Throws unless overridden; ProcessOnLocalChanged calls it on every input-count change, so
        /// a unit whose input count can change needs an override.
        /// </summary>
        protected virtual ICoreMathFunction CreateMathFunction(IEnumerable<ICoreMathFunction> args)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Методы
        protected override void ProcessOnLocalChanged(GuiMessage msg)
        {
            base.ProcessOnLocalChanged(msg);
            if (msg.Value == EnumGuiUnitChangeType.CoreChanged)
            {
                if (msg.CoreUnitChangedArgs.ChangeType == EnumCoreUnitChangeType.InputsCountChanged)
                {
                    // The GUI inputs are resynced first so the children match the core inputs
                    // before the function is rebuilt from the new signal wrappers.
                    UpdateGuiInputsCount();
                    CoreMath.MathFunction = CreateMathFunction(CoreMath.Inputs.SignalWrappers);
                }
            }
        }

        private GuiInput GetFreeInput()
        {
            return Inputs.FirstOrDefault(t => !t.IsValid);
        }

        public override bool CanAcceptLink(GuiUnit linkedGuiUnit)
        {
            // Prefers the first input whose IsValid is false; when every input is valid, the first
            // input is asked instead. First throws if the unit has no inputs at all.
            var input = GetFreeInput() ?? Inputs.First();
            return input.CanAcceptLink(linkedGuiUnit);
        }


        public override void AddLink(GuiUnit linkedGuiUnit)
        {
            var input = GetFreeInput() ?? Inputs.First();
            input.AddLink(linkedGuiUnit);
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Математическая операция
        /// </summary>
        [Browsable(false)]
        public CoreMathUnit CoreMath { get; protected set; }

        public override CoreUnit CoreUnit
        {
            get { return CoreMath; }
        }

        [Browsable(false)]
        public IEnumerable<GuiInput> Inputs
        {
            get { return _Childs.OfType<GuiInput>(); }
        }

        [Localizable(true), Category("Settings")]
        public int InputCount
        {
            get { return CoreMath.Inputs.Count; }
            // The value passes through MathLib.Bound with limits 2 and 10 before reaching the core
            // unit; the GUI inputs are not touched here and only follow through
            // ProcessOnLocalChanged.
            set { CoreMath.SetInputsCount(MathLib.Bound(value, 2, 10)); }
        }
        private void UpdateGuiInputsCount()
        {
            // The count is re-read after each change because Inputs is a live view of the
            // children; the removal loop relies on Dispose taking the input out of the children.
            // Example: two GUI inputs and four core inputs add inputs with indexes 2 and 3, while
            // four and two dispose the last two.
            int chCount = Inputs.Count();
            while (chCount < CoreMath.Inputs.Count)
            {
                var inp = new GuiInput(Measurement, chCount);
                inp.ActionOnDeleteInput = GuiInputActionOnDelete.Clear;
                AddChild(inp);
                chCount = Inputs.Count();
            }
            while (chCount > CoreMath.Inputs.Count)
            {
                Inputs.ElementAt(chCount - 1).Dispose();
                chCount = Inputs.Count();
            }
        }
        #endregion

        #region Методы
        public override bool GetVisibleOfProperty(string propertyName)
        {
            // InputCount is shown only for units whose input count is not fixed.
            if (propertyName == "InputCount")
                return !_InputCountsIsFixed;
            return base.GetVisibleOfProperty(propertyName);
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            SaveChildsToXml(Inputs.Cast<GuiUnit>(), dest, "Input");
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);
            var nds = src.SelectNodes("Input");
            // Saved Input nodes are matched to current inputs by position. With 3 nodes and 2
            // inputs, only the first two nodes are read; with no nodes, nothing changes.
            if (nds.Count < 1) return;
            var inputs = Inputs.ToList();
            int mi = Math.Min(nds.Count, inputs.Count);
            for (int i = 0; i < mi; ++i)
                inputs[i].ReadFromXml(nds[i], version);
        }

        protected override void AddDefaultCommands()
        {
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            _Commands.Add(new SaveSignalToTxtFile(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }
        #endregion
    }
}
