/*
 * Shows a small window for editing the measurement cursors of an AxisMeasureTool, listing each
 * cursor either as an absolute axis value or as an offset from the previous cursor. Edits from the
 * text box and buttons are sent to the tool, and the list is rebuilt from the tool whenever it
 * raises CursorsUpdated. _cursors is a snapshot that _UpdateList takes on each rebuild, and the
 * button handlers index into it by the selected row. Button availability is recomputed by
 * _UpdateButtons after every list rebuild, text change or selection change.
 */
namespace Altalia.GraphComponent.Graph.Axes.MeasTools
{
    using Altalia.Globalization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class CursorsForm : Form
    {
        private AxisMeasureTool _tool;
        /// <summary>
        /// Snapshot of the tool's cursor values, taken on each _UpdateList; row i of the list shows
        /// entry i.
        /// </summary>
        private List<double> _cursors;
        /// <summary>
        /// Whether the trimmed text box content parsed through the axis; _textBoxValue holds the
        /// parsed number, or NaN when parsing failed.
        /// </summary>
        private bool _textBoxValid;
        private double _textBoxValue = double.NaN;
        private IContainer components;
        private ListView _listView;
        private TextBox _textBox;
        private TableLayoutPanel _layoutPanel;
        private Button _btnModify;
        private Button _btnAdd;
        private Button _btnRemove;
        private Button _btnUp;
        private Button _btnOK;
        private Button _btnDown;
        private CheckBox _chkRelative;

        public CursorsForm(AxisMeasureTool tool)
        {
            // Must run before _UpdateResources, which reads the static sentences it creates.
            _InitializeLocalizations();
            InitializeComponent();
            LocalizationMan.OnCultureChanged += _UpdateResources;
            _UpdateResources();
            _chkRelative.Enabled = tool.Axis.AllowDeltaMeasurement;

            // _tool has to be set before _UpdateList, which reads the cursors from it.
            _tool = tool;
            _tool.CursorsUpdated += _tool_CursorsUpdated;

            _UpdateList();
        }

        private void _tool_CursorsUpdated(AxisMeasureTool sender, bool axisViewChanged)
        {
            _UpdateList();
        }

        private void _InitList()
        {
            int cursorsCount = _tool.CursorCount;
            if (cursorsCount == 0)
            {
                _listView.Items.Clear();
                return;
            }

            // Brings the row count to the cursor count by trimming rows from the end or appending
            // blank ones; the recursive _UpdateList then finds equal counts and fills in the text.
            int currCount = _listView.Items.Count;
            int delta = cursorsCount - currCount;
            if (delta < 0)
            {
                for (int i = currCount; --i >= cursorsCount;)
                    _listView.Items.RemoveAt(i);
            }
            else if (delta > 0)
            {
                for (int i = 0; i < delta; i++)
                    _listView.Items.Add(new ListViewItem());
            }

            _UpdateList();
        }

        private void _UpdateList()
        {
            ListView.ListViewItemCollection items = _listView.Items;
            // The count check below relies on this fresh copy, so it stays ahead of any use of
            // _cursors.
            _cursors = new List<double>(_tool.Cursors);

            if (items.Count != _cursors.Count)
            {
                _InitList();
                return;
            }

            if (items.Count == 0)
                return;

            // The first row is always absolute. In relative mode each later row shows its distance
            // from the previous cursor, so cursors 10, 15, 22 read "= 10", "+ 5", "+ 7". Every
            // label has a two-character prefix, which Substring(2) strips elsewhere.
            _listView.Items[0].Text = "= " + _tool.Axis.FormatValue(_cursors[0], null);
            for (int i = 1; i < _cursors.Count; i++)
                if (_chkRelative.Checked)
                    _listView.Items[i].Text = "+ " + _tool.Axis.FormatValueDelta(_cursors[i], _cursors[i - 1]);
                else
                    _listView.Items[i].Text = "= " + _tool.Axis.FormatValue(_cursors[i], null);

            _UpdateButtons();
        }

        private void _textBox_TextChanged(object sender, EventArgs e)
        {
            string text = _textBox.Text.Trim();
            _textBoxValid = _TryParse(text, out _textBoxValue);
            _UpdateButtons();
        }

        private void _btnAdd_Click(object sender, EventArgs e)
        {
            if (!_textBoxValid)
                return;
            if (double.IsNaN(_textBoxValue) || double.IsInfinity(_textBoxValue))
                return;
            // The blank row is labelled later by _UpdateList when the tool's CursorsUpdated
            // handler runs.
            _listView.Items.Add(new ListViewItem());

            double addValue = _textBoxValue;
            // In relative mode the typed value is an offset from the last cursor: with cursors 10,
            // 15, typing 3 adds 18.
            if (_chkRelative.Checked && _cursors.Count > 0)
                addValue += _cursors[_cursors.Count - 1];

            _tool.AddCursor(addValue);
        }

        private void _btnModify_Click(object sender, EventArgs e)
        {
            if (!_textBoxValid)
                return;
            if (double.IsNaN(_textBoxValue) || double.IsInfinity(_textBoxValue))
                return;
            ListViewItem item = _GetSelectedItem();
            if (item == null)
                return;
            int index = item.Index;

            if (index < 0 || index >= _cursors.Count)
                return;

            // A relative edit changes one gap and shifts the selected cursor together with all
            // later ones. With cursors 10, 15, 20, selecting row 1 (gap 5) and typing 8 gives a
            // change of 3 and the list 10, 18, 23, so the later gaps stay as they were.
            if (_chkRelative.Checked)
            {
                double oldDelta = _cursors[index];
                // Row 0 has no previous cursor, so its "delta" is its absolute value.
                if (index > 0)
                {
                    oldDelta -= _cursors[index - 1];
                }

                double deltaChange = _textBoxValue - oldDelta;
                if (!double.IsNaN(deltaChange) && !double.IsInfinity(deltaChange) && deltaChange != 0)
                {
                    for (int i = _cursors.Count; --i >= index;)
                        _cursors[i] += deltaChange;

                    // A copy is passed so that the next snapshot in _UpdateList does not share
                    // storage with what the tool receives.
                    _tool.SetCursors(new List<double>(_cursors));
                }
            }
            else if (_cursors[index] != _textBoxValue)
                _tool.MoveCursor(_cursors[index], _textBoxValue);
        }

        private void _btnRemove_Click(object sender, EventArgs e)
        {
            ListViewItem item = _GetSelectedItem();
            if (item == null)
                return;
            int index = item.Index;
            if (index < 0 || index >= _cursors.Count || index >= _listView.Items.Count)
                return;
            _listView.Items.RemoveAt(index);
            _tool.RemoveCursor(_cursors[index]);
        }

        /// <summary>
        /// Up and Down are active only in relative mode and swap the gaps of two neighbouring rows
        /// rather than reordering values.
        /// </summary>
        private void _btnUp_Click(object sender, EventArgs e)
        {
            if (!_chkRelative.Checked)
                return;

            ListViewItem item = _GetSelectedItem();
            if (item == null)
                return;
            int index = item.Index;
            if (index < 0 || index >= _cursors.Count || index >= _listView.Items.Count)
                return;

            // Selection moves to the previous row even when no cursor moves. _UpdateButtons keeps
            // Up disabled on row 0, so index is at least 1 here.
            _listView.Items[index - 1].Selected = true;
            // Row 0 shows an absolute value, so it has no gap to swap with row 1.
            if (index == 1)
                return;

            // Moves cursor index-1 so that its gap takes the selected row's gap. With 10, 15, 22
            // and row 2 selected, the new value is 22-15+10=17, giving 10, 17, 22: gaps 5, 7
            // become 7, 5.
            double newCurrDelta = _cursors[index] - _cursors[index - 1] + _cursors[index - 2];
            if (double.IsNaN(newCurrDelta) || double.IsInfinity(newCurrDelta))
                return;
            if (_cursors[index - 1] != newCurrDelta)
                _tool.MoveCursor(_cursors[index - 1], newCurrDelta);
        }

        private void _btnDown_Click(object sender, EventArgs e)
        {
            if (!_chkRelative.Checked)
                return;

            ListViewItem item = _GetSelectedItem();
            if (item == null)
                return;
            int index = item.Index;
            if (index < 0 || index >= _cursors.Count || index >= _listView.Items.Count)
                return;
            if (index == _listView.Items.Count - 1)
                return;

            _listView.Items[index + 1].Selected = true;
            if (index == 0)
                return;

            // Moves the selected cursor so that its gap takes the next row's gap. With 10, 15, 22
            // and row 1 selected, the new value is 22-15+10=17: gaps 5, 7 become 7, 5.
            double newNextDelta = _cursors[index + 1] - _cursors[index] + _cursors[index - 1];
            if (double.IsNaN(newNextDelta) || double.IsInfinity(newNextDelta))
                return;
            if (_cursors[index] != newNextDelta)
                _tool.MoveCursor(_cursors[index], newNextDelta);
        }

        private void _chkRelative_Click(object sender, EventArgs e)
        {
            bool sync = false;

            ListViewItem item = _GetSelectedItem();
            // Records whether the text box still mirrors the selected row, so that after
            // relabelling it can follow the row into the new notation.
            if (item != null && item.Index >= 0 && _textBox.Text == item.Text.Substring(2))
                sync = true;

            _UpdateList();

            if (!sync)
                return;

            item = _GetSelectedItem();
            if (item != null && item.Index >= 0)
                _textBox.Text = item.Text.Substring(2);
        }

        private void _listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListViewItem item = _GetSelectedItem();
            // Setting the text fires TextChanged, which re-parses the value before the buttons are
            // updated.
            if (item != null && item.Index >= 0)
                _textBox.Text = item.Text.Substring(2);

            _UpdateButtons();
        }

        private ListViewItem _GetSelectedItem()
        {
            ListView.SelectedListViewItemCollection items = _listView.SelectedItems;
            // The list is single-select, so anything other than exactly one item counts as no
            // selection.
            if (items == null || items.Count != 1)
                return null;
            return items[0];
        }

        private void _UpdateButtons()
        {
            ListView.ListViewItemCollection items = _listView.Items;
            ListViewItem currItem = _GetSelectedItem();

            // A parse that succeeded but produced NaN is treated as invalid, so the checks below
            // can rely on a real number.
            if (_textBoxValid && double.IsNaN(_textBoxValue))
            {
                _textBoxValid = false;
                _textBoxValue = double.NaN;
            }

            int currId = currItem != null ? currItem.Index : -1;
            // BinarySearch gives a non-negative index only when the value is already a cursor, and
            // it relies on the tool's list being in ascending order.
            int pos = _textBoxValid ? _cursors.BinarySearch(_textBoxValue) : -1;

            // Add needs a valid value and room below MaxCursorsCount. In relative mode it also
            // needs a non-zero offset; in absolute mode it needs a value that is not already
            // present.
            if (!_textBoxValid || _cursors.Count >= _tool.MaxCursorsCount)
                _btnAdd.Enabled = false;
            else if (_chkRelative.Checked)
                _btnAdd.Enabled = _textBoxValue != 0;
            else
                _btnAdd.Enabled = (pos < 0);

            // Modify compares the typed value with the selected cursor's absolute value.
            _btnModify.Enabled = (_textBoxValid && currId >= 0 && _textBoxValue != _cursors[currId]);
            _btnRemove.Enabled = currId >= 0;

            _btnUp.Visible = _chkRelative.Checked;
            _btnDown.Visible = _chkRelative.Checked;
            if (!_chkRelative.Checked || currId < 0 || items.Count < 2)
            {
                _btnUp.Enabled = false;
                _btnDown.Enabled = false;
                return;
            }

            _btnUp.Enabled = currId > 0;
            _btnDown.Enabled = currId < items.Count - 1;
        }

        private bool _TryParse(string text, out double value)
        {
            // Empty text is rejected without calling the axis parser; any failure returns NaN.
            if (!string.IsNullOrEmpty(text))
            {
                if (_tool.Axis.TryParse(text, out value))
                    return true;
            }

            value = double.NaN;
            return false;
        }

        #region Controls event handlers

        /// <summary>
        /// Wired to the OK button and to the form's Deactivate event, so the window also closes
        /// when it loses focus.
        /// </summary>
        private void _Close(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Localization

        private static LocalizSentence localiz_Add;
        private static LocalizSentence localiz_Modify;
        private static LocalizSentence localiz_Relative;
        private static LocalizSentence localiz_Remove;
        private static LocalizSentence localiz_Title;

        /// <summary>
        /// The sentences are static, so they are created once and shared by every form. The lock on
        /// LocalizationMan.Inst stops two forms from building them at the same time, and the early
        /// return skips the work once the first sentence exists.
        /// </summary>
        private static void _InitializeLocalizations()
        {
            lock (LocalizationMan.Inst)
            {
                if (localiz_Add != null)
                    return;

                if (localiz_Add == null)
                    localiz_Add = new LocalizSentence("en", "Add", new string[] { "ru", "Добавить", "de", "Hinzufügen" });
                if (localiz_Modify == null)
                    localiz_Modify = new LocalizSentence("en", "Modify", new string[] { "ru", "Изменить", "de", "Ändern" });
                if (localiz_Relative == null)
                    localiz_Relative = new LocalizSentence("en", "Relative", new string[] { "ru", "Расстояние", "de", "Relativ" });
                if (localiz_Remove == null)
                    localiz_Remove = new LocalizSentence("en", "Remove", new string[] { "ru", "Удалить", "de", "Entfernen" });
                if (localiz_Title == null)
                    localiz_Title = new LocalizSentence("en", "Cursors", new string[] { "ru", "Курсоры", "de", "Cursor" });
            }
        }

        private void _UpdateResources()
        {
            // Called at construction and on every culture change to relabel the title, buttons and
            // checkbox.
            Text = localiz_Title.GetTranslation();
            _btnAdd.Text = localiz_Add.GetTranslation();
            _btnModify.Text = localiz_Modify.GetTranslation();
            _btnRemove.Text = localiz_Remove.GetTranslation();
            _chkRelative.Text = localiz_Relative.GetTranslation();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both subscriptions are to objects that can outlive the form, so they are removed
                // here to stop further callbacks into a disposed form.
                LocalizationMan.OnCultureChanged -= _UpdateResources;
                _tool.CursorsUpdated -= _tool_CursorsUpdated;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            _listView = new System.Windows.Forms.ListView();
            _textBox = new System.Windows.Forms.TextBox();
            _layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _btnModify = new System.Windows.Forms.Button();
            _btnAdd = new System.Windows.Forms.Button();
            _btnRemove = new System.Windows.Forms.Button();
            _btnUp = new System.Windows.Forms.Button();
            _btnDown = new System.Windows.Forms.Button();
            _chkRelative = new System.Windows.Forms.CheckBox();
            _btnOK = new System.Windows.Forms.Button();
            _layoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _listView
            // 
            _listView.Columns.Add(string.Empty, 108);
            _listView.Dock = System.Windows.Forms.DockStyle.Fill;
            _listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            _listView.HideSelection = false;
            _listView.Location = new System.Drawing.Point(3, 29);
            _listView.MultiSelect = false;
            _listView.Name = "_listView";
            _layoutPanel.SetRowSpan(_listView, 6);
            _listView.ShowGroups = false;
            _listView.Size = new System.Drawing.Size(112, 140);
            _listView.TabIndex = 0;
            _listView.UseCompatibleStateImageBehavior = false;
            _listView.View = System.Windows.Forms.View.Details;
            _listView.SelectedIndexChanged += _listView_SelectedIndexChanged;
            // 
            // _textBox
            // 
            _textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            _textBox.Location = new System.Drawing.Point(3, 3);
            _textBox.Name = "_textBox";
            _textBox.Size = new System.Drawing.Size(112, 20);
            _textBox.TabIndex = 1;
            _textBox.TextChanged += _textBox_TextChanged;
            // 
            // _layoutPanel
            // 
            _layoutPanel.ColumnCount = 2;
            _layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 96F));
            _layoutPanel.Controls.Add(_btnModify, 1, 1);
            _layoutPanel.Controls.Add(_textBox, 0, 0);
            _layoutPanel.Controls.Add(_listView, 0, 1);
            _layoutPanel.Controls.Add(_btnAdd, 1, 0);
            _layoutPanel.Controls.Add(_btnRemove, 1, 2);
            _layoutPanel.Controls.Add(_btnUp, 1, 3);
            _layoutPanel.Controls.Add(_btnDown, 1, 4);
            _layoutPanel.Controls.Add(_chkRelative, 0, 7);
            _layoutPanel.Controls.Add(_btnOK, 1, 6);
            _layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _layoutPanel.Location = new System.Drawing.Point(0, 0);
            _layoutPanel.MinimumSize = new System.Drawing.Size(200, 182);
            _layoutPanel.Name = "_layoutPanel";
            _layoutPanel.RowCount = 8;
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 13F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            _layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            _layoutPanel.Size = new System.Drawing.Size(214, 195);
            _layoutPanel.TabIndex = 2;
            // 
            // _btnModify
            // 
            _btnModify.Dock = System.Windows.Forms.DockStyle.Fill;
            _btnModify.Enabled = false;
            _btnModify.Location = new System.Drawing.Point(121, 29);
            _btnModify.Name = "_btnModify";
            _btnModify.Size = new System.Drawing.Size(90, 20);
            _btnModify.TabIndex = 3;
            _btnModify.Text = "Modify";
            _btnModify.UseVisualStyleBackColor = true;
            _btnModify.Click += _btnModify_Click;
            // 
            // _btnAdd
            // 
            _btnAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            _btnAdd.Enabled = false;
            _btnAdd.Location = new System.Drawing.Point(121, 3);
            _btnAdd.Name = "_btnAdd";
            _btnAdd.Size = new System.Drawing.Size(90, 20);
            _btnAdd.TabIndex = 2;
            _btnAdd.Text = "Add";
            _btnAdd.UseVisualStyleBackColor = true;
            _btnAdd.Click += _btnAdd_Click;
            // 
            // _btnRemove
            // 
            _btnRemove.Dock = System.Windows.Forms.DockStyle.Fill;
            _btnRemove.Enabled = false;
            _btnRemove.Location = new System.Drawing.Point(121, 55);
            _btnRemove.Name = "_btnRemove";
            _btnRemove.Size = new System.Drawing.Size(90, 20);
            _btnRemove.TabIndex = 4;
            _btnRemove.Text = "Remove";
            _btnRemove.UseVisualStyleBackColor = true;
            _btnRemove.Click += _btnRemove_Click;
            // 
            // _btnUp
            // 
            _btnUp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            _btnUp.Enabled = false;
            _btnUp.Image = Properties.Resources.up;
            _btnUp.Location = new System.Drawing.Point(121, 94);
            _btnUp.Name = "_btnUp";
            _btnUp.Size = new System.Drawing.Size(21, 21);
            _btnUp.TabIndex = 5;
            _btnUp.UseVisualStyleBackColor = true;
            _btnUp.Visible = false;
            _btnUp.Click += _btnUp_Click;
            // 
            // _btnDown
            // 
            _btnDown.Enabled = false;
            _btnDown.Image = Properties.Resources.down;
            _btnDown.Location = new System.Drawing.Point(121, 121);
            _btnDown.Name = "_btnDown";
            _btnDown.Size = new System.Drawing.Size(21, 21);
            _btnDown.TabIndex = 6;
            _btnDown.UseVisualStyleBackColor = true;
            _btnDown.Visible = false;
            _btnDown.Click += _btnDown_Click;
            // 
            // _chkRelative
            // 
            _chkRelative.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            _chkRelative.AutoSize = true;
            _chkRelative.Location = new System.Drawing.Point(3, 175);
            _chkRelative.Name = "_chkRelative";
            _chkRelative.Size = new System.Drawing.Size(65, 17);
            _chkRelative.TabIndex = 8;
            _chkRelative.Text = "Relative";
            _chkRelative.UseVisualStyleBackColor = true;
            _chkRelative.Click += _chkRelative_Click;
            // 
            // _btnOK
            // 
            _btnOK.Dock = System.Windows.Forms.DockStyle.Fill;
            _btnOK.Location = new System.Drawing.Point(121, 162);
            _btnOK.Name = "_btnOK";
            _layoutPanel.SetRowSpan(_btnOK, 2);
            _btnOK.Size = new System.Drawing.Size(90, 30);
            _btnOK.TabIndex = 7;
            _btnOK.Text = "OK";
            _btnOK.UseVisualStyleBackColor = true;
            _btnOK.Click += _Close;
            // 
            // CursorsForm
            // 
            AcceptButton = _btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(214, 195);
            Controls.Add(_layoutPanel);
            MinimumSize = new System.Drawing.Size(222, 222);
            Name = "CursorsForm";
            Text = "CursorsForm";
            Deactivate += _Close;
            _layoutPanel.ResumeLayout(false);
            _layoutPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
