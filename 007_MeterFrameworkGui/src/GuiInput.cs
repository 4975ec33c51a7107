/*
 * One input slot of a parent unit, tied by InputIndex to the parent's core inputs and by a typed
 * connector to the GuiOutput feeding it. Changing the connection disconnects the old core input
 * before the swap, creates the core link afterwards, and then reports BindingChanged. An input
 * whose ActionOnDeleteInput is Delete disposes itself when it is left without an output. Its name
 * and icons are taken from the connected output. On load, the output's GUID is read into the
 * connector and resolved later by BindBefore.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor.Xml;
using MeterFramework.Core;
using MeterFramework.Core.Signal;

namespace MeterFramework.Gui
{
    [GuidAttribute("84AEAB38-BBA6-4B3B-9043-F85BA6FC3E24")]
    public class GuiInput : GuiUnit
    {
        protected GuiConnector<GuiOutput> _Connector;
        /// <summary>
        /// Decides whether losing the output disposes this input; the graph sets Delete on every
        /// input it creates.
        /// </summary>
        public GuiInputActionOnDelete ActionOnDeleteInput;

        public GuiInput(GuiMeasurement measurement, int index)
            : base(measurement)
        {
            _ObjectType = "Вход";
            InputIndex = index;
            _Connector = new GuiConnector<GuiOutput>();
            _Connector.OnGuiUnitChanged += Connector_OnGuiUnitChanged;
            _Connector.BeforeConnectionChanged += Connector_BeforeConnectionChanged;
            _Connector.AfterConnectionChanged += Connector_AfterConnectionChanged;
            CreateGuiCommands();
        }

        /// <summary>
        /// AfterConnectionChanged is unhooked before the connector is cleared, so clearing cannot
        /// re-enter Dispose through the Delete action. BeforeConnectionChanged still runs and
        /// disconnects the core input.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Connector.AfterConnectionChanged -= Connector_AfterConnectionChanged;
                _Connector.GuiUnit = null;
            }
            base.Dispose(disposing);
        }

        [Browsable(false)]
        public override CoreUnit CoreUnit
        {
            // The input has no core unit of its own and uses the parent's; InputIndex picks its
            // slot there.
            get { return Parent.CoreUnit; }
        }

        [Browsable(false)]
        public int InputIndex { get; protected set; }

        [Browsable(false)]
        public BaseSignal Signal
        {
            get { return CoreUnit.Inputs[InputIndex].Signal; }
        }

        public override Image ActiveIcon
        {
            get
            {
                if (IsValid == false)
                    return _DefaultIcon;
                return Output.ActiveIcon;
            }
        }

        public override Image InactiveIcon
        {
            get
            {
                if (IsValid == false)
                    return _DefaultIcon;
                return Output.InactiveIcon;
            }
        }

        /// <summary>
        /// Mirrors the output's name, or a not-set label when unbound; assigning a value throws.
        /// </summary>
        [ReadOnly(true)]
        public override string Name
        {
            get
            {
                if (IsValid)
                    return Output.Name;
                return GuiResources.GuiMsgNotSet;
            }
            set
            {
                throw new NotImplementedException("STR_ Read only");
            }
        }

        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);

            // An unbound input writes no OutputID, and reading such XML back stores Guid.Empty.
            if (IsValid)
                XMLLib.AddXmlNode(dest, "OutputID", _Connector.BindingID);
        }

        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);

            XmlNode child = XMLLib.GetXmlNode(src, "OutputID");
            if (child != null)
                _Connector.BindingID = XMLLib.NodeToGuid(child);
            else
                _Connector.BindingID = Guid.Empty;
        }

        protected override void BindBefore()
        {
            // Resolves the GUID read from XML into a live output, which triggers the core link
            // through the connection events.
            _Connector.Bind(Measurement);
        }

        [Browsable(false)]
        public bool IsValid
        {
            get { return _Connector.IsValid; }
        }

        [Browsable(false)]
        public GuiOutput Output
        {
            get
            {
                return _Connector.Instance;
            }
            set
            {
                _Connector.Instance = value;
            }
        }

        [Browsable(false)]
        public Guid OutputID
        {
            get
            {
                return IsValid ? Output.ID : (Guid.Empty);
            }
        }

        protected void Connector_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            // Only settings changes from the connected output itself are passed on, as this
            // input's own SettingsChanged.
            if (msg.SourceUnit != _Connector.GuiUnit)
                return;

            if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
                GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged);
        }

        protected void Connector_BeforeConnectionChanged(object sender)
        {
            if (IsValid)
            {
                // Runs while the old output is still connected, so the core input is detached
                // before the reference changes.
                CoreUnit.NetUnit.DisconnectInput(InputIndex);
            }
        }

        protected void Connector_AfterConnectionChanged(object sender)
        {
            // With the Delete action, an input left without an output removes itself and reports
            // no binding change.
            if (IsValid == false && ActionOnDeleteInput == GuiInputActionOnDelete.Delete)
            {
                Dispose();
                return;
            }
            if (IsValid)
            {
                // Links the output's core slot to this input's slot in the parent's core unit.
                Measurement.CoreScheme.CreateLink(Output.CoreUnit, Output.OutputIndex, CoreUnit, InputIndex);
            }
            GuiUnitChanged(EnumGuiUnitChangeType.BindingChanged);
        }

        public override bool CanLinked
        {
            get { return true; }
        }

        public override bool CanAcceptLink(GuiUnit linkedGuiUnit)
        {
            return linkedGuiUnit is GuiOutput || linkedGuiUnit is GuiInput;
        }

        public override void AddLink(GuiUnit linkedGuiUnit)
        {
            // Linking from another input connects to that input's output instead, so inputs never
            // feed from inputs; an unbound source gives null and disconnects.
            if (linkedGuiUnit is GuiInput)
                linkedGuiUnit = ((GuiInput)linkedGuiUnit).Output;

            // Relinking to the current output returns early and raises no connection events.
            if (_Connector.GuiUnit == linkedGuiUnit)
                return;

            _Connector.GuiUnit = linkedGuiUnit;
        }

        private void CreateGuiCommands()
        {
            this._Commands.Add(new GuiCmdDeleteGuiInput(this));
        }
    }

    public class GuiCmdDeleteGuiInput : GuiCmdDelete
    {
        private readonly GuiInput _input;

        public GuiCmdDeleteGuiInput(GuiInput input)
        {
            this._input = input;
        }

        public override bool Enabled
        {
            get
            {
                return _Enabled && _input != null;
            }
            set
            {
                _Enabled = value;
            }
        }

        protected override void DoExecute()
        {
            // Clearing Output runs the connector's disconnect path; with the Delete action, the
            // input then disposes itself.
            _input.Output = null;
        }
    }
}
