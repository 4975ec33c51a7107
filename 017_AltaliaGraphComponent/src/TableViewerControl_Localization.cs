/*
 * Holds the control's translated texts as static LocalizSentence fields shared by all instances,
 * each with English, Russian and German wording, created once by InitializeLocalizations.
 * ApplyResources copies the current translations into the row-number header and the cell menu
 * items. It runs at construction and on every culture change.
 */
using Altalia.Globalization;

namespace Altalia.GraphComponent
{
    public partial class TableViewerControl
    {
        /// <summary>
        /// Called from each constructor; only the first call builds the sentences.
        /// GraphControlLocalization is set up first because the control also draws its loading and
        /// load-fault banners from it.
        /// </summary>
        internal static void InitializeLocalizations()
        {
            GraphControlLocalization.InitializeLocalizations();
            // The lock on the shared localization manager, together with the null check on the
            // first field, makes creation happen once. Every field is set inside this block, so a
            // non-null first field means all of them are set.
            lock (LocalizationMan.Inst)
            {
                if (localiz_ColumnNumber_Text != null) { return; }
                
                localiz_ColumnNumber_Text = new LocalizSentence(
                    "en", "#", 
                    "ru", "№",
                    "de", "#");
                localiz_MnuClearSignal_Text = new LocalizSentence(
                    "en", "Clear signal", 
                    "ru", "Очистить сигнал",
                    "de", "Signal leeren");
                localiz_MnuDeletePoint_Text = new LocalizSentence(
                    "en", "Delete point", 
                    "ru", "Удалить точку",
                    "de", "Punkt löschen");
                localiz_MnuExportSignal_Text = new LocalizSentence(
                    "en", "Export signal", 
                    "ru", "Сохранить сигнал",
                    "de", "Exportieren");
                localiz_MnuImportSignal_Text = new LocalizSentence(
                    "en", "Import signal", 
                    "ru", "Загрузить сигнал",
                    "de", "Importieren");
                localiz_MnuInsertPoint_Text = new LocalizSentence(
                    "en", "Insert point", 
                    "ru", "Добавить точку",
                    "de", "Punkt einfügen");
                localiz_PointOverwrite_Caption = new LocalizSentence(
                    "en", "Point already exists", 
                    "ru", "Точка уже существует",
                    "de", "Punkt bereits vorhanden");
                localiz_PointOverwrite_Text = new LocalizSentence(
                    "en", "Signal contains point with same timestamp.\nOverwrite?", 
                    "ru", "Сигнал содержит точку с таким же значением времени.\nПерезаписать?",
                    "de", "Signal enthält Punkt mit dem gleichen Zeitstempel.\nÜberschreiben?");
                localiz_MnuRedo_Text = new LocalizSentence(
                    "en", "Redo",
                    "ru", "Повторить",
                    "de", "Nochmals machen");
                localiz_MnuUndo_Text = new LocalizSentence(
                    "en", "Undo",
                    "ru", "Отменить",
                    "de", "Rückgängig machen");
                // Pairs of description and pattern, separated by pipes, for the import dialog.
                localiz_OpenDlg_FileFormatFilters = new LocalizSentence(
                    "en", "Table files (*.csv, *.txt)|*.csv;*.txt|All files (*.*)|*.*",
                    "ru", "Текстовые таблицы (*.csv, *.txt)|*.csv;*.txt|Все файлы (*.*)|*.*",
                    "de", "Tabellendatei (*.csv, *.txt)|*.csv;*.txt|All files (*.*)|*.*");
                localiz_OpenDlgErr_InvalidFileFormat = new LocalizSentence(
                    "en", "Invalid file format",
                    "ru", "Неподдерживаемый формат файла",
                    "de", "Ungültiges Dateiformat");
                // {0} receives the rejected field text and {1} the line number, as the import
                // fills them.
                localiz_OpenDlgErr_InvalidPoint = new LocalizSentence(
                    "en", "Invalid value ({0}) in line {1}",
                    "ru", "Недопустимое значение ({0}) в строке № {1}",
                    "de", "Ungültiger Wert ({0}) in Zeile {1}");
                localiz_OpenDlgErr_NoData = new LocalizSentence(
                    "en", "File containts no points",
                    "ru", "Файл не содержит данных",
                    "de", "Datei enthält keine Punkte");
                localiz_OpenDlgErr_NoTimeColumn = new LocalizSentence(
                    "en", "Selected file doesn't contain a time column ('t')",
                    "ru", "Выбранный файл не содержит столбца времени ('t')",
                    "de", "Ausgewählte Datei enthält keine Zeit-Spalte ('t')");
                localiz_OpenDlgFailed_Text = new LocalizSentence(
                    "en", "Open file failed",
                    "ru", "Не удалось проимпортировать файл",
                    "de", "Öffnen der Datei fehlgeschlagen");
                // The filter order matters: export maps FilterIndex 1 to a tab separator and 2 to
                // ';'. Every language keeps the txt filter first and the csv filter second.
                localiz_SaveDlg_FileFormatFilters = new LocalizSentence(
                    "en", "Tab-separated values (*.txt)|*.txt|Comma-separated values (*.csv)|*.csv",
                    "ru", "Разделённые табуляцией значения (*.txt)|*.txt|Разделённые ';' значения (*.csv)|*.csv",
                    "de", "Tab-getrennte Werte (*.txt)|*.txt|Comma-separated values (*.csv)|*.csv");
                localiz_SaveDlgErr_EmptyTable = new LocalizSentence(
                    "en", "Table contain no data (empty values are ignored)",
                    "ru", "Сохраняемая таблица пуста (ячейки без значений не сохраняются)",
                    "de", "Tabelle enthält keine Daten (Leere Messwerte werden ignoriert)");
                localiz_SaveDlgErr_NoData = new LocalizSentence(
                    "en", "Table is empty. Nothing to save",
                    "ru", "Таблица пуста. Нечего сохранять",
                    "de", "Tabelle ist leer. Speichern nicht notwendig");
                localiz_SaveDlgErr_SignalInvalidStartTime = new LocalizSentence(
                    "en", "Signal '{0}' has no data for time=0. Can't combine columns for export.",
                    "ru", "В сигнале '{0}' не указана точка для момента времени t=0. Не могу объединить колонки для экспорта.",
                    "de", "Signal {0} hat keine Daten für die Zeit=0 ist. Kann nicht verbinden Spalten für den Export.");
                localiz_SaveDlgFailed_Text = new LocalizSentence(
                        "en", "Save file failed",
                        "ru", "Не удалось сохранить файл",
                        "de", "Speicherung der Datei fehlgeschlagen");
            }
        }

        /// <summary>
        /// Static, so each sentence is shared by every control instance and built only once.
        /// </summary>
        private static LocalizSentence localiz_ColumnNumber_Text;
        private static LocalizSentence localiz_MnuClearSignal_Text;
        private static LocalizSentence localiz_MnuDeletePoint_Text;
        private static LocalizSentence localiz_MnuExportSignal_Text;
        private static LocalizSentence localiz_MnuImportSignal_Text;
        private static LocalizSentence localiz_MnuInsertPoint_Text;
        private static LocalizSentence localiz_PointOverwrite_Caption;
        private static LocalizSentence localiz_PointOverwrite_Text;
        internal static LocalizSentence localiz_MnuRedo_Text;
        internal static LocalizSentence localiz_MnuUndo_Text;
        internal static LocalizSentence localiz_OpenDlg_FileFormatFilters;
        internal static LocalizSentence localiz_OpenDlgErr_InvalidFileFormat;
        internal static LocalizSentence localiz_OpenDlgErr_InvalidPoint;
        internal static LocalizSentence localiz_OpenDlgErr_NoData;
        internal static LocalizSentence localiz_OpenDlgErr_NoTimeColumn;
        internal static LocalizSentence localiz_OpenDlgFailed_Text;
        internal static LocalizSentence localiz_SaveDlg_FileFormatFilters;
        internal static LocalizSentence localiz_SaveDlgErr_EmptyTable;
        internal static LocalizSentence localiz_SaveDlgErr_NoData;
        internal static LocalizSentence localiz_SaveDlgErr_SignalInvalidStartTime;
        internal static LocalizSentence localiz_SaveDlgFailed_Text;

        /// <summary>
        /// The row-number header is renamed only while that column exists. The menu texts replace
        /// the designer's English defaults for every item except Time shift.
        /// </summary>
        private void ApplyResources()
        {
            if (_rowNumberColumn != null)
            {
                _rowNumberColumn.Name = _rowNumberColumn.HeaderText = localiz_ColumnNumber_Text.GetTranslation(); 
            }
            _tsmiInsert.Text = localiz_MnuInsertPoint_Text.GetTranslation();
            _tsmiDelete.Text = localiz_MnuDeletePoint_Text.GetTranslation();
            _tsmiUndo.Text = localiz_MnuUndo_Text.GetTranslation();
            _tsmiRedo.Text = localiz_MnuRedo_Text.GetTranslation();
            _tsmiClear.Text = localiz_MnuClearSignal_Text.GetTranslation();
            _tsmiImport.Text = localiz_MnuImportSignal_Text.GetTranslation();
            _tsmiExport.Text = localiz_MnuExportSignal_Text.GetTranslation();
        }
    }
}
