/*
 * Shows one parameter on a single row: a move grip, two input icons and a parameter icon in an
 * auto-sizing panel, then a bold value label that fills the remaining width. The properties pass
 * straight through to those child controls, so each setter changes what is drawn at once.
 */
using BrireDex.Theme;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace MeterFramework.Gui.Parameters
{
    /// <summary>
    /// Элемент управления, отображающий параметр в строке
    /// </summary>
    public partial class ParameterBox1Row : UserControl, IParameterBox
    {
        #region Constructor

        public ParameterBox1Row()
        {
            // Must run before any property is used, because every accessor below dereferences the
            // child controls created here.
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Ручка перемещения
        /// </summary>
        public ValreNor.GUI.GripControl Grip => _GripControl;
        /// <summary>
        /// Элемент управления
        /// </summary>
        public UserControl Control => this;

        /// <summary>
        /// Значок входного сигнала 1
        /// </summary>
        public Image Input1Icon
        {
            get => _BoxInput1Icon.Image;
            set => _BoxInput1Icon.Image = value;
        }
        /// <summary>
        /// Значок входного сигнала 2
        /// </summary>
        public Image Input2Icon
        {
            get => _BoxInput2Icon.Image;
            set => _BoxInput2Icon.Image = value;
        }

        /// <summary>
        /// Видимость значка входного сигнала 2
        /// </summary>
        public bool Input2IconIsVisible
        {
            // Hiding this icon lets the auto-sizing icon panel shrink from 78 to 52 pixels, and
            // the filling value label takes the freed width.
            get => _BoxInput2Icon.Visible;
            set => _BoxInput2Icon.Visible = value;
        }

        /// <summary>
        /// Значок параметра
        /// </summary>
        public Image ParameterIcon
        {
            get => _BoxParameterIcon.Image;
            set => _BoxParameterIcon.Image = value;
        }

        /// <summary>
        /// Заголовок
        /// </summary>
        public string Caption
        {
            // This layout has no caption label, so reads always return an empty string and writes
            // are discarded.
            get => "";
            set { }
        }

        /// <summary>
        /// Значение
        /// </summary>
        public string Value
        {
            get => _LabelValue.Text;
            // The label uses AutoEllipsis, so text too long for the row is cut off with an
            // ellipsis rather than wrapped.
            set => _LabelValue.Text = value;
        }

        #region IParameterBox implimentation

        public ThemeV3 Theme { get; set; }
        public bool Active { get; set; }
        public event EventHandler OnActivate;

        #endregion

        #region Save-Load

        internal void SaveToXml(XmlNode destNode)
        {
        }

        internal void LoadFromXml(XmlNode sourceNode)
        {
        }

        #endregion
    }
}
