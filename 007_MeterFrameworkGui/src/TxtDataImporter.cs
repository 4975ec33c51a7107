/*
 * Turns a delimited text file into per-column arrays. LoadLines reads every line with the chosen
 * encoding and clamps the settings' line range to the file; UpdateCells splits that range into
 * cells, pads short rows to the widest one and rebuilds the column descriptions; GetValues and
 * GetTimes then read whole columns. The calls must run in that order, and the shared Settings
 * object is rewritten along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MeterFramework.Core;

namespace MeterFramework.Gui
{
    public class TxtDataImporter
    {
        private TxtImportSettings _Settings = new TxtImportSettings(); 

        public TxtImportSettings Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }

        #region Lines

        private string[] _Lines;

        public int LinesCount
        {
            get { return _Lines == null ? 0 : _Lines.Length; }
        }

        public string GetLine(int index)
        {
            if (index < 0 || index >= LinesCount)
                return null;
            else
                return _Lines[index];
        }

        public void LoadLines()
        {
            _Lines = File.ReadAllLines(_Settings.File, _Settings.GetEncoding());

            // Clamps StartLine to the last line index. For an empty file this gives 0.
            _Settings.StartLine = Math.Max(0, Math.Min(_Settings.StartLine, _Lines.Length - 1));

            // EndLine below 1 means up to the last line, and larger values are cut to it: with 100
            // lines, both 0 and 500 give 99.
            if (_Settings.EndLine < 1)
                _Settings.EndLine = _Lines.Length - 1;
            else
                _Settings.EndLine = Math.Min(_Settings.EndLine, _Lines.Length - 1);
        }

        #endregion

        #region Cells

        private List<string>[] _Cells;

        public int RowCount
        {
            get { return _Cells == null ? 0 : _Cells.Length;  }
        }

        private int _ColCount;

        public int ColCount
        {
            get { return _ColCount; }
        }

        public string GetCellText(int row, int col)
        {
            if (row < 0 || row >= RowCount)
                return null;
            if (col < 0 || col >= ColCount)
                return null;

            return _Cells[row][col];
        }

        public double GetCellValue(int row, int col)
        {
            string cellText = GetCellText(row, col);
            if (string.IsNullOrEmpty(cellText))
                return double.NaN;

            // Parsing uses the settings' decimal separator; blank or out-of-range cells give NaN,
            // while text that is not a number throws.
            return double.Parse(cellText, _Settings.NumberFormat);
        }
        
        public void UpdateCells()
        {
            int lineCount = _Settings.EndLine - _Settings.StartLine + 1;

            _Cells = null;
            _ColCount = 0;

            _Cells = new List<string>[lineCount];

            char[] colDelimeterArr = { _Settings.ColumnDelimeter };

            for (int i = 0; i < lineCount; i++)
            {
                // Splitting on a single character keeps empty fields: two adjacent delimiters
                // yield an empty cell between them.
                _Cells[i] = new List<string>(_Lines[i + _Settings.StartLine].Split(colDelimeterArr));
                if (_ColCount < _Cells[i].Count)
                    _ColCount = _Cells[i].Count;
            }

            for (int row = 0; row < lineCount; row++)
            {
                // A row with 2 cells becomes 4 when the widest row has 4, so every row can be
                // indexed by any column below ColCount.
                while (_Cells[row].Count < _ColCount)
                    _Cells[row].Add("");
            }

            UpdateColumnsDescription(_Settings.ColumnsDescription);

        }

        /// <summary>
        /// Settings of existing columns are kept by index; new columns default to import with a
        /// numbered name starting at 1, and old entries past ColCount are dropped.
        /// </summary>
        private void UpdateColumnsDescription(TxtImportSettingsOfColumn[] oldDescription)
        {
            _Settings.ColumnsDescription = new TxtImportSettingsOfColumn[ColCount];

            for (int i = 0; i < ColCount; i++)
            {
                TxtImportSettingsOfColumn cd;
                if (oldDescription != null && i < oldDescription.Length)
                    cd = oldDescription[i];
                else
                {
                    cd = new TxtImportSettingsOfColumn(i);
                    cd.Action = TxtImportSettingsOfColumn.EnumAction.ImportAsData;
                    cd.Name = "Сигнал " + (i + 1).ToString();
                }
                _Settings.ColumnsDescription[i] = cd;
            }
        }

        #endregion

        #region Import data

        /// <summary>
        /// One float per row, with NaN for blank cells; each double is narrowed to float.
        /// </summary>
        public float[] GetValues(int col)
        {
            float[] result = new float[RowCount];

            for (int i = 0, j=0; i < RowCount; i++, j++)
                result[j] = (float)GetCellValue(i, col);

            return result;
        }

        public double[] GetTimes()
        {
            // A negative time column means times are generated from TimeOrigin and TimeStep.
            if (Settings.ColumnOfTime < 0)
                return GenerateTime();

            double[] result = new double[RowCount];

            for (int i = 0, j = 0; i < RowCount; i++, j++)
                result[j] = GetCellValue(i, Settings.ColumnOfTime);

            return result;
        }

        #endregion

        #region Generate time

        private double GenerateTime(int row)
        {
            // TimeOrigin 0.5 and TimeStep 0.1 give 0.8 at row 3.
            return Settings.TimeOrigin + Settings.TimeStep * row;
        }

        private double[] GenerateTime()
        {
            double[] time = new double[RowCount];
            for (int i = 0; i < RowCount; i++)
                time[i] = GenerateTime(i);
            return time;
        }

        #endregion
    }
}
