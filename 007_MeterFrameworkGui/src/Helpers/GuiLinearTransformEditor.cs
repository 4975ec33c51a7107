using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MeterFramework.Gui.Helpers
{
    /// <summary>
    /// Property grid editor of an output's linear transform: opens GuiLinearTransformEditorForm
    /// beside the pointer and writes the form's values back when it applies them.
    /// </summary>
    public class GuiLinearTransformEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var transform = value as GuiLinearTransform;
            if (transform == null)
                return value;

            using (var form = new GuiLinearTransformEditorForm()
            {
                A = transform.A,
                B = transform.B,
                TransformEnabled = transform.Enabled
            })
            {
                form.DockTo(new Rectangle(Control.MousePosition, Size.Empty), Orientation.Horizontal, ValreNor.EnumCorner.RightBottom);
                form.OnApplySettings += (obj, args) =>
                {
                    // A is set before B, since the transform keeps B divided by A.
                    transform.Enabled = form.TransformEnabled;
                    transform.A = (float)form.A;
                    transform.B = (float)form.B;
                };

                var editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (editorService != null)
                    editorService.ShowDialog(form);
                else
                    form.ShowDialog();
            }
            return value;
        }
    }
}
