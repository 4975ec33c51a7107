/*
 * Helpers for user-facing WinForms dialogs. The ShowNonBlocking variants run a plain message box
 * on a new thread, so the caller continues at once. The error helpers build a text from optional
 * parts through MakeMessage and show it modally through ShowMessageBox; ShowError adds localized
 * labels before the error text and any inner exception. InputBox builds a small prompt form in
 * code and returns the entered text by reference.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using ValreNor.Properties;
using System.Linq;

namespace ValreNor
{
    public class MessageLib
    {
        /// <summary>
        /// Each call starts its own thread, and the box has no owner window. Its result is
        /// discarded. New threads are foreground threads, so the process keeps running until the
        /// box is closed.
        /// </summary>
        public static void ShowNonBlocking(string text, string caption)
        {
            new Thread(() =>
            {
                MessageBox.Show(text, caption);
            }).Start();
        }

        public static void ShowNonBlocking(string text, string caption, MessageBoxButtons buttons)
        {
            new Thread(() =>
            {
                MessageBox.Show(text, caption, buttons);
            }).Start();
        }

        public static void ShowNonBlocking(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            new Thread(() =>
            {
                MessageBox.Show(text, caption, buttons, icon);
            }).Start();
        }

        /// <summary>
        /// Joins the non-empty parts with a blank line between them; e.g. intro "A", a null message
        /// and action "B" give "A\r\n\r\nB". If every part is null or empty, the introduction
        /// itself is returned, and it may be null.
        /// </summary>
        private static string MakeMessage(string strIntroduction, string strMessage, string strAction)
        {
            var strFull = strIntroduction;

            if (!string.IsNullOrEmpty(strMessage))
            {
                if (!string.IsNullOrEmpty(strFull))
                {
                    strFull += "\r\n\r\n";
                }
                strFull += strMessage;
            }

            if (!string.IsNullOrEmpty(strAction))
            {
                if (!string.IsNullOrEmpty(strFull))
                {
                    strFull += "\r\n\r\n";
                }
                strFull += strAction;
            }

            return strFull;
        }


        public static DialogResult ShowMessageBox(string strCaption, string strIntroduction, string strMessage, string strAction,
            MessageBoxButtons enButtons = MessageBoxButtons.OK, MessageBoxIcon enIcon = MessageBoxIcon.Warning, IWin32Window window = null)
        {
            var msg = MakeMessage(strIntroduction, strMessage, strAction);
            // A null window leaves the box without an explicit owner.
            return MessageBox.Show(window, msg, strCaption, enButtons, enIcon);
        }

        public static DialogResult ShowError(string strCaption, string strIntroduction, string strError, string strAction)
        {
            string strMessage = null;
            // The localized error label is added only when there is error text, so an empty
            // strError leaves just the introduction and the action.
            if (!string.IsNullOrEmpty(strError))
            {
                strMessage = Resources.STR_Error + ":  " + strError;
            }
            return ShowMessageBox(strCaption, strIntroduction, strMessage, strAction, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult ShowError(string strCaption, string strIntroduction, Exception ex, string strAction = null)
        {
            if (null == ex)
            {
                // A null exception is rejected because its Message is read below.
                throw new ArgumentNullException("ex");
            }

            string strMessage = ex.Message;
            // Only the first inner exception is shown; deeper ones are not walked.
            if (ex.InnerException != null)
            {
                strMessage += "\r\n" + Resources.STR_InnerError + ":  " + ex.InnerException.Message;
            }

            return ShowError(strCaption, strIntroduction, strMessage, strAction);
        }

        [Obsolete("Use similar functions from logging libraries (e.g. NLog)")]
        public static void OutputException(Exception exception)
        {
        }

        /// <summary>
        /// Shows a modal prompt with OK and Cancel; Enter and Escape map to them through
        /// AcceptButton and CancelButton.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;

            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new System.Drawing.Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // The width is set after the controls are added, so the right edge of the auto-sized
            // label is known; a long prompt widens the form beyond the 300-pixel minimum.
            form.ClientSize = new System.Drawing.Size(System.Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // value is overwritten whichever way the form closed, so callers must check the
            // returned DialogResult before using it.
            value = textBox.Text;
            return dialogResult;
        }
    }
}
