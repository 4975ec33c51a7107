/*
 * Lets the user pick one parameter type from a list built from the descriptors, and exposes
 * interval, refresh and averaging values as properties read from and written to the controls. A
 * caller sets ParameterType before showing the form: Load turns it into a list selection, and the
 * OK click copies the selection back, while Cancel leaves it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Altalia.Common;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.Gui.Parameters
{
    public partial class ParameterSettingsForm : Form
    {
        public ParameterSettingsForm()
        {
            InitializeComponent();
            InitRefreshTimeList();
            InitParamtersListView();
            // Selecting the first entry, 250 ms, which pairs with 0.25 in the list, makes
            // CurrentRefreshTime readable before any value is set.
            _ComboBoxRefreshTime.SelectedIndex = 0;
        }

        public EnumParameterType ParameterType { get; set;}

        private void InitParamtersListView()
        {
            // Removes the designer's placeholder items so the list holds one item per descriptor.
            _ListViewParameters.Clear();

            var images = _descriptors
                .Select(desc => ValreNor.Drawing.DrawLib.ComposeImages(desc.SmallIcon, desc.LargeIcon, 2))
                .ToArray();

            _ImageListParametersIcons.Images.Clear();
            // The image size follows the first composed icon, so at least one descriptor is needed
            // here.
            _ImageListParametersIcons.ImageSize = images[0].Size;
            _ImageListParametersIcons.Images.AddRange(images);

            for (int i = 0; i < _descriptors.Count; i++)
            {
                var item = new ListViewItem(_descriptors[i].Name);
                // Images were added in descriptor order, so index i is this descriptor's icon.
                item.ImageIndex = i;
                _ListViewParameters.Items.Add(item);
            }
        }

        private EnumParameterType CurrentParameterType
        {
            get
            {
                // With nothing selected, the first descriptor's type is returned.
                int index = 0;

                if (_ListViewParameters.SelectedIndices.Count != 0)
                    index = _ListViewParameters.SelectedIndices[0];

                return _descriptors[index].Type;
            }
            set
            {
                // The type must be one of the descriptors, since its position is used directly as
                // the list item index.
                var index = _descriptors.FindIndex(d => d.Type == value);
                _ListViewParameters.Items[index].Selected = true;
            }
        }

        public GuiIntervalSettings Settings { get; set; }

        private void InitRefreshTimeList()
        {
            _RefreshTimeList.Add(0.25);
            _RefreshTimeList.Add(0.5);
            _RefreshTimeList.Add(1.0);
            _RefreshTimeList.Add(2.0);
        }

        public int CurrentAveragingCount
        {
            get { return (int) _UpDownRefreshTime.Value; }
            set { _UpDownRefreshTime.Value = value; }
        }

        public double CurrentRefreshTime
        {
            get { return _RefreshTimeList[_ComboBoxRefreshTime.SelectedIndex]; }
            set 
            {
                // Picks the smallest listed time not below value: 0.7 selects 1.0 at index 2, and
                // anything above 2.0 falls through to the last entry.
                for (var i = 0; i < _RefreshTimeList.Count; i++)
                {
                    if (value <= _RefreshTimeList[i])
                    {
                        _ComboBoxRefreshTime.SelectedIndex = i;
                        return;
                    }
                }
                _ComboBoxRefreshTime.SelectedIndex = _RefreshTimeList.Count - 1;
            }
        }

        public EnumMeasInterval CurrentMeasInterval
        {
            get
            {
                if (_RadioBtnAllSignal.Checked)
                    return EnumMeasInterval.WholeInterval;

                if (_RadioBtnCursors.Checked)
                    return EnumMeasInterval.DefinedInterval;

                // Falls back to LastInterval whenever neither of the first two buttons is checked,
                // including when none is.
                return EnumMeasInterval.LastInterval;
            }
            set
            {
                // All three are assigned, so a value outside these members unchecks every button
                // and reads back as LastInterval.
                _RadioBtnAllSignal.Checked = value == EnumMeasInterval.WholeInterval;
                _RadioBtnCursors.Checked = value == EnumMeasInterval.DefinedInterval;
                _RadioBtnLastInterval.Checked = value == EnumMeasInterval.LastInterval;
            }
        }

        public EnumAttachedXTool CurrentAttachedXTool
        {
            get
            {
                // The enum value is the combo position, 0 for «A» and 1 for «B»; with no selection
                // -1 is cast.
                return (EnumAttachedXTool) _ComboBoxCursors.SelectedIndex;
            }
            set
            {
                _ComboBoxCursors.SelectedIndex = (int) value;
            }
        }

        public int CurrentBegCursor
        {
            get { return (int) _UpDownStartCursor.Value;}
            set { _UpDownStartCursor.Value = value; }
        }
        public int CurrentEndCursor
        {
            get { return (int) _UpDownStopCursor.Value; }
            set { _UpDownStopCursor.Value = value; }
        }

        public double CurrentLengthOfInterval
        {
            get 
            {
                var converter = new TimeFormater("MM:SS", Altalia.Common.TimeFormater.Type.MillisecondsRounded, true);
                double value = 1.0;
                // The combo is editable, so typed text reaches the converter; unparsable text
                // yields 1.0.
                if (!converter.StringToValue(_ComboBoxLastInterval.Text, out value))
                {
                    value = 1.0;
                }

                return value;
            }
            set
            {
                var converter = new TimeFormater("MM:SS", Altalia.Common.TimeFormater.Type.MillisecondsRounded, true);
                _ComboBoxLastInterval.Text = converter.ValueToString(value);
            }
        }

        private void ParameterSettingsForm_Load(object sender, EventArgs e)
        {
            CurrentParameterType = ParameterType;
        }

        private void _BtnOk_Click(object sender, EventArgs e)
        {
            // Runs before the OK button's DialogResult closes the form, so ParameterType changes
            // only on OK.
            ParameterType = CurrentParameterType;
        }
    }

}
