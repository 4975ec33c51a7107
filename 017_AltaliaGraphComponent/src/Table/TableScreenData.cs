/*
 * Caches the table rows currently kept for display, each with its row number, time and per-cell
 * text, value and style, along with the table's total row count. When a row leaves the cache
 * through RemoveFirstRow or RemoveLastRow, its non-NaN values in columns that support it are kept
 * per column as jump info above or below the cached window. InsertEmptyLine uses the cached
 * neighbours and that jump info to choose a time for a new blank row, then shifts the row numbers
 * after it. Columns are removed from the cached rows and from both jump lists together, so column
 * indexes stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altalia.GraphComponent.Table
{
    /// <summary>
    /// Класс хранит отобращаемые в окне площадку информацию
    /// (визуальная информация ячеек: текст + стиль, расчититанные значения времени)
    /// </summary>
    public class TableScreenData
    {
        /// <summary>
        /// Тип стиля для отображаемой ячейки
        /// </summary>
        public enum CellStyle
        {
            /// <summary>
            /// Значение колонки
            /// </summary>
            Default,
            /// <summary>
            /// Значение в колонке, которая привязана к другой колонке
            /// </summary>
            Grayed,
            /// <summary>
            /// Ошибка
            /// </summary>
            Error,

            /// <summary>
            /// Placed last, so its numeric value 3 equals the number of styles listed before it.
            /// </summary>
            MaxIndex
        }

        /// <summary>
        /// Time, value and error flag of one cell from a row that left the cache; errFlag is true
        /// when the cell was styled Error.
        /// </summary>
        public class JumpInfo
        {
            public double time;
            public double value;
            public Boolean errFlag;

            public JumpInfo(double time, double value, Boolean errFlag)
            {
                this.time = time;
                this.value = value;
                this.errFlag = errFlag;
            }
        }

        /// <summary>
        /// Информация об отображаемой в ячейке строки
        /// </summary>
        public class TextLine
        {
            /// <summary>
            /// Инфо об отображаемой в ячейке
            /// </summary>
            public class CellInfo
            {
                /// <summary>
                /// Отображаемое значение
                /// </summary>
                public double value;
                /// <summary>
                /// Отображаемый текст
                /// </summary>
                public string text;
                /// <summary>
                /// Стиль отображения ячейки
                /// </summary>
                public CellStyle style;
            }

            /// <summary>
            /// Номер отображаемой строчки
            /// </summary>
            public long lineIndex;
            /// <summary>
            /// Число сэмплов "назад", которые будут использоваться при поиске ближайшей отображаемой линии
            /// </summary>
            public int curLineWeight;
            /// <summary>
            /// Отображаемое время для строки
            /// </summary>
            public double time;
            /// <summary>
            /// Описание отображаемых ячеек
            /// </summary>
            public List<CellInfo> cells;
        }

        /// <summary>
        /// Indexed by column: the most recent value removed from above the cached rows, or null.
        /// </summary>
        protected List<JumpInfo> _beforeLine;
        /// <summary>
        /// Indexed by column: the most recent value removed from below the cached rows, or null.
        /// </summary>
        protected List<JumpInfo> _afterLine;

        protected long _rowsCount;
        public long RowsCount
        {
            get { return _rowsCount; }
            internal set { _rowsCount = value; }
        }
        protected int _colsCount;
        public int ColsCount
        {
            get { return _colsCount; }
        }

        /// <summary>
        /// Массив отображаемой информации
        /// </summary>
        protected readonly List<TextLine> _data = new List<TextLine>();
        /// <summary>
        /// Число кэшированных в памяти строчек
        /// </summary>
        public int CachedLinesCnt
        {
            get { return _data.Count; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="rowsCount">Число строк</param>
        /// <param name="colCnt">Число колонок</param>
        public TableScreenData(long rowsCount, int colCnt)
        {
            _rowsCount = rowsCount;
            _colsCount = colCnt;
            // Both lists get one null slot per column, so they can be indexed by column from the
            // start.
            _beforeLine = new List<JumpInfo>(colCnt);
            _afterLine = new List<JumpInfo>(colCnt);
            _data.Clear();
            for (int i = 0; i < colCnt; i++)
            {
                _beforeLine.Add(null);
                _afterLine.Add(null);
            }
        }

        public void AddJumpInfo(List<JumpInfo> jumps, int direction)
        {
            
            // Direction 1 replaces the list below the window and any other value replaces the list
            // above; the given list object itself is stored.
            if (direction == 1)
            {
                _afterLine = jumps;
            }
            else
            {
                _beforeLine = jumps;
            }
        }

        /// <summary>
        /// Добавление информации об отображаемых значениях
        /// </summary>
        /// <param name="data">Добавляемая информация</param>
        public void AddData(List<TextLine> data)
        {
            _data.AddRange(data);
        }

        /// <summary>
        /// Вставка пустой строки
        /// </summary>
        /// <param name="iPosition">Позиция вставки</param>
        /// <param name="columns">Описание колонок</param>
        public bool InsertEmptyLine(int iPosition, List<ColumnConfig> columns)
        {
            // An empty cache gives the new row time 0 and row number 0.
            double time = 0;
            long index = 0;
            if (_data.Count != 0)
            {
                // Определяем время новой строки
                if (iPosition == 0)
                {
                    index = _data[0].lineIndex;
                    // Without jump info above, a time below the first row is invented: 5 gives 0,
                    // 0 gives -1 and -10 gives -11. With jump info at 4 and a first row at 6, the
                    // new row gets 5.
                    if (!GetJumpInfo(-1, out time))
                    {
                        if (_data[0].time > 0)
                        {
                            time = 0;
                        }
                        else
                        {
                            if (_data[0].time == 0)
                            {
                                time = -1;
                            }
                            else
                            {
                                time = 1.1 * _data[0].time;
                            }
                        }
                    }
                    else
                    {
                        time = (time + _data[0].time) / 2;
                    }
                } 
                else if (iPosition >= _data.Count)
                {
                    // A position past the end appends, and the row number follows the last row
                    // plus its weight, so 40 with weight 3 gives 43.
                    iPosition = _data.Count;
                    index = _data[_data.Count - 1].lineIndex + _data[_data.Count - 1].curLineWeight;
                    // Without jump info below, the new row gets double.MaxValue; an infinite time
                    // on the last row or in the jump info refuses the insert.
                    if (!GetJumpInfo(1, out time))
                    {
                        if (Double.IsPositiveInfinity(_data[_data.Count - 1].time))
                        {
                            return false;
                        }
                        time = double.MaxValue;
                    }
                    else
                    {
                        if (Double.IsPositiveInfinity(time))
                        {
                            return false;
                        }
                        time = (time + _data[_data.Count - 1].time) / 2;
                    }
                    
                }
                else
                {
                    if (Double.IsPositiveInfinity(_data[iPosition].time))
                    {
                        return false;
                    }
                    // A row between two cached rows takes their middle time (2 and 3 give 2.5) and
                    // the row number of the row it pushes down.
                    time = (_data[iPosition - 1].time + _data[iPosition].time) / 2;
                    index = _data[iPosition].lineIndex;
                }
            }

            var line = new TextLine();
            line.curLineWeight = 1;
            line.lineIndex = index;
            line.time = time;
            line.cells = new List<TextLine.CellInfo>(_colsCount);
            for (int i = 0; i < _colsCount; i++)
            {
                var cell = new TextLine.CellInfo();
                cell.text = "";
                // Columns without a data source get the row time as their value, and all others
                // get NaN until filled; columns must have at least ColsCount entries.
                if (columns[i].DataSource == null)
                {
                    cell.value = time;
                }
                else
                {
                    cell.value = Double.NaN;
                }
                cell.style = CellStyle.Default;
                line.cells.Add(cell);
            }
            _data.Insert(Math.Min(iPosition, _data.Count), line);
            // RowsCount counts table rows rather than cached ones, so an insert raises it and the
            // row removals below leave it unchanged.
            _rowsCount++;

            // Every cached row after the new one moves down by one row number.
            for (int i = iPosition + 1; i < _data.Count; i++) 
            {
                _data[i].lineIndex++;
            }
            return true;

        }

        /// <summary>
        /// Removes the row from the cache only. Each jump-capable column with a non-NaN value
        /// records that cell as the nearest value above the window, overwriting the previous one.
        /// </summary>
        public void RemoveFirstRow(List<ColumnConfig> columns)
        {
            if (_data.Count >= 1)
            {
                var removedRow = _data[0];
                _data.RemoveAt(0);
                if (_beforeLine == null)
                {
                    return;
                }
                for (int i = 0; i < removedRow.cells.Count; i++)
                {
                    if (columns[i].SupportJumpInfo && !Double.IsNaN(removedRow.cells[i].value))
                    {
                        _beforeLine[i] = new JumpInfo(removedRow.time, removedRow.cells[i].value, removedRow.cells[i].style == CellStyle.Error);
                    }
                }
            }
            
        }


        /// <summary>
        /// Mirror of RemoveFirstRow for the last cached row, recording values below the window.
        /// </summary>
        public void RemoveLastRow(List<ColumnConfig> columns)
        {
            if (_data.Count >= 1)
            {
                var removedRow = _data[_data.Count - 1];
                _data.RemoveAt(_data.Count - 1);
                if (_afterLine == null)
                {
                    return;
                }
                for (int i = 0; i < removedRow.cells.Count; i++)
                {
                    if (columns[i].SupportJumpInfo && !Double.IsNaN(removedRow.cells[i].value))
                    {
                        _afterLine[i] = new JumpInfo(removedRow.time, removedRow.cells[i].value, removedRow.cells[i].style == CellStyle.Error);
                    }
                }
                
            }
        }

        public void RemoveColumn(int colIndex)
        {
            // An index outside the current columns is ignored. Otherwise the cell is dropped from
            // every cached row and from both jump lists, so later indexes shift down together.
            if (colIndex < 0 || colIndex >= _colsCount)
            {
                return;
            }

            foreach (var line in _data)
            {
                line.cells.RemoveAt(colIndex);
            }
            _beforeLine.RemoveAt(colIndex);
            _afterLine.RemoveAt(colIndex);
            _colsCount--;
        }

        /// <summary>
        /// A positive direction reads the list below the window, and zero or negative reads the
        /// list above. It returns false with NaN outputs when the list is missing, the index is out
        /// of range or no value was recorded.
        /// </summary>
        public bool GetJumpInfo(int columnIndex, int direction, out double time, out double value)
        {
            time = Double.NaN;
            value = Double.NaN;
            JumpInfo info = null;
            if (direction > 0)
            {
                if (_afterLine == null)
                {
                    return false;
                }
                if (columnIndex < 0 || columnIndex >= _afterLine.Count)
                {
                    return false;
                }
                info = _afterLine[columnIndex];
            }
            else
            {
                if (_beforeLine == null)
                {
                    return false;
                }
                if (columnIndex < 0 || columnIndex >= _beforeLine.Count)
                {
                    return false;
                }
                info = _beforeLine[columnIndex];
            }
            
            if (info == null)
            {
                return false;
            }
            time = info.time;
            value = info.value;

            return true;
        }

        /// <summary>
        /// Returns the nearest recorded time across all columns: the latest time above the window
        /// for -1, or the earliest time below it for any other direction; before-times 3 and 7 give
        /// 7. Returns false when no column has a record, since the start value then stays infinite.
        /// </summary>
        public bool GetJumpInfo(int direction, out double time)
        {
            if (direction == -1)
            {
                time = double.NegativeInfinity;
                foreach (var info in _beforeLine)
                {
                    if (info != null && info.time > time)
                    {
                        time = info.time;
                    }
                }
            }
            else
            {
                time = double.PositiveInfinity;
                foreach (var info in _afterLine)
                {
                    if (info != null && info.time < time)
                    {
                        time = info.time;
                    }
                }
            }
            return !Double.IsInfinity(time);
        }

        /// <summary>
        /// Clears the column's slot in both directions and ignores out-of-range indexes.
        /// </summary>
        public void RemoveJumpInfo(int colIndex)
        {
            if (colIndex >= 0 && colIndex < _beforeLine.Count)
            {
                _beforeLine[colIndex] = null;
            }
            if (colIndex >= 0 && colIndex < _afterLine.Count)
            {
                _afterLine[colIndex] = null;
            }
        }

        /// <summary>
        /// Получение информации об ячейке по её координатам
        /// </summary>
        /// <param name="columnIndex">Индекс колонки</param>
        /// <param name="rowIndex">Индекс строчки</param>
        /// <param name="style">Возвращает стиль, которым следует отображать ячейку</param>
        /// <returns>Отображаемый текст</returns>
        public string GetCellText(int columnIndex, int rowIndex, out CellStyle style)
        {
            // A row or column past the cached data gives empty text with Default style.
            style = CellStyle.Default;
            if (_data.Count <= rowIndex)
            {
                return "";
            }
            if (_data[rowIndex].cells.Count <= columnIndex)
            {
                return "";
            }
            style = _data[rowIndex].cells[columnIndex].style;
            return _data[rowIndex].cells[columnIndex].text;
        }

        /// <summary>
        /// Получение информации об отображаемой строке
        /// </summary>
        /// <param name="rowIndex">Индекс строки</param>
        /// <returns>Информация об указаной строке</returns>
        public TextLine GetLineInfo(int rowIndex)
        {
            // Row indexes are positions in the cache, not table row numbers, and an index past the
            // end gives null.
            if (_data.Count <= rowIndex)
            {
                return null;
            }
            return _data[rowIndex];
        }

    }
}
