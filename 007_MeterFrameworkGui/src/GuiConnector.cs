/*
 * Holds a reference from one GUI unit to another and keeps event subscriptions in step with it.
 * Setting GuiUnit detaches handlers from the old unit and raises BeforeConnectionChanged while the
 * old unit is still set. It then swaps the reference, raises AfterConnectionChanged, and attaches
 * handlers only if the new unit is valid. Change messages from the unit and from its measurement
 * are raised again, with the connector as sender, and the connector clears itself when the unit is
 * about to be disposed. A saved GUID can be stored through BindingID and resolved later with Bind;
 * the generic subclass limits validity to units of type T.
 */
using System;
using ValreNor;

namespace MeterFramework.Gui
{
    public class GuiConnector
    {
        public delegate void DelegateOnConnectionChanged(object sender);

        public delegate void DelegateOnGuiUnitChanged(object sender, GuiMessage msg);

        private GuiUnit _GuiUnit;

        /// <summary>
        /// Stores the GUID given to the BindingID setter for a later Bind; it is kept apart from
        /// the ID the getter reports.
        /// </summary>
        private Guid _BindingID = Guid.Empty;

        public GuiUnit GuiUnit
        {
            get
            {
                return _GuiUnit;
            }
            set
            {
                // Assigning the same unit returns early, so no connection events fire and handlers
                // are not attached twice.
                if (_GuiUnit == value)
                    return;
                // Handlers are detached before the swap, while _GuiUnit still points at the unit
                // they were added to.
                if (IsValid)
                    DetachHandlers();
                EmitBeforeConnectionChangedEvent();
                _GuiUnit = value;
                EmitAfterConnectionChangedEvent();
                if (IsValid == false)
                    return;
                AttachHandlers();
            }
        }

        public virtual bool IsValid
        {
            get
            {
                return GuiUnit != null;
            }
        }

        /// <summary>
        /// Asymmetric: the getter reports the connected unit's ID, not the stored value, and
        /// returns Guid.Empty until Bind connects a unit.
        /// </summary>
        public Guid BindingID
        {
            get
            {
                if (this.IsValid == false)
                    return Guid.Empty;
                return GuiUnit.ID;
            }
            set
            {
                _BindingID = value;
            }
        }

        public bool IsBinded
        {
            get
            {
                return IsValid && _BindingID.Equals(GuiUnit.ID);
            }
        }

        /// <summary>
        /// Looks up the stored GUID in the measurement and connects to whatever is found, running
        /// the full setter path with its events.
        /// </summary>
        public void Bind(GuiMeasurement meas)
        {
            GuiUnit = meas.FindByID(_BindingID, false, true);
        }

        /// <summary>
        /// Disposing the unit may already clear GuiUnit through the OnBeforeDispose handler; the
        /// final assignment leaves the connector empty either way.
        /// </summary>
        public void Dispose()
        {
            if (IsValid)
                GuiUnit.Dispose();
            GuiUnit = null;
        }

        public void Select()
        {
            if (IsValid)
                GuiUnit.Select();
        }

        private void AttachHandlers()
        {
            _GuiUnit.OnBeforeDispose += GuiUnit_OnBeforeDispose;
            _GuiUnit.OnGuiUnitChanged += _GuiUnit_OnGuiUnitChanged;
            // Measurement may be null, so its event is subscribed only when present;
            // DetachHandlers makes the same check.
            if (_GuiUnit.Measurement != null)
            {
                _GuiUnit.Measurement.OnGuiUnitChanged += _GuiMeasurement_OnGuiUnitChanged;
            }
        }

        private void DetachHandlers()
        {
            _GuiUnit.OnBeforeDispose -= GuiUnit_OnBeforeDispose;
            _GuiUnit.OnGuiUnitChanged -= _GuiUnit_OnGuiUnitChanged;
            if (_GuiUnit.Measurement != null)
            {
                _GuiUnit.Measurement.OnGuiUnitChanged -= _GuiMeasurement_OnGuiUnitChanged;
            }
        }

        private void _GuiUnit_OnGuiUnitChanged(GuiMessage msg)
        {
            EmitOnGuiUnitChangedEvent(msg);
        }

        private void _GuiMeasurement_OnGuiUnitChanged(GuiMessage msg)
        {
            EmitOnGuiMeasurementChangedEvent(msg);
        }

        /// <summary>
        /// Clearing through the property runs the full setter, so listeners get
        /// Before/AfterConnectionChanged when the target is disposed.
        /// </summary>
        private void GuiUnit_OnBeforeDispose(object obj)
        {
            GuiUnit = null;
        }

        public event DelegateOnGuiUnitChanged OnGuiUnitChanged;

        public event DelegateOnGuiUnitChanged OnGuiMeasurementChanged;

        private void EmitOnGuiUnitChangedEvent(GuiMessage msg)
        {
            if (this.OnGuiUnitChanged != null)
                this.OnGuiUnitChanged(this, msg);
        }

        private void EmitOnGuiMeasurementChangedEvent(GuiMessage msg)
        {
            if (this.OnGuiMeasurementChanged != null)
                this.OnGuiMeasurementChanged(this, msg);
        }

        public event DelegateOnConnectionChanged BeforeConnectionChanged;
        public event DelegateOnConnectionChanged AfterConnectionChanged;
        private void EmitBeforeConnectionChangedEvent()
        {
            if (BeforeConnectionChanged != null)
                BeforeConnectionChanged(this);
        }
        private void EmitAfterConnectionChangedEvent()
        {
            if (AfterConnectionChanged != null)
                AfterConnectionChanged(this);
        }
    }

    public class GuiConnector<T> : GuiConnector
    {
        public T Instance
        {
            get
            {
                // The cast goes through object so that an unconstrained T can be produced from a
                // GuiUnit.
                return (IsValid) ? (T)(GuiUnit as object) : default(T);
            }
            set
            {
                GuiUnit = value as GuiUnit;
            }
        }

        /// <summary>
        /// A unit of another type counts as not connected, so handlers are not attached and
        /// Instance returns default(T).
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (GuiUnit as object) is T;
            }
        }
    }
}
