/*
 * Holds the on/off flag, multiplier and offset of a transform owned by a GuiOutput, for
 * property-grid editing and for saving to and loading from XML. The offset is stored divided by
 * the multiplier, so B always reads as A times the hidden Beta, and changing A rescales B. Each
 * setter that changes a value calls the owner's ApplayTransform. LoadFromXml fills the fields
 * directly and calls it once at the end.
 */
using System.Xml;
using ValreNor.Xml;
using System.ComponentModel.Design;
using System.ComponentModel;
using MeterFramework.Gui.Localization;

namespace MeterFramework.Gui.Helpers
{
    [LocalizationResource(typeof(StrResources))]
    [TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GuiLinearTransform
    {
        /// <summary>
        /// Ссылка на GuiOutput
        /// </summary>
        GuiOutput _GuiOutput;
        /// <summary>
        /// Включен
        /// </summary>
        bool _Enabled;
        /// <summary>
        /// Смещение
        /// </summary>
        float _beta;
        /// <summary>
        /// Множитель
        /// </summary>
        float _a = 1;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="guiOutput">GuiOutput</param>
        public GuiLinearTransform(GuiOutput guiOutput)
        {
            _GuiOutput = guiOutput;
        }

        /// <summary>
        /// Включено преобразование
        /// </summary>
        [Localizable(true)]
        [TypeConverterAttribute(typeof(BooleanTypeConverterForLocalization))]
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Returning on an unchanged value skips a needless ApplayTransform call on the
                // owner.
                if (Enabled == value) return;
                _Enabled = value;
                _GuiOutput.ApplayTransform();
            }
        }

        /// <summary>
        /// Множитель
        /// </summary>
        [Localizable(true)]
        public float A
        {
            get
            {
                return _a;
            }
            set
            {
                if (A == value) return;
                _a = value;
                _GuiOutput.ApplayTransform();
            }
        }
        /// <summary>
        /// Смещение
        /// </summary>
        [Localizable(true)]
        public float B
        {
            get
            {
                // Derived on each read: with A = 2 and Beta = 3, B reads 6, and setting A to 4
                // makes it 12 with Beta unchanged.
                return A * Beta;
            }
            set
            {
                // Stores the offset divided by the current multiplier, so B = 6 with A = 2 gives
                // Beta = 3. Beta's setter then reapplies the transform.
                Beta = value / A;
            }
        }

        float Beta
        {
            get
            {
                return _beta;
            }
            set
            {
                if (Beta == value) return;
                _beta = value;
                _GuiOutput.ApplayTransform();
            }
        }


        /// <summary>
        /// Представить объект
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Enabled)
                return GuiResources.GuiLinearTransform_On;
            return GuiResources.GuiLinearTransform_Off;
        }

        /// <summary>
        /// Сохраняет настройки в XM узле
        /// </summary>
        /// <param name="destNode">XM узел для сохранения</param>
        public void SaveToXml(XmlNode destNode)
        {
            XMLLib.AddXmlNode(destNode, "Multiplier", A);
            // Writes B rather than Beta, so the XML holds the offset as displayed, and LoadFromXml
            // divides it back by the multiplier.
            XMLLib.AddXmlNode(destNode, "Offset", B);
            XMLLib.AddXmlNode(destNode, "Enabled", Enabled);
        }

        /// <summary>
        /// Загружает настройки из XmlNode
        /// </summary>
        /// <param name="sourceNode">XmlNode с настройками</param>
        public void LoadFromXml(XmlNode sourceNode)
        {
            XmlNode xmlNode = XMLLib.GetXmlNode(sourceNode, "Multiplier");
            if (xmlNode != null)
            {
                // Writing the field, not A, avoids a reapply per property. One ApplayTransform
                // call follows at the end.
                _a = (float)XMLLib.NodeToDouble(xmlNode);
            }
            xmlNode = XMLLib.GetXmlNode(sourceNode, "Offset");
            if (xmlNode != null)
            {
                // Multiplier must be read first: Multiplier 2 and Offset 6 give _beta 3. Without a
                // Multiplier node the earlier _a is used.
                _beta = (float)XMLLib.NodeToDouble(xmlNode) / _a;
            }
            xmlNode = XMLLib.GetXmlNode(sourceNode, "Enabled");
            if (xmlNode != null)
            {
                _Enabled = XMLLib.NodeToBool(xmlNode);
            }
            // Runs even when no node was found, so the owner reapplies once per load.
            _GuiOutput.ApplayTransform();
        }
    }
}
