/*
 * GuiUnitWithName gives a GUI unit a stored, editable name in place of the fixed ObjectType name.
 * Each real change raises SettingsChanged, and the name is saved and loaded as a "Name" child node
 * next to the base XML data. It also shares three coloured point painters.
 */
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Gui.Helpers;
using System.ComponentModel;
using System.Xml;

namespace MeterFramework.Gui
{
    public class GuiUnitWithName : GuiUnit
    {
        /// <summary>
        /// Default until a name is set or loaded.
        /// </summary>
        protected string _Name = "No name";

        /// <summary>
        /// All three painters share the offset X 0, Y 13.
        /// </summary>
        protected static readonly ImagePainter _RedPointPainter = new ImagePainter(GuiResources.RedPoint_10px) { X = 0, Y = 13 };
        protected static readonly ImagePainter _OrangePointPainter = new ImagePainter(GuiResources.OrangePoint_10px) { X = 0, Y = 13 };
        protected static readonly ImagePainter _GreenPointPainter = new ImagePainter(GuiResources.GreenPoint_10px) { X = 0, Y = 13 };

        protected GuiUnitWithName(GuiMeasurement measurement)
            : base(measurement)
        {
        }

        #region Name => [Название справочника]
        [Browsable(true), ReadOnly(false)]
        public override string Name
        {
            get
            {
                return _Name;
            }

            // Setting an equal name returns early, with no SettingsChanged message.
            set
            {
                if (_Name == value)
                    return;

                _Name = value;
                GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged);
            }
        }

        /// <summary>
        /// The editable state comes from the ReadOnlyAttribute on Name, which is ReadOnly(false)
        /// here. If no such attribute is found, the name counts as not editable.
        /// </summary>
        public override bool GetEnabledOfName()
        {
            var attribute = ReflectionLib.GetPropertyAttribute(this, "Name", typeof(ReadOnlyAttribute)) as ReadOnlyAttribute;
            if (attribute == null)
                return false;
            return !attribute.IsReadOnly;
        }
        #endregion

        #region GuiUnit
        public override void WriteToXml(XmlNode dest)
        {
            base.WriteToXml(dest);
            XMLLib.AddXmlNode(dest, "Name", Name);
        }

        /// <summary>
        /// Name is set only when a "Name" node exists; otherwise the current name is kept.
        /// </summary>
        public override void ReadFromXml(XmlNode src, string version)
        {
            base.ReadFromXml(src, version);
            var nm = XMLLib.GetXmlNode(src, "Name");
            if (nm != null)
                Name = XMLLib.NodeToString(nm);
        }
        #endregion
    }
}
