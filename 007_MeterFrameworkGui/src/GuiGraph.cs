/*
 * A graph sheet in the measurement tree. It wraps a CoreView from the core scheme, shows its
 * inputs as curves in a dockable GraphPanelWithParams, and keeps a GuiParameters child alongside
 * them. Each GuiInput child maps by index to a CoreView input and to one curve. Adding a link
 * therefore grows the core input count, creates the matching GuiInput and curve, and then binds
 * it. The graph redraws on CoreView updates and follows change messages from across the
 * measurement to keep curve selection, removal and settings in step with its inputs. Loading from
 * XML rebuilds inputs through AddLink(null) and holds back the panel's own XML until BindAfter,
 * when the inputs have been bound to their outputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using BrireDex.Theme;
using ValreNor.IO;
using ValreNor.Xml;
using Altalia.GraphComponent;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using MeterFramework.Core;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    [GuidAttribute("B09FE9B8-6A7A-40EF-AEA1-8727DCA51346")]
    public class GuiGraph : GuiUnitWithName
    {
        private static readonly Image _ActiveIcon = GuiResources.ICO24_Graph;
        private static readonly Image _InactiveIcon = GuiResources.ICO24_Graph;
        private CoreView _CoreView;
        private XmlNode _xmlGraphPanel;
        private GraphPanelWithParams _graphPanel;
        /// <summary>
        /// Same scale as GraphPanel.TrackRange, which the TrackRange property divides by 60 for
        /// display, so 60 shows as 1.
        /// </summary>
        public static double DefaultTrackRange = 60;

        /// <summary>
        /// With a null coreView a new one is created in the measurement's scheme. With an existing
        /// one, one GuiInput and curve is made for each core input already present.
        /// </summary>
        public GuiGraph(GuiMeasurement measurement, CoreView coreView)
           : base(measurement)
        {
            _ObjectType = GuiResources.GuiGraph_GuiGraph_Sheet ?? "";
            _Name = GuiResources.GuiGraph_GuiGraph_Sheet ?? "";
            _graphPanel = new GraphPanelWithParams(this);
            _graphPanel.Text = Name;
            GraphPanel.TrackRange = DefaultTrackRange;

            NewIDApply();
            _CoreView = coreView;
            if (_CoreView == null)
                _CoreView = new CoreView(measurement.CoreScheme);

            for (int i = 0; i < _CoreView.Inputs.Count; i++)
            {
                GuiInput child = new GuiInput(Measurement, i);
                // Delete makes the input dispose itself once it is left without an output.
                child.ActionOnDeleteInput = GuiInputActionOnDelete.Delete;
                AddChild(child);
                GraphPanel.AddCurve(child);
            }
            _CoreView.OnUpdateView += CoreView_OnUpdateView;

            Parameters = new GuiParameters(Measurement, _graphPanel.ParametersPanel, _graphPanel.InnerDockPanel);
            AddChild(Parameters);
            ApplyTheme(Measurement.Theme);

            CreateGuiCommands();
            // Subscribed last and removed in Dispose, so a disposed graph stops receiving
            // measurement messages.
            Measurement.OnGuiUnitChanged += ProcessOnGlobalChanged;
        }

        public GuiGraph(GuiMeasurement measurement)
           : this(measurement, null)
        {
        }

        /// <summary>
        /// Event handlers are removed before base.Dispose; the panel is closed and the CoreView
        /// disposed only after it returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Measurement.OnGuiUnitChanged -= ProcessOnGlobalChanged;
                _CoreView.OnUpdateView -= CoreView_OnUpdateView;
            }
            base.Dispose(disposing);
            if (disposing)
            {
                _graphPanel.Close();
                _graphPanel = null;
                _CoreView.Dispose();
                _CoreView = null;
            }
        }

        [Browsable(false)]
        public override CoreUnit CoreUnit
        {
            get { return _CoreView; }
        }

        /// <summary>
        /// synch selects an immediate forced redraw over the ordinary data-changed notification.
        /// </summary>
        private void CoreView_OnUpdateView(CoreUnit sender, bool synch)
        {
            if (synch == true)
                GraphControl.DataChangedForceRedraw();
            else
                GraphControl.DataChanged();
        }

        public override Image ActiveIcon
        {
            get
            {
                return _ActiveIcon;
            }
        }

        public override Image InactiveIcon
        {
            get
            {
                return _InactiveIcon;
            }
        }

        /// <summary>
        /// Does nothing for units that are not graphs.
        /// </summary>
        public static void NotifyGraphToDoFitToWindow(GuiUnit guiUnit)
        {
            GuiGraph graph = guiUnit as GuiGraph;
            if (graph == null) return;
            graph.GraphControl.FitToWindow();
        }

        public override bool CanAcceptLink(GuiUnit linkedGuiUnit)
        {
            return linkedGuiUnit is GuiOutput || linkedGuiUnit is GuiInput;
        }

        /// <summary>
        /// Adds one core input, so the new GuiInput's index Inputs.Count - 1 is the slot just
        /// created; with 2 inputs, the new one gets index 2. With null the input stays unbound,
        /// which ReadFromXml relies on.
        /// </summary>
        public override void AddLink(GuiUnit linkedGuiUnit)
        {
            CoreUnit.SetInputsCount(CoreUnit.Inputs.Count + 1);
            GuiInput input = new GuiInput(Measurement, CoreUnit.Inputs.Count - 1);
            input.ActionOnDeleteInput = GuiInputActionOnDelete.Delete;
            AddChild(input);
            GraphPanel.AddCurve(input);
            input.AddLink(linkedGuiUnit);
        }

        public void AddAllSignals(IEnumerable<GuiOutput> outputs)
        {
            foreach (var output in outputs)
            {
                AddLink(output);
            }
        }

        /// <summary>
        /// The same handler is added to both measuring-tool cursors, so it fires for either.
        /// </summary>
        public event AxisMeasureTool.OnCursorsUpdated OnCursorsChanged
        {
            add
            {
                AxisMeasureToolA.CursorsUpdated += value;
                AxisMeasureToolB.CursorsUpdated += value;
            }
            remove
            {
                AxisMeasureToolA.CursorsUpdated -= value;
                AxisMeasureToolB.CursorsUpdated -= value;
            }
        }

        [Browsable(false)]
        public GraphControl GraphControl
        {
            get
            {
                return GraphPanel.GraphControl;
            }
        }

        [Browsable(false)]
        public AxisMeasureTool AxisMeasureToolA
        {
            get
            {
                return GraphPanel.AxisMeasureToolA;
            }
        }
        [Browsable(false)]
        public AxisMeasureTool AxisMeasureToolB
        {
            get
            {
                return GraphPanel.AxisMeasureToolB;
            }
        }

        /// <summary>
        /// Text form of the track range. The getter divides the panel value by 60 (90 becomes 1.5
        /// before formatting with the unit suffix), and the setter parses the text and multiplies
        /// by 60. An unchanged string returns without raising SettingsChanged.
        /// </summary>
        [Localizable(true)]
        [System.ComponentModel.Category("Settings")]
        public string TrackRange
        {
            get
            {
                return FloatNumberFormatter.ToString(GraphPanel.TrackRange / 60, "мин");
            }
            set
            {
                if (this.TrackRange == value)
                    return;

                GraphPanel.TrackRange = FloatNumberFormatter.ToDouble(value, "мин") * 60;
                GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged);
            }
        }

        /// <summary>
        /// RunCMD is set to the show-sheet command, which is also listed with the delete and
        /// properties commands.
        /// </summary>
        private void CreateGuiCommands()
        {
            this._Commands.Add(new GuiCmdDeleteGuiUnit(this));
            this.RunCMD = new GuiCmdShowGraph(this);
            this._Commands.Add(this.RunCMD);
            this._Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }

        [Browsable(false)]
        public IEnumerable<GuiInput> Inputs
        {
            get
            {
                return _Childs.OfType<GuiInput>();
            }
        }

        protected override void ProcessOnLocalChanged(GuiMessage msg)
        {
            base.ProcessOnLocalChanged(msg);

            // The tab caption is refreshed from Name only on SettingsChanged messages.
            if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
            {
                // Padding the tab caption with spaces only in the Velrelor view.
                if (GuiView.View == EnumGuiView.Velrelor)
                    _graphPanel.Text = "   " + Name + "   ";
                else
                    _graphPanel.Text = Name;
            }
        }

        /// <summary>
        /// Receives messages from every unit in the measurement; a message with no source is
        /// ignored.
        /// </summary>
        private void ProcessOnGlobalChanged(GuiMessage msg)
        {
            if (msg.SourceUnit == null)
                return;

            if (msg.Value == EnumGuiUnitChangeType.BeforeStart)
            {
                // Before a run, logger mode is switched on exactly when the measurement is in
                // Meter mode.
                GraphPanel.LoggerMode = (Measurement.MeasurementMode == EnumMeasurementMode.Meter);
            }
            else if (msg.Value == EnumGuiUnitChangeType.Selected)
            {
                // A selected input of this graph selects its own curve. Otherwise the first bound
                // input fed by the selected output is chosen, and null is passed when none
                // matches.
                if (msg.SourceUnit.Parent == this
                    && msg.SourceUnit is GuiInput)
                {
                    GraphPanel.SelectCurve(msg.SourceUnit as GuiInput);
                }
                else
                {
                    var input = Inputs.FirstOrDefault(
                        (i) => i.IsValid && i.Output == msg.SourceUnit);
                    GraphPanel.SelectCurve(input);
                }
            }
            // Curve upkeep applies only to this graph's own inputs. On BindingChanged the curve
            // source is updated before its display settings.
            if (msg.SourceUnit.Parent == this && msg.SourceUnit is GuiInput)
            {
                if (msg.Value == EnumGuiUnitChangeType.BeforeRemove)
                    GraphPanel.DeleteCurve(msg.SourceUnit as GuiInput);
                else if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
                    GraphPanel.UpdateCurve(msg.SourceUnit as GuiInput);
                else if (msg.Value == EnumGuiUnitChangeType.BindingChanged)
                {
                    GraphPanel.UpdateCurveSource(msg.SourceUnit as GuiInput);
                    GraphPanel.UpdateCurve(msg.SourceUnit as GuiInput);
                }
            }
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            // Write order: track range, parameters, one Input element per input, then the panel.
            XMLLib.AddXmlNode(dest, "TrackRange", GraphPanel.TrackRange);
            Parameters.WriteToXml(XMLLib.AddXmlNode(dest, "Parameters"));

            SaveChildsToXml(Inputs.Cast<GuiUnit>(), dest, "Input");
            GraphPanel.WriteToXml(XMLLib.AddXmlNode(dest, "GraphPanel"));
        }

        /// <summary>
        /// Each saved Input element adds an unbound input through AddLink(null), and that input
        /// reads its own settings, including the output GUID that its BindBefore resolves later.
        /// </summary>
        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);
            XmlNode child = XMLLib.GetXmlNode(src, "TrackRange");
            if (child != null)
                GraphPanel.TrackRange = XMLLib.NodeToDouble(child);

            child = XMLLib.GetXmlNode(src, "Parameters");
            if (child != null)
                Parameters.ReadFromXml(child, version);

            XmlNodeList list = src.SelectNodes("Input");
            // With no saved inputs the method returns before reading the GraphPanel node, so such
            // a graph keeps its panel defaults.
            if (list.Count < 1) return;
            for (int i = 0, icount = list.Count; i < icount; i++)
            {
                AddLink(null);
                Inputs.Last().ReadFromXml(list[i], version);
            }
            _xmlGraphPanel = XMLLib.GetXmlNode(src, "GraphPanel");
        }

        /// <summary>
        /// Panel settings are applied after binding, when the curves already have their sources;
        /// the stored node is cleared so it is applied only once.
        /// </summary>
        protected override void BindAfter()
        {
            if (_xmlGraphPanel != null)
            {
                GraphPanel.ReadFromXml(_xmlGraphPanel, null);
                _xmlGraphPanel = null;
            }
        }

        [Browsable(false)]
        public GraphPanel GraphPanel
        {
            get
            {
                return _graphPanel.GraphPanel;
            }
        }

        [Browsable(false)]
        public override BuiltInPanel BuiltInPanel
        {
            get
            {
                return _graphPanel;
            }
        }

        /// <summary>
        /// Invalidating after docking makes the graph repaint in its new host.
        /// </summary>
        public override void ShowBuiltInPanel(DockState initDockState)
        {
            base.ShowBuiltInPanel(initDockState);
            GraphPanel.GraphControl.Invalidate(false);
        }

        protected override void ApplyThemeInner(ThemeV3 theme)
        {
            base.ApplyThemeInner(theme);
            // Graph colours come from the theme's "Graphs" sub-node.
            GraphPanel.Theme = theme.NodeByPath<ThemeV3>("Graphs");
        }

        [Browsable(false)]
        public GuiParameters Parameters { get; protected set; }
    }
}
