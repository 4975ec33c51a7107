/*
 * Plain settings for the text import, held in public fields: per-column choices, the file,
 * delimiter, line range, encoding, time source and number format.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Globalization;

namespace MeterFramework.Gui
{
    public class TxtImportSettingsOfColumn
    {  
        public enum EnumAction
        {
            ImportAsData,
            DoNotImport
        };

        public int Index;
        public EnumAction Action;
        public string Name;
        public string Units;

        public TxtImportSettingsOfColumn() : this(0) { }
        public TxtImportSettingsOfColumn(int index)
        {
            Index = index;
        }
    }

    public class TxtImportSettings
    {
        public enum EnumFileEncoding
        {
            Default,
            ASCII,
            UTF8,
            Unicode
        }


        public string File;
        public char ColumnDelimeter = '\t';
        /// <summary>
        /// The importer reads an EndLine below 1 as the last line of the file.
        /// </summary>
        public int StartLine, EndLine;
        public EnumFileEncoding FileEncoding;

        /// <summary>
        /// -1 means no time column; times are then generated from TimeOrigin plus TimeStep per row,
        /// 0 and 1 by default.
        /// </summary>
        public int ColumnOfTime = -1;
        public double TimeOrigin, TimeStep = 1;

        public TxtImportSettingsOfColumn[] ColumnsDescription;

        /// <summary>
        /// A new NumberFormatInfo is culture-independent, so the decimal separator starts as a
        /// point.
        /// </summary>
        private NumberFormatInfo _NumberFormat = new NumberFormatInfo();

        public TxtImportSettings()
        {
        }


        public Encoding GetEncoding()
        {
            switch (FileEncoding)
            {
                case EnumFileEncoding.Default:
                    return Encoding.Default;
                case EnumFileEncoding.ASCII:
                    return Encoding.ASCII;
                case EnumFileEncoding.UTF8:
                    return Encoding.UTF8;
                case EnumFileEncoding.Unicode:
                    return Encoding.Unicode;
                default:
                    return Encoding.Default;
            }
        }

        /// <summary>
        /// Excluded from XML; the separator is carried by DecimalSeparator, which has a setter.
        /// </summary>
        [XmlIgnore]
        public NumberFormatInfo NumberFormat
        {
            get { return _NumberFormat; }
        }

        public string DecimalSeparator
        {
            get { return _NumberFormat.NumberDecimalSeparator; }
            set { _NumberFormat.NumberDecimalSeparator = value; }
        }
    }
}
