/*
 * Holds the measurement's math units as a folder and builds the commands that create them. The
 * folder adds units with automatic naming, saves them as MathUnit nodes, and on load recreates
 * each one from its node and core unit. One-input commands put the new unit either directly in a
 * folder or, when built for a signal output, in the measurement's math folder, linked to that
 * output and to the active graph. Multi-input, speed, acceleration and power commands work only on
 * the folder. Every command here is enabled only while the measurement state is Ready.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using ValreNor;
using ValreNor.Dialogs;
using ValreNor.Drawing;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Gui.Mathematics;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Представляет папку, хранящую математические операции
    /// </summary>
    [Guid("c0d72ce4-34c2-42c7-a133-355890f2e032")]
    public class GuiMathematics : GuiFolder
    {
        /// <summary>
        /// Создаёт объект класса "Математические операции"
        /// </summary>
        /// <param name="measurement"></param>
        public GuiMathematics(GuiMeasurement measurement)
            : base(measurement, GuiResources.GuiMathematics_Maths)
        {

        }

        #region Методы
        public void AddMathUnit(GuiUnit mathUnit)
        {
            // Every unit is added with EnumAutoNameMode.Always, whichever command created it.
            AddChild(mathUnit, EnumAutoNameMode.Always);
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            // Every child is written under a MathUnit node, the same name ReadFromXml selects.
            SaveChildsToXml(Childs, dest, "MathUnit");
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);
            var nds = src.SelectNodes("MathUnit");
            if (nds.Count < 1) return;
            foreach (XmlNode nd in nds)
            {
                // A node is skipped without notice when no core unit is found for it or when the
                // created object is not a GuiUnit.
                var unit = GetCoreUnitForXML(nd, version);
                if(unit != null)
                {
                    var gui = ValreNor.TypeLib.CreateXmlType(nd, Measurement, unit) as GuiUnit;
                    if(gui != null)
                    {
                        // The unit is added to the folder before its own settings are read from
                        // the node.
                        AddChild(gui);
                        gui.ReadFromXml(nd, version);
                    }
                }
            }
        }
        #endregion

        protected override void AddDefaultCommands()
        {
            // Enum.GetValues returns values in numeric order, so the menu follows the enum;
            // Undefined is skipped because CreateMathFunction builds no function for it.
            foreach (GuiMath1ArgOperation.EnumMathOperation oper in Enum.GetValues(typeof(GuiMath1ArgOperation.EnumMathOperation)))
            {
                if (oper == GuiMath1ArgOperation.EnumMathOperation.Undefined) continue;
                _Commands.Add(new GuiCmdAdd1ArgOperation(this, oper));
            }
            _Commands.Add(new GuiCmdAddSmoothing(this));
            _Commands.Add(new GuiCmdAddFilter(this));
            _Commands.Add(new GuiCmdAddButterworthFilter(this));
            _Commands.Add(new GuiCmdAddFrameMath(this, GuiFrameMath.EnumMathParameter.Mean));
            _Commands.Add(new GuiCmdAddFrameMath(this, GuiFrameMath.EnumMathParameter.Min));
            _Commands.Add(new GuiCmdAddFrameMath(this, GuiFrameMath.EnumMathParameter.Max));
            _Commands.Add(new GuiCmdAddFrameMath(this, GuiFrameMath.EnumMathParameter.RMS));
            _Commands.Add(new GuiCmdAddFrameMath(this, GuiFrameMath.EnumMathParameter.STD));
            _Commands.Add(new GuiCmdAddSpeed(this));
            _Commands.Add(new GuiCmdAddAcceleration(this));
            // Same pattern for the multi-input operations: one command per defined operation,
            // skipping Undefined.
            foreach (GuiMathNArgOperation.EnumMathOperation oper in Enum.GetValues(typeof(GuiMathNArgOperation.EnumMathOperation)))
            {
                if (oper == GuiMathNArgOperation.EnumMathOperation.Undefined) continue;
                _Commands.Add(new GuiCmdAddNArgMathUnit(this, oper));
            }
            _Commands.Add(new GuiCmdAddPower(this, GuiCmdAddPower.EnumPhaseCount.One));
            _Commands.Add(new GuiCmdAddPower(this, GuiCmdAddPower.EnumPhaseCount.Three));
        }
    }

    /// <summary>
    /// Base for commands that add a one-input math unit. The unit passed in decides the mode: a
    /// GuiMathematics folder receives the new unit, a GuiOutput gets a new unit linked to it, and
    /// any other unit leaves the command disabled.
    /// </summary>
    public class GuiCmdAdd1ArgMathUnit : GuiCommand
    {
        public GuiCmdAdd1ArgMathUnit(GuiUnit guiUnit)
        {
            // A null unit leaves all three properties null, and Enabled then returns false before
            // Measurement is read.
            Measurement = guiUnit != null ? guiUnit.Measurement : null;
            Mathematics = guiUnit as GuiMathematics;
            Output = guiUnit as GuiOutput;
        }
        protected GuiMeasurement Measurement { get; private set; }
        protected GuiMathematics Mathematics { get; private set; }
        protected GuiOutput Output { get; private set; }

        protected string NamePrefix
        {
            get
            {
                // Without an output the caption gets the one-channel prefix; with one it gets the
                // global prefix followed by a slash.
                if (Output == null)
                    return GuiResources.GuiCmdAddFor1ch;
                return GuiResources.GuiCmdAddGlobal + "/";
            }
        }

        public override bool Enabled
        {
            get
            {
                // Measurement is read only after the unit has been found to be a folder or an
                // output, so a null unit returns false instead of throwing.
                return _Enabled &&
                       (Mathematics != null || Output != null) &&
                       Measurement.State == EnumMeasurementState.Ready;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            // Folder mode is checked first, so it wins if a unit were both a folder and an output.
            if (Mathematics != null)
            {
                var mathunit = CreateMathUnit();
                Mathematics.AddMathUnit(mathunit);
            }
            else if (Output != null)
            {
                var mathunit = CreateMathUnit();
                // The new unit's colour is the output's colour blended with black, with 50 passed
                // as the blend amount.
                mathunit.Color = DrawLib.Blend(Output.Color, Color.Black, 50);
                // The unit goes into the measurement's math folder first, then takes the output as
                // its input, then is linked to the active graph if one exists.
                Measurement.Mathematics.AddMathUnit(mathunit);
                mathunit.AddLink(Output);
                var activegraph = Measurement.ActiveGraph;
                if (activegraph != null)
                    activegraph.AddLink(mathunit);
            }
        }

        /// <summary>
        /// Throws unless overridden; each subclass supplies the unit it creates.
        /// </summary>
        protected virtual GuiMathUnit CreateMathUnit()
        {
            throw new NotImplementedException();
        }
    }

    public class GuiCmdAdd1ArgOperation : GuiCmdAdd1ArgMathUnit
    {
        private readonly GuiMath1ArgOperation.EnumMathOperation _operationType;
        public GuiCmdAdd1ArgOperation(GuiUnit guiUnit, GuiMath1ArgOperation.EnumMathOperation type)
            : base(guiUnit)
        {
            // Captions are indexed by the enum value, as in GuiMath1ArgOperation; for example, Abs
            // = 2 reads index 2.
            FullName = NamePrefix + GuiMath1ArgOperation.OperationCaptions[(int)type];
            Description = GuiResources.GuiCmdAddGlobal + GuiMath1ArgOperation.OperationCaptions[(int)type];
            _operationType = type;
        }

        protected override GuiMathUnit CreateMathUnit()
        {
            return new GuiMath1ArgOperation(Measurement, _operationType);
        }
    }

    public class GuiCmdAddSmoothing : GuiCmdAdd1ArgMathUnit
    {
        public GuiCmdAddSmoothing(GuiUnit guiUnit)
            : base(guiUnit)
        {
            FullName = NamePrefix + GuiResources.GuiCmdSmoothing;
            Description = "Добавить Сглаживание";
        }

        protected override GuiMathUnit CreateMathUnit()
        {
            // Smoothing reuses the frame math unit with the Smooth parameter.
            return new GuiFrameMath(Measurement, GuiFrameMath.EnumMathParameter.Smooth);
        }
    }

    public class GuiCmdAddFilter : GuiCmdAdd1ArgMathUnit
    {
        public GuiCmdAddFilter(GuiUnit guiUnit)
            : base(guiUnit)
        {
            FullName = NamePrefix + GuiResources.GuiCmdLPF;
            Description = "Добавить НЧ Фильтр";
        }

        protected override GuiMathUnit CreateMathUnit()
        {
            return new GuiMathFilter(Measurement);
        }
    }

    public class GuiCmdAddButterworthFilter : GuiCmdAdd1ArgMathUnit
    {
        public GuiCmdAddButterworthFilter(GuiUnit guiUnit)
            : base(guiUnit)
        {
            FullName = NamePrefix + GuiResources.GuiCmdButterworthFilter;
            Description = "Добавить Фильтр Баттерворта";
        }

        protected override GuiMathUnit CreateMathUnit()
        {
            return new GuiMathButterworthFilter(Measurement);
        }
    }

    public class GuiCmdAddFrameMath : GuiCmdAdd1ArgMathUnit
    {
        private readonly GuiFrameMath.EnumMathParameter _param;
        public GuiCmdAddFrameMath(GuiUnit guiUnit, GuiFrameMath.EnumMathParameter param)
            : base(guiUnit)
        {
            // ParameterCaptions is indexed by the parameter's integer value.
            var paramcaption = GuiFrameMath.ParameterCaptions[(int)param];
            FullName = NamePrefix + GuiResources.GuiCmdAddFrameMath_Parameters + paramcaption;
            Description = GuiResources.GuiCmdAddGlobal + paramcaption;
            _param = param;
        }

        protected override GuiMathUnit CreateMathUnit()
        {
            return new GuiFrameMath(Measurement, _param);
        }
    }

    /// <summary>
    /// Adds a multi-input unit; it only works on a math folder and never links the new unit to
    /// anything.
    /// </summary>
    public class GuiCmdAddNArgMathUnit : GuiCommand
    {
        private readonly GuiMathematics _guiMathematics;
        private readonly GuiMathNArgOperation.EnumMathOperation _operationType;
        public GuiCmdAddNArgMathUnit(GuiMathematics guiMathUnits, GuiMathNArgOperation.EnumMathOperation type)
        {
            FullName = GuiResources.GuiCmdAddForNch + GuiMathNArgOperation.OperationCaptions[(int)type];
            Description = GuiResources.GuiCmdAddGlobal + GuiMathNArgOperation.OperationCaptions[(int)type];
            _guiMathematics = guiMathUnits;
            _operationType = type;
        }

        public override bool Enabled
        {
            get
            {
                // A null folder makes this false before Measurement is read.
                return _Enabled && _guiMathematics != null && _guiMathematics.Measurement.State == EnumMeasurementState.Ready;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            var mathunit = new GuiMathNArgOperation(_guiMathematics.Measurement, _operationType);
            _guiMathematics.AddMathUnit(mathunit);
        }
    }

    /// <summary>
    /// Adds a speed unit to the folder with no links.
    /// </summary>
    public class GuiCmdAddSpeed : GuiCommand
    {
        private readonly GuiMathematics _guiMathematics;
        public GuiCmdAddSpeed(GuiMathematics guiMathUnits)
        {
            FullName = GuiResources.GuiCmdAddFor1ch + GuiResources.GuiCmdAddSpeed;
            Description = "Добавить скорость";
            _guiMathematics = guiMathUnits;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _guiMathematics != null && _guiMathematics.Measurement.State == EnumMeasurementState.Ready;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            var mathunit = new GuiMathSpeed(_guiMathematics.Measurement);
            _guiMathematics.AddMathUnit(mathunit);
        }
    }

    /// <summary>
    /// Adds an acceleration unit to the folder with no links.
    /// </summary>
    public class GuiCmdAddAcceleration : GuiCommand
    {
        private readonly GuiMathematics _guiMathematics;
        public GuiCmdAddAcceleration(GuiMathematics guiMathUnits)
        {
            FullName = GuiResources.GuiCmdAddFor1ch + GuiResources.GuiCmdAddAcceleration;
            Description = "Добавить ускорение";
            _guiMathematics = guiMathUnits;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _guiMathematics != null && _guiMathematics.Measurement.State == EnumMeasurementState.Ready;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            var mathunit = new GuiMathAcceleration(_guiMathematics.Measurement);
            _guiMathematics.AddMathUnit(mathunit);
        }
    }

    /// <summary>
    /// Adds a power unit for one or three phases.
    /// </summary>
    public class GuiCmdAddPower : GuiCommand
    {
        public enum EnumPhaseCount
        {
            One = 0,
            Three = 1
        }

        private readonly GuiMathematics _guiMathematics;

        public EnumPhaseCount PhaseCount { get; private set; }

        /// <summary>
        /// This constructor defaults to one phase.
        /// </summary>
        public GuiCmdAddPower(GuiMathematics guiMathUnits)
        {
            FullName = GuiResources.GuiCmdAddForNch + GuiResources.GuiCmdAddPower;
            Description = "Добавить мощность";
            _guiMathematics = guiMathUnits;
            PhaseCount = EnumPhaseCount.One;
        }

        public GuiCmdAddPower(GuiMathematics guiMathUnits, EnumPhaseCount phaseCount)
        {
            // The phase count chooses the caption and description.
            PhaseCount = phaseCount;
            if (PhaseCount == EnumPhaseCount.Three)
            {
                FullName = GuiResources.GuiCmdAddForNch + GuiResources.GuiCmdAddPower + GuiResources.GuiCmdAdd3Phase;
                Description = "Добавить мощность для 3 фаз";
            }
            else
            {
                FullName = FullName = GuiResources.GuiCmdAddForNch + GuiResources.GuiCmdAddPower + GuiResources.GuiCmdAdd1Phase;
                Description = "Добавить мощность для 1 фазы";
            }
            _guiMathematics = guiMathUnits;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _guiMathematics != null && _guiMathematics.Measurement.State == EnumMeasurementState.Ready;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            var mathunit = new GuiMathPower(_guiMathematics.Measurement);
            // Only Three changes the new unit; One leaves GuiMathPower's own PhaseCount as it is.
            if (PhaseCount == EnumPhaseCount.Three)
                mathunit.PhaseCount = 3;
            _guiMathematics.AddMathUnit(mathunit);
        }
    }
}
