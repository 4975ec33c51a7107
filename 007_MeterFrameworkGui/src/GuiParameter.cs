/*
 * GuiParameter is the GUI side of one measured parameter. It wraps a CoreParameter, either the one
 * passed in or a new one built on the measurement's scheme, and creates one GuiInput child for
 * each core input. It then mirrors the core value and interval settings into a two-row parameter
 * box. Core view updates, messages from its own inputs and local change messages all end in
 * UpdateSettingsInParamBox or UpdateValueInParamBox. Cursor moves on a linked graph are pushed
 * back into the core as interval bounds. The settings dialog, opened through the
 * ShowParameterSettingsForm command, writes the edited values back and then announces
 * SettingsChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using ValreNor;
using ValreNor.DockExtension;
using BrireDex.Theme;

using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Helpers;
using MeterFramework.Gui.Parameters;

using Altalia.GraphComponent.Graph.Axes.MeasTools;


namespace MeterFramework.Gui
{
    /// <summary>
    /// Holds the core parameter, its input children, the parameter box and an optional connection
    /// to a graph whose cursors can set the measurement interval.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1EDE0073-B0D1-4682-879B-8EBA0172B0AA")]
    public class GuiParameter : GuiUnitWithName
    {

        #region .ctor

        /// <summary>
        /// The order of steps matters. The input loop reads CoreParameter.Inputs, and the first box
        /// update reads IntervalSettings and calls Inputs.First(), so the core, the inputs and the
        /// interval settings must all exist before any update or handler subscription.
        /// </summary>
        public GuiParameter(GuiMeasurement measurement, CoreParameter coreParam) : base(measurement)
        {
            _Name = GuiResources.GuiCmdFrame_Parameter;

            // 1-я строчка панели параметров
            ParameterBox = new Gui.Parameters.ParameterBox2Row();

            // Гуи и Кор
            if (coreParam == null)
            {
                // When no core parameter is given, a new one is created on the measurement's core
                // scheme.
                CoreParameter = new CoreParameter(measurement.CoreScheme);
            }
            else
            {
                CoreParameter = coreParam;
            }

            // Гуи-входы
            for (int i = 0; i < CoreParameter.Inputs.Count; i++)
            {
                // The index i ties this GuiInput to core input slot i. UpdateGuiInputsCount uses
                // the same Clear delete action, so inputs created here and inputs added later are
                // configured alike.
                GuiInput guiInput = new GuiInput(Measurement, i);
                guiInput.ActionOnDeleteInput = GuiInputActionOnDelete.Clear;
                AddChild(guiInput);
            }

            // Wraps the core's current interval settings; UpdateSettingsInParamBox reads
            // MeasInterval, AttachedXTool and the cursor numbers from it.
            IntervalSettings = new GuiIntervalSettings(CoreParameter.CurrentIntervalSettings);
            UpdateSettingsInParamBox();
            UpdateValueInParamBox();
            ApplyTheme(Measurement.Theme);
            CreateGuiCommands();

            // OnUpdateView may arrive off the UI thread; UpdateValueInParamBox marshals itself
            // when needed.
            CoreParameter.OnUpdateView += CoreView_OnUpdateView;
            // CoreUnit returns the same object as CoreParameter, so this second subscription is on
            // the same core instance.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;

            ParameterBox.OnActivate += _ParameterBox_OnActivate;
            _linkedGraph.OnGuiUnitChanged += LinkedGraph_OnGuiUnitChanged;
            _linkedGraph.BeforeConnectionChanged += _LinkedGraph_BeforeConnectionChanged;
            _linkedGraph.AfterConnectionChanged += _LinkedGraph_AfterConnectionChanged;

            Measurement.OnGuiUnitChanged += ProcessOnGlobalChanged;
        }

        public GuiParameter(GuiMeasurement measurement) : this(measurement, null)
        {
        }

        /// <summary>
        /// Handlers are detached and the graph connection is released before base.Dispose. The core
        /// parameter, the floaty window and the box control are released after it, so base disposal
        /// can still reach CoreUnit.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Measurement.OnGuiUnitChanged -= ProcessOnGlobalChanged;
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;

                _linkedGraph.GuiUnit = null;
            }

            base.Dispose(disposing);

            if (disposing)
            {
                CoreParameter.Dispose();
                CoreParameter = null;
                
                if (_Floaty != null)
                {
                    _Floaty.Close();
                    _Floaty = null;
                }

                ParameterBox.Control.Dispose();
            }
        }

        #endregion

        #region GuiUnit.Override

        /// <summary>
        /// Only AveragingCount is ever hidden, and only while the core runs in Continuous mode;
        /// every other property stays visible.
        /// </summary>
        public override bool GetVisibleOfProperty(string propertyName)
        {
            if (propertyName == "AveragingCount" && CoreParameter.WorkingMode == EnumWorkingMode.Continuous)
                return false;

            return true;
        }

        #endregion

        #region IntervalSettings

        [Localizable(true)]
        [Category("Settings")]
        public int AveragingCount
        {
            get
            {
                // Without an oscillograph-mode averaging value the getter reports 1, which also
                // seeds the settings dialog.
                if (CoreParameter.AveragingCountInOscMode == null)
                    return 1;

                return CoreParameter.AveragingCountInOscMode.Value;
            }
            set
            {
                CoreParameter.AveragingCountInOscMode.Value = value;
            }
        }

        [Localizable(true)]
        [Category("Settings")]
        public GuiIntervalSettings IntervalSettings { get; private set; }


        public override Image ActiveIcon
        {
            get
            {
                return Descriptor.SmallIcon;
            }
        }

        #endregion

        #region CoreParameter

        [Browsable(false)]
        public CoreParameter CoreParameter { get; protected set; }

        public override CoreUnit CoreUnit
        {
            get
            {
                return CoreParameter;
            }
        }

        private ParameterDescriptor Descriptor
        {
            get
            {
                // The descriptor is looked up on every access from the current Type, so changing
                // the type in the dialog changes both the icon and the units.
                return ParameterDescriptor.Descriptor(CoreParameter.Type);
            }
        }

        [Localizable(true)]
        public String Value
        {
            get
            {
                // A NaN or infinite core value is shown as "--"; any other value is formatted with
                // Units and the precision argument 5.
                float v = CoreParameter.Value;

                // Берем значение с Core
                if (float.IsNaN(v) || float.IsInfinity(v)) return "--";

                return FloatNumberFormatter.ToString(v, Units, 5);
            }
        }

        [Localizable(true)]
        [Category("Settings")]
        public string Units
        {
            get
            {
                // Units from the descriptor take precedence. Otherwise the units of the output
                // bound to the first input are used. For example, with empty descriptor units and
                // input 0 wired to an output in "V", the result is "V"; an unbound input gives "".
                if (!string.IsNullOrEmpty(Descriptor.Units))
                    return Descriptor.Units;

                if (CoreParameter.Inputs[0].SourceOutput == null)
                    return "";

                return CoreParameter.Inputs[0].SourceOutput.Units;
            }
        }

        private void CoreView_OnUpdateView(CoreUnit sender, bool synch)
        {
            UpdateValueInParamBox();
        }

        #endregion CoreParameter

        #region Changed

        /// <summary>
        /// Each message type handled here returns right after its own work, and any other type
        /// falls through with only the base handling.
        /// </summary>
        protected override void ProcessOnLocalChanged(GuiMessage msg)
        {
            base.ProcessOnLocalChanged(msg);

            if(msg.Value == EnumGuiUnitChangeType.SettingsChanged)
            {
                // A settings change can alter the core's input count. The GuiInput children are
                // resynced first because the caption update reads them.
                UpdateGuiInputsCount();
                UpdateSettingsInParamBox();
                return;
            }

            if (msg.Value == EnumGuiUnitChangeType.CoreChanged)
            {
                UpdateSettingsInParamBox();
                UpdateValueInParamBox();
                return;
            }

            if (msg.Value == EnumGuiUnitChangeType.Selected)
            {
                ParameterBox.Active = true;
                return;
            }

            if (msg.Value == EnumGuiUnitChangeType.Unselected)
            {
                ParameterBox.Active = false;
                return;
            }
        }

        /// <summary>
        /// Reacts only to messages from this parameter's own GuiInput children. Binding, settings
        /// and core changes all lead to the same caption and icon refresh.
        /// </summary>
        private void ProcessOnGlobalChanged(GuiMessage msg)
        {
            if (msg.SourceUnit == null)
                return;

            if (msg.SourceUnit.Parent == this && msg.SourceUnit is GuiInput)
            {
                if (msg.Value == EnumGuiUnitChangeType.BindingChanged)
                {
                    UpdateSettingsInParamBox();
                    return;
                }

                if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
                {
                    UpdateSettingsInParamBox();
                    return;
                }

                if (msg.Value == EnumGuiUnitChangeType.CoreChanged)
                {
                    UpdateSettingsInParamBox();
                    return;
                }
            }
        }

        #endregion

        #region Inputs

        /// <summary>
        /// An input is free when it is not valid, that is, not yet linked.
        /// </summary>
        private GuiInput GetFreeInput()
        {
            return Inputs.FirstOrDefault(t => !t.IsValid);
        }

        public override bool CanAcceptLink(GuiUnit linkedGuiUnit)
        {
            // When every input is occupied, the link check and the link go to the first input.
            // Inputs.First() throws if the parameter has no inputs.
            GuiInput gi = GetFreeInput() ?? Inputs.First();
            return gi.CanAcceptLink(linkedGuiUnit);
        }

        public override void AddLink(GuiUnit linkedGuiUnit)
        {
            GuiInput gi = GetFreeInput() ?? Inputs.First();
            gi.AddLink(linkedGuiUnit);
        }

        [Browsable(false)]
        public IEnumerable<GuiInput> Inputs
        {
            get
            {
                return _Childs.OfType<GuiInput>();
            }
        }

        [Browsable(false)]
        public int InputCount
        {
            get
            {
                return CoreParameter.Inputs.Count;
            }
        }

        /// <summary>
        /// Brings the number of GuiInput children in line with the core's input count. With one
        /// child and three core inputs, the first loop adds children with indices 1 and 2. With
        /// three children and one core input, the second loop disposes the last child twice. Count
        /// is re-read after each step because Inputs is a live query over _Childs, and the removal
        /// loop ends only if Dispose takes the child out of _Childs.
        /// </summary>
        private void UpdateGuiInputsCount()
        {
            int count = Inputs.Count();

            while (count < CoreParameter.Inputs.Count)
            {
                GuiInput guiInput = new GuiInput(Measurement, count);
                guiInput.ActionOnDeleteInput = GuiInputActionOnDelete.Clear;
                AddChild(guiInput);

                count = Inputs.Count();
            }

            while (count > CoreParameter.Inputs.Count)
            {
                Inputs.ElementAt(count - 1).Dispose();
                count = Inputs.Count();
            }
        }

        #endregion

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            // Inputs are written as "Input" child nodes after the base unit state.
            SaveChildsToXml(Inputs.Cast<GuiUnit>(), dest, "Input");
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            // The inputs that already exist, one per core input after the base read, are the fixed
            // set filled from the "Input" nodes.
            LoadFixCountChildsFromXml(Inputs.Cast<GuiUnit>(), src, "Input", version);
        }

        #region GuiCommands

        void CreateGuiCommands()
        {
            _Commands.Add(new GuiCmdDeleteGuiUnit(this));
            // The settings command is kept in RunCMD as well as in the command list.
            RunCMD = new ShowParameterSettingsForm(this);
            _Commands.Add(RunCMD);
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        #endregion

        #region LinkedGraph

        [Browsable(false)]
        public GuiGraph LinkedGraph
        {
            get
            {
                return _linkedGraph.Instance;
            }
            set
            {
                _linkedGraph.Instance = value;
            }
        }

        /// <summary>
        /// The Before and After handlers move the cursor subscription from the old graph to the new
        /// one, so only the currently linked graph drives ApplyCursors.
        /// </summary>
        private void _LinkedGraph_BeforeConnectionChanged(object sender)
        {
            if (_linkedGraph.IsValid)
                _linkedGraph.Instance.OnCursorsChanged -= LinkedGraph_OnCursorsChanged;
        }
        private void _LinkedGraph_AfterConnectionChanged(object sender)
        {
            if (_linkedGraph.IsValid)
                _linkedGraph.Instance.OnCursorsChanged += LinkedGraph_OnCursorsChanged;
        }

        private void LinkedGraph_OnCursorsChanged(AxisMeasureTool sender, bool axisViewChanged)
        {
            ApplyCursors();
        }

        void LinkedGraph_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
        }

        private readonly GuiConnector<GuiGraph> _linkedGraph = new GuiConnector<GuiGraph>();

        /// <summary>
        /// Copies positions of the chosen tool's cursors into the core interval bounds. The cursor
        /// settings are 1-based. With BeginCursor 1, EndCursor 3 and a tool that has two cursors,
        /// the begin bound is cur[0] and the end bound is NaN because index 2 is out of range.
        /// </summary>
        void ApplyCursors()
        {
            if (!_linkedGraph.IsValid)
                return;

            AxisMeasureTool axisMeasureTool = _linkedGraph.Instance.AxisMeasureToolA;
            if (IntervalSettings.AttachedXTool == EnumAttachedXTool.B)
                axisMeasureTool = _linkedGraph.Instance.AxisMeasureToolB;

            // Cursor positions are pushed only in DefinedInterval mode. The tool is chosen before this
            // check, but the result is used only below it.
            if (IntervalSettings.MeasInterval != EnumMeasInterval.DefinedInterval)
                return;

            // With fewer than two cursors, the core bounds are left as they were.
            if (axisMeasureTool.CursorCount < 2)
                return;

            int ibeg = IntervalSettings.BeginCursor - 1;
            int iend = IntervalSettings.EndCursor - 1;

            List<double> cur = axisMeasureTool.Cursors;

            double begOfInterval = (ibeg < 0 || ibeg >= axisMeasureTool.CursorCount) ? double.NaN : cur[ibeg];
            CoreParameter.CurrentIntervalSettings.BeginOfInterval.Value = begOfInterval;

            double endOfInterval = (iend < 0 || iend >= axisMeasureTool.CursorCount) ? double.NaN : cur[iend];
            CoreParameter.CurrentIntervalSettings.EndOfInterval.Value = endOfInterval;
        }

        #endregion

        #region ParameterPanel

        [Browsable(false)]
        public IParameterBox ParameterBox { get; private set; }

        /// <summary>
        /// Activating the box selects this unit, which feeds back as a Selected message that sets
        /// ParameterBox.Active.
        /// </summary>
        private void _ParameterBox_OnActivate(object sender, EventArgs e)
        {
            Select();
        }

        #endregion

        #region Floaty

        /// <summary>
        /// The dialog is seeded from the current settings. On OK the type is written first and then
        /// the interval settings and averaging count. Cancel changes nothing and returns false.
        /// </summary>
        public bool ShowSettingsDlg()
        {
            using (Gui.Parameters.ParameterSettingsForm dlg = new Gui.Parameters.ParameterSettingsForm())
            {
                dlg.CurrentMeasInterval = IntervalSettings.MeasInterval;
                dlg.CurrentAttachedXTool = IntervalSettings.AttachedXTool;
                dlg.CurrentBegCursor = IntervalSettings.BeginCursor;
                dlg.CurrentEndCursor = IntervalSettings.EndCursor;
                dlg.CurrentLengthOfInterval = IntervalSettings.LengthOfInterval;
                dlg.CurrentAveragingCount = this.AveragingCount;
                dlg.ParameterType = this.CoreParameter.Type;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    CoreParameter.Type = dlg.ParameterType;
                    IntervalSettings.MeasInterval = dlg.CurrentMeasInterval;
                    IntervalSettings.AttachedXTool = dlg.CurrentAttachedXTool;
                    IntervalSettings.BeginCursor = dlg.CurrentBegCursor;
                    IntervalSettings.EndCursor = dlg.CurrentEndCursor;
                    IntervalSettings.LengthOfInterval = dlg.CurrentLengthOfInterval;
                    AveragingCount = dlg.CurrentAveragingCount;

                    // The caption is refreshed directly before the change is announced to other
                    // units.
                    UpdateSettingsInParamBox();
                    GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged);

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Builds the caption from the first input's name. In DefinedInterval mode the tool letter
        /// and cursor numbers are appended: input "U1", tool B and cursors 1 and 2 give "U1 B[1,
        /// 2]".
        /// </summary>
        private void UpdateSettingsInParamBox()
        {
            GuiInput mainInput = Inputs.First();

            ParameterBox.Caption = mainInput.Name;
            if (this.IntervalSettings.MeasInterval == EnumMeasInterval.DefinedInterval)
            {
                string strCurNo = this.IntervalSettings.AttachedXTool == EnumAttachedXTool.A ? " A" : " B";
                strCurNo += "[" + this.IntervalSettings.BeginCursor.ToString() + ", " + this.IntervalSettings.EndCursor.ToString() + "]";
                this.ParameterBox.Caption += strCurNo;
            }

            ParameterBox.ParameterIcon = Descriptor.SmallIcon;
            ParameterBox.Input1Icon = mainInput.Icon;

            // The second icon is shown only for parameters whose core has more than one input.
            // _DefaultIcon covers the case where the second child does not exist yet.
            ParameterBox.Input2IconIsVisible = this.InputCount > 1;
            if (InputCount > 1)
            {
                GuiInput input2 = Inputs.ElementAtOrDefault(1);
                ParameterBox.Input2Icon = input2 == null ? _DefaultIcon : input2.Icon;
            }
        }

        /// <summary>
        /// Invoke blocks until the re-entered call has run on the control's thread. That call
        /// repeats the disposal check before setting the value.
        /// </summary>
        private void UpdateValueInParamBox()
        {
            if (IsDisposed || IsDisposing)
                return;

            if (ParameterBox.Control.InvokeRequired)
            {
                ParameterBox.Control.Invoke(new MethodInvoker(UpdateValueInParamBox));
                return;
            }

            ParameterBox.Value = Value;
        }

        private void ParameterPanel_OnActiveChangedByUser(object sender, EventArgs e)
        {
            Select();
        }

        private IFloaty _Floaty;

        [Browsable(false)]
        public IFloaty Floaty
        {
            get
            {
                return _Floaty;
            }
        }

        #endregion

        #region Theme

        protected override void ApplyThemeInner(ThemeV3 theme)
        {
            base.ApplyThemeInner(theme);

            // The box takes the "Parameters" sub-node of the theme rather than the whole theme.
            ParameterBox.Theme = theme.NodeByPath<ThemeV3>("Parameters");
        }

        #endregion Theme

    }

    #region GuiCommands

    /// <summary>
    /// A command that opens the settings dialog of the parameter it is connected to. It reports
    /// itself disabled once that connection is no longer valid.
    /// </summary>
    public class ShowParameterSettingsForm : GuiCommand
    {
        readonly GuiConnector<GuiParameter> _connector = new GuiConnector<GuiParameter>();
        public ShowParameterSettingsForm(GuiUnit guiParameters)
        {
            FullName = "Настройки";
            Description = "Показать диалог настроек";
            _connector.GuiUnit = guiParameters;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _connector.IsValid;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            // The dialog result is not used here.
            _connector.Instance.ShowSettingsDlg();
        }

    }

    #endregion GuiCommands

}
