/*
 * A popup form that lets the user pick one string from Items. It builds one button per item when
 * InitSettings runs, so Items, Images, TextAlign and SelectedItemIndex must be set before then.
 * Each button's Tag holds its index into Items. Clicking, focusing and theming all use that index
 * to find a button. A click stores the index, calls SettingsChanged and closes the form.
 * ApplyTheme gives the button for the selected index the active colours.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BECSControls.Buttons;
using ValreNor;
using BrireDex.Theme;

namespace MeterFramework.Gui.Helpers
{
/// <summary>
/// Форма выбора элемента из списка
/// </summary>
	public class ListItemSelectorForm : SettingsEditorForm
	{
#region Конструкторы и скрытые члены

		/// <summary>
		/// Holds designer components; Dispose releases them.
		/// </summary>
		private IContainer components;


/// <summary>
/// Конструктор
/// </summary>
		public ListItemSelectorForm()
		{
			InitializeComponent();
			// -1 means nothing is selected, so SelectedItem returns null and no button is
			// highlighted until a caller sets an index.
			SelectedItemIndex = -1;
			TextAlign = ContentAlignment.MiddleCenter;
		}

#endregion Конструкторы и скрытые члены


#region Переопределяемые методы


/// <summary>
/// Обновление настроек
/// </summary>
/// <returns>True - не нужно обновлять</returns>
		protected override bool InitSettings()
		{
			// With no items nothing is built, and false is returned.
			if (Items == null || Items.Count < 1) {
				return false;
			}

			// When the close button is shown, the list starts below it; otherwise it starts almost
			// at the top edge.
			int Top = (CloseBtnVisible) ? 23 : 2;
			int Width = 0;
			if (Items != null) {
				for (int i = 0; i < Items.Count; i++) {
					// AutoSize makes the button size itself to its text, so its Width and Height
					// read below reflect the item's text and image.
					BECSButton Btn = new BECSButton() { AutoSize = true };
					// Images is optional and may be shorter than Items; buttons past its end get
					// no image.
					if (Images != null && i < Images.Count) {
						Btn.Image = Images[i];
					}
					Btn.ImageAlign = ContentAlignment.MiddleLeft;
					Btn.Top = Top;
					Btn.Left = 2;
					Controls.Add(Btn);
					Btn.Text = Items[i];
					Btn.TextAlign = TextAlign;
					Btn.Tag = i;
					Btn.Click += btn_Click;
					// The buttons stack one pixel apart. For example, three 20-pixel buttons with
					// the close button visible sit at 23, 44 and 65; Top ends at 86, and the form
					// height becomes 88.
					Top += Btn.Height + 1;
					Width = Math.Max(Width, Btn.Width);
				}
				// A second pass gives every button on the form the widest measured width, so the
				// column lines up.
				for (int i = 0; i < Controls.Count; i++) {
					if (Controls[i] is BECSButton) {
						Controls[i].Width = Width;
					}
				}
				Height = Top + 2;
				// Two pixels of margin on each side, plus two more, are added around the widest
				// button.
				this.Width = Width + 2 + 2 + 2;
			}

			// Focus goes to the preselected button if there is one; otherwise the form itself
			// takes focus.
			BECSButton Selected = SelectedButton;
			if (Selected != null) {
				Selected.Select();
			} else {
				Select();
			}

			return true;
		}


/// <summary>
/// Выбранна кнопка элемента
/// </summary>
		private BECSButton SelectedButton
		{
			get {
				// An out-of-range index gives no button instead of a failed lookup.
				if (SelectedItemIndex < 0 || Items == null || SelectedItemIndex >= Items.Count) {
					return null;
				}
				return Controls.OfType<BECSButton>().FirstOrDefault(btn => (int)btn.Tag == SelectedItemIndex);
			}
		}


/// <summary>
/// Обработка нажатия кнопок
/// </summary>
/// <param name="sender">Отправитель</param>
/// <param name="e">Агрументы события</param>
		private void btn_Click(object sender, EventArgs e)
		{
			BECSButton Btn = sender as BECSButton;
			// The index is stored before SettingsChanged is called, so handlers read the new
			// choice.
			SelectedItemIndex = (int)Btn.Tag;
			SettingsChanged();
			Close();
		}

/// <summary>
/// Внедрить тему
/// </summary>
		protected override void ApplyTheme()
		{
			base.ApplyTheme();

			// All colours are taken from named nodes of the current theme; each button gets the
			// shared foreground colour.
			Color ControlForeColor = Theme.NodeByPath<ThemeColorV3>("ForeColor").Color;
			ThemeV3 ActiveItemTheme = Theme.NodeByPath<ThemeV3>("ActiveItem");
			ThemeV3 ItemTheme = Theme.NodeByPath<ThemeV3>("Item");

			for (int i = 0; i < Controls.Count; i++) {
				BECSButton CurCtrl = Controls[i] as BECSButton;
				if (CurCtrl == null) continue;

				CurCtrl.ForeColor = ControlForeColor;
				// Only the button whose Tag matches SelectedItemIndex gets the active-item
				// colours.
				if ((int)CurCtrl.Tag == SelectedItemIndex) {
					QuickSettingsTheme.SetColors(CurCtrl, ActiveItemTheme);
				} else {
					QuickSettingsTheme.SetColors(CurCtrl, ItemTheme);
				}
			}
		}
#endregion Переопределяемые методы

#region Свойства


/// <summary>
/// Текст в кнопках
/// </summary>
		public List<string> Items { get; set; }


/// <summary>
/// Список изображений кнопок
/// </summary>
		public List<Image> Images { get; set; }


/// <summary>
/// Выбранный элемент
/// </summary>
		public int SelectedItemIndex { get; set; }


/// <summary>
/// Текст выбранной кнопки
/// </summary>
		public string SelectedItem
		{
			get {
				if (Items == null || Items.Count < 1) {
					return null;
				}
				if (SelectedItemIndex < 0) {
					return null;
				}
				return Items[SelectedItemIndex];
			}
			set {
				if (Items == null) {
					throw new InvalidOperationException("Could not set SelectedItem, Items = null");
				}

				// IndexOf finds the first match, so if the list has duplicate strings, the
				// earliest one is selected.
				int Index = Items.IndexOf(value);
				if (Index < 0) {
					throw new ArgumentOutOfRangeException("SelectedItem", "Items does not contain SelectedItem");
				} else {
					SelectedItemIndex = Index;
				}
			}
		}


/// <summary>
/// Выравнивание текста в кнопках
/// </summary>
		public ContentAlignment TextAlign { get; set; }

#endregion Свойства


#region Dispose


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit dispose, never from the
			// finalizer path.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

#endregion



		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // _btnClose
            // 
            this._btnClose.Location = new System.Drawing.Point(110, 2);
            // 
            // ListItemSelectorForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(130, 89);
            this.ControlBox = false;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListItemSelectorForm";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);

		}

		#endregion
	}

}
