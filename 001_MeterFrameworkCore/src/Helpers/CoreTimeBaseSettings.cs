/*
 * Holds three optional time-base settings, where a null setting is absent, and IsNull is true only
 * when all three are null. SaveToXml writes one child node per present setting. LoadFromXml
 * updates only settings that exist both on the object and in the XML. Missing nodes therefore
 * leave values unchanged, and XML cannot create a setting.
 */
using ValreNor;
using ValreNor.Xml;
using System.Xml;

namespace MeterFramework.Core.Helpers
{
    public class CoreTimeBaseSettings: ICoreTimeBaseSettings
    {
        public CoreTimeBaseSettings()
        {
            DataSize = null;
            PrePostHist = null;
            SamplingTime = null;
        }

        public ISettingsAsValue<int> DataSize { get; set; }
        public ISettingsAsValue<int> PrePostHist { get; set; }
        public ISettingsAsValue<double> SamplingTime { get; set; }

        public bool IsNull { get { return ((SamplingTime == null) && (DataSize == null) && (PrePostHist == null)); } }

        /// <summary>
        /// Explicit implementations give interface users read-only access to the same objects the
        /// public setters replace.
        /// </summary>
        ISettingsAsValue<int> ICoreTimeBaseSettings.DataSize { get { return this.DataSize; } }
        ISettingsAsValue<int> ICoreTimeBaseSettings.PrePostHist { get { return this.PrePostHist; } }
        ISettingsAsValue<double> ICoreTimeBaseSettings.SamplingTime { get { return this.SamplingTime; } }

        public static string ClassType { get { return typeof(CoreTimeBaseSettings).FullName; } }

        public void SaveToXml(XmlNode destNode)
        {
            if (DataSize != null)
                XMLLib.AddXmlNode(destNode, "DataSize", DataSize.Value);
            if (PrePostHist != null)
                XMLLib.AddXmlNode(destNode, "PrePostHist", PrePostHist.Value);
            if (SamplingTime != null)
                XMLLib.AddXmlNode(destNode, "SamplingTime", SamplingTime.Value);
        }
        public void LoadFromXml(XmlNode sourceNode)
        {
            XmlNode dsNode = XMLLib.GetXmlNode(sourceNode, "DataSize");
            if ((dsNode != null) && (DataSize != null))
                DataSize.Value = XMLLib.NodeToInt32(dsNode);
            dsNode = XMLLib.GetXmlNode(sourceNode, "PrePostHist");
            if ((dsNode != null) && (PrePostHist != null))
                PrePostHist.Value = XMLLib.NodeToInt32(dsNode);
            dsNode = XMLLib.GetXmlNode(sourceNode, "SamplingTime");
            if ((dsNode != null) && (SamplingTime != null))
                SamplingTime.Value = XMLLib.NodeToDouble(dsNode);
        }
    }
}
