/*
 * Abstract base for objects that add savable settings to a CoreUnit, loaded and saved through XML,
 * and report setting changes back through that unit as SettingsChanged events.
 */
using System.Xml;

namespace MeterFramework.Core {
    public abstract class CoreExtender {
        private CoreUnit _ExtendedUnit;

        public abstract void ApplayChanges();
        public abstract void SaveToXml( XmlNode destNode );
        public abstract void LoadFromXml( XmlNode sourceNode );


        public CoreExtender( CoreUnit extendedUnit ) {
            _ExtendedUnit = extendedUnit;
        }

        public void EmitOnSettingsChangedEvent() {
            _ExtendedUnit.EmitOnCoreUnitChangedEvent( EnumCoreUnitChangeType.SettingsChanged );
        }
    }
}
