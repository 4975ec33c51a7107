/*
 * Holds the display and data-source settings of one table column: the source tables, short name,
 * units, description, group, value formatter, persistence flag, jump-info flag and interpolation
 * mode. Settings come from the full constructor or the properties. A column can also be duplicated
 * from a template, which copies every field except Tag and clones the formatter. Name and ToString
 * build display strings from the stored parts. IsPersistent and InterpolationType have no setters,
 * so only a constructor fixes them.
 */
using Altalia.Common;
using Altalia.Signals;

namespace Altalia.GraphComponent.Table
{
    public class ColumnConfig
    {
        /// <summary>
        /// Interpolation mode stored per column and exposed through InterpolationType;
        /// CreateTimeColumn picks Stepwise.
        /// </summary>
        public enum Interpolation
        {
            None = 0,
            Stepwise = 1
        }

        private IDataSourceTable _src;
        /// <summary>
        /// Second source table, set only through SubDataSource or copied from a template; no
        /// constructor parameter takes it.
        /// </summary>
        private IDataSourceTable _subSrc;

        private string _shortName = string.Empty;
        private string _units = string.Empty;
        private string _description = string.Empty;
        private ValueFormater _format;
        private string _group = string.Empty;
        private bool _isPersistent;
        private Interpolation _interpolationType;
        /// <summary>
        /// Признак реализации через интерфейс IColumnNumberer получения информации о точке графика по номеру столбца в таблице
        /// </summary>
        public bool _supportJumpInfo;
        /// <summary>
        /// Любые данные, привязанные к колонке 
        /// </summary>
        public object Tag;

        /// <summary>
        /// Leaves the sources, format and Tag null and the string fields empty, so Name returns an
        /// empty string until ShortName is set.
        /// </summary>
        public ColumnConfig()
        {
        }

        /// <summary>
        /// Null units or group are stored as empty strings so those properties start out non-null;
        /// the name is stored as given and the description stays empty.
        /// </summary>
        public ColumnConfig(IDataSourceTable src, string name, string units, string group,
            ValueFormater format, bool isPersistent, bool supportJumpInfo, Interpolation interpolType)
        {
            _src = src;
            _shortName = name;
            _units = units ?? string.Empty;
            _group = group ?? string.Empty;
            _format = format;
            _isPersistent = isPersistent;
            _supportJumpInfo = supportJumpInfo;
            _interpolationType = interpolType;
        }

        public ColumnConfig(ColumnConfig template)
        {
            _src = template._src;
            _subSrc = template._subSrc;
            _shortName = template._shortName;
            _units = template._units;
            _description = template._description;
            // The format is cloned so the copy can be reformatted independently. A template with a
            // null format gives a copy with a null format.
            _format = template._format == null ? null : template._format.Clone();
            _group = template._group;
            _isPersistent = template._isPersistent;
            _supportJumpInfo = template._supportJumpInfo;
            _interpolationType = template._interpolationType;
        }

        /// <summary>
        /// Builds a persistent column with no data source, an empty group, no jump info and
        /// stepwise interpolation.
        /// </summary>
        public static ColumnConfig CreateTimeColumn(string name, string units, ValueFormater format)
        {
            return new ColumnConfig(null, name, units, "", format, true, false, Interpolation.Stepwise);
        }

        public IDataSourceTable DataSource
        {
            set
            {
                _src = value;
            }
            get
            {
                return _src;
            }
        }

        public IDataSourceTable SubDataSource
        {
            set
            {
                _subSrc = value;
            }
            get
            {
                return _subSrc;
            }
        }

        /// <summary>
        /// Полное имя параметра, удобное для вывода в интерфейсе (включая единицы измерения)
        /// </summary>
        public string Name
        {
            get
            {
                // Units follow a comma and a space when present, e.g. short name Speed and units
                // km/h give "Speed, km/h"; with null or empty units only the short name is
                // returned.
                if (string.IsNullOrEmpty(_units))
                {
                    return _shortName;
                }
                else
                {
                    return _shortName + ", " + _units;
                }
            }
        }

        public string ShortName
        {
            get
            {
                return _shortName;
            }
            set
            {
                _shortName = value;
            }
        }

        /// <summary>
        /// Единицы измерения (как строка) 
        /// </summary>
        public string Units
        {
            get
            {
                return _units;
            }

            // The setter stores the value as given, so unlike the constructor it can leave null
            // here; Name treats null and empty units alike.
            set
            {
                _units = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        public string Group
        {
            get
            {
                return _group;
            }

            set
            {
                _group = value;
            }
        }

        public ValueFormater Format
        {
            get
            {
                return _format;
            }
            // The formatter is kept by reference here, whereas the copy constructor clones it.
            set
            {
                _format = value;
            }
        }

        /// <summary>
        /// Признак того, что колонку следует запомнить в профиле.
        /// </summary>
        public bool IsPersistent
        {
            get
            {
                return _isPersistent;
            }
        }

        public Interpolation InterpolationType
        {
            get
            {
                return _interpolationType;
            }
        }

        public override string ToString()
        {
            // Puts the group and a slash before Name, e.g. group Engine gives "Engine/Speed,
            // km/h"; an empty group still leaves the leading slash.
            return _group + "/" + Name;
        }

        /// <summary>
        /// Reads and writes the same field as the public _supportJumpInfo member.
        /// </summary>
        public bool SupportJumpInfo
        {
            get
            {
                return _supportJumpInfo;
            }

            set
            {
                _supportJumpInfo = value;
            }
        }
    }
}
