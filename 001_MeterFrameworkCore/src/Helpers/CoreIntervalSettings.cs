/*
 * Holds four optional interval settings and copies their values to and from XML child nodes named
 * after each property. A null property means the setting is not offered, and IsNull is true only
 * when all four are null, as right after construction. Saving writes nodes only for non-null
 * settings. Loading only fills settings that already exist, so the setting objects, with their
 * limits or lists, must be assigned before LoadFromXml is called.
 */
using System;
using System.Xml;
using ValreNor.Xml;

namespace MeterFramework.Core.Helpers
{
	public class CoreIntervalSettings : ICoreIntervalSettings
	{
		public CoreIntervalSettings()
		{
			MeasInterval = null;
			LengthOfInterval = null;
			BeginOfInterval = null;
			EndOfInterval = null;
		}

		public SettingsAsListOfCodes<EnumMeasInterval> MeasInterval { get; set; }

		public SettingsAsValue<double> LengthOfInterval { get; set; }

		public SettingsAsValue<double> BeginOfInterval { get; set; }

		public SettingsAsValue<double> EndOfInterval { get; set; }

		public bool IsNull
		{
			get { return MeasInterval == null && LengthOfInterval == null && BeginOfInterval == null && EndOfInterval == null; }
		}

		public static string ClassType
		{
			get { return typeof(CoreIntervalSettings).FullName; }
		}

		public void SaveToXml(XmlNode destNode)
		{
			if (MeasInterval != null)
				XMLLib.AddXmlNode(destNode, "MeasInterval", (Enum)MeasInterval.Value);
			if (LengthOfInterval != null)
				XMLLib.AddXmlNode(destNode, "LengthOfInterval", LengthOfInterval.Value);
			if (BeginOfInterval != null)
				XMLLib.AddXmlNode(destNode, "BeginOfInterval", BeginOfInterval.Value);
			if (EndOfInterval != null)
				XMLLib.AddXmlNode(destNode, "EndOfInterval", EndOfInterval.Value);
		}

		public void LoadFromXml(XmlNode sourceNode)
		{
			XmlNode node = XMLLib.GetXmlNode(sourceNode, "MeasInterval");
			// A missing node or a null setting keeps the current value. For MeasInterval the
			// assignment stores the list index of the loaded value, or code 0 when the value is
			// not in that setting's list.
			if (node != null && MeasInterval != null)
				MeasInterval.Value = (EnumMeasInterval)XMLLib.NodeToEnum(node, EnumMeasInterval.WholeInterval);
			node = XMLLib.GetXmlNode(sourceNode, "LengthOfInterval");
			if (node != null && LengthOfInterval != null)
				LengthOfInterval.Value = XMLLib.NodeToDouble(node);
			node = XMLLib.GetXmlNode(sourceNode, "BeginOfInterval");
			if (node != null && BeginOfInterval != null)
				BeginOfInterval.Value = XMLLib.NodeToDouble(node);
			node = XMLLib.GetXmlNode(sourceNode, "EndOfInterval");
			if (node != null && EndOfInterval != null)
				EndOfInterval.Value = XMLLib.NodeToDouble(node);
		}

		/// <summary>
		/// These getter-only interface views return the same objects, so interface users can change
		/// the values but cannot replace the setting objects.
		/// </summary>
		ISettingsAsValue<EnumMeasInterval> ICoreIntervalSettings.MeasInterval { get { return MeasInterval; } }
		ISettingsAsValue<double> ICoreIntervalSettings.LengthOfInterval { get { return LengthOfInterval; } }
		ISettingsAsValue<double> ICoreIntervalSettings.BeginOfInterval { get { return BeginOfInterval; } }
		ISettingsAsValue<double> ICoreIntervalSettings.EndOfInterval { get { return EndOfInterval; } }
	}
}
