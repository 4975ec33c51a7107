/*
 * Shows the startup dialog, which offers a new item, a new item from a template, opening a file,
 * or one of the recently used measurements and templates. The constructor fills up to three links
 * per recent list from the paths it is given. Each click handler records an Action, plus a path in
 * File for recent links, then sets DialogResult to OK, which closes the modal dialog. The caller
 * reads Action and File afterwards. Load resets both, so a dialog closed without a choice reports
 * Undefined and null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace MeterFramework.App
{
    public partial class FormStartupWindow : Form
    {
        /// <summary>
        /// Must equal the number of link controls in each group, three, because the constructor
        /// fills array slots 0 to 2.
        /// </summary>
        const int MAX_FLWS = 3; // кол-во шаблонов+измерений в списках последних файлов

        /// <summary>
        /// Only OpenFile and OpenTemplate come with a path in File, taken from a recent-file link;
        /// Undefined means no choice was made.
        /// </summary>
        public enum EnumAction { 
            Undefined,
            New,
            NewByTemplate,
            OpenTemplate,
            Open,
            OpenFile}

        public FormStartupWindow(List<string> recentMeasurements, List<string> recentTemplates)
            : base()
        {
            InitializeComponent();
            // The arrays already exist from their field initializers, but the link controls exist
            // only after InitializeComponent, so these assignments must follow it.
            _MeasurementLinks[0] = _LinkM1;
            _MeasurementLinks[1] = _LinkM2;
            _MeasurementLinks[2] = _LinkM3;
            _TemplateLinks[0] = _LinkT1;
            _TemplateLinks[1] = _LinkT2;
            _TemplateLinks[2] = _LinkT3;
            FillLinks(recentMeasurements, _MeasurementLinks, _LabelMeasurementsAbsent);
            FillLinks(recentTemplates, _TemplateLinks, _LabelTemplatesAbsent);
        }

        public EnumAction Action { get; private set; }
        public String File { get; private set; }

        private LinkLabel[] _MeasurementLinks = new LinkLabel[MAX_FLWS];
        private LinkLabel[] _TemplateLinks = new LinkLabel[MAX_FLWS];

        private void FillLinks(List<string> lastFiles, LinkLabel[] links, Label labelAbsent)
        {
            // Hiding every slot first keeps the unused links hidden when fewer files than links
            // are given.
            for (int i = 0; i < links.Length; i++)
            {
                links[i].Visible = false;
            }
                            
            int count = 0;
            if (lastFiles != null)
            {
               // Example: five recent files fill all three links, while one file shows only the
               // link "1 " plus its path and leaves two hidden.
               count = Math.Min(lastFiles.Count, links.Length);                                    
               for (int i = 0; i < count; i++)
               {
                   LinkLabel link = links[i];
                   link.Text = (i + 1).ToString() + " " + lastFiles[i];
                   // Tag keeps the bare path without the number prefix, and the click handlers
                   // read the path back from here.
                   links[i].Tag = lastFiles[i];
                   links[i].Visible = true;
               }
            }
            // A null or empty list leaves count at zero, so the label saying there are no recent
            // files is shown instead.
            labelAbsent.Visible = count == 0;            
        }

        #region EventCatchers

        private void _BtnNew_Click(object sender, EventArgs e)
        {
            Action = EnumAction.New;
            DialogResult = DialogResult.OK;
        }

        private void _BtnNewByTemplate_Click(object sender, EventArgs e)
        {
            Action = EnumAction.NewByTemplate;
            DialogResult = DialogResult.OK;
        }

        private void _BtnOpen_Click(object sender, EventArgs e)
        {
            Action = EnumAction.Open;
            DialogResult = DialogResult.OK;
        }

        private void _LinkM_Click(object sender, EventArgs e)
        {
            Action = EnumAction.OpenFile;
            File = (string)((LinkLabel)sender).Tag;
            DialogResult = DialogResult.OK;
        }

        private void _LinkT_Click(object sender, EventArgs e)
        {
            Action = EnumAction.OpenTemplate;
            File = (string)((LinkLabel)sender).Tag;
            DialogResult = DialogResult.OK;
        }

        private void FormStartupWindow_Load(object sender, EventArgs e)
        {
            // Load runs after the constructor, so each display starts with no action and no file
            // recorded.
            Action = EnumAction.Undefined;
            File = null;
        }
        #endregion
    }
}
