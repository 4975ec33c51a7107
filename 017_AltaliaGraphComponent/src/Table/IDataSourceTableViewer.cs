using System.Collections.Generic;
using Altalia.Signals;

namespace Altalia.GraphComponent.Table
{
    public interface IDataSourceTableViewer
    {
        /// <summary>
        /// The row index is long, so row counts may exceed the range of int.
        /// </summary>
        double GetTimeByRow(long rowIndex, List<ColumnConfig> columns, AbortFlag asyncAbort);

        /// <summary>
        /// getting table data in two-sided time range. number of points may be different
        /// </summary>
        /// <param name="startTime">time of first point</param>
        /// <param name="itemsBefore">number of point when (startTime + itemBefore*TimeStep) should equal current time. &gt;= 0</param>
        /// <param name="itemsAfter">number of points after current time. &gt;= 0</param>
        /// <param name="columns">name of columns for which retrieving values</param>
        bool GetTableData(double startTime, int itemsBefore, int itemsAfter, List<ColumnConfig> columns, AbortFlag asyncAbort,
            out int startTimeItemIndex, out TableScreenData data);
    }
}
