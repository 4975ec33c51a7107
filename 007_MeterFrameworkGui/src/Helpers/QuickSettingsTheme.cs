/*
 * Supplies the default theme tree and its localized labels for the quick-settings panel, and
 * applies button colours from a theme subtree. The default theme is a static tree that callers get
 * only as clones. A replacement theme is checked against the current one before it is stored, and
 * null restores the built-in tree. The localization tree mirrors the theme paths and is built
 * lazily on first access. Both SetColors overloads read the same five colour nodes and hand them
 * to BECSButton.
 */
using System.Drawing;
using System.Windows.Forms;
using BECSControls.Buttons;
using ValreNor;
using BrireDex.Theme;

namespace MeterFramework.Gui.Helpers
{
	public class QuickSettingsTheme
	{
		/// <summary>
		/// Built once, during type initialization.
		/// </summary>
		private static ThemeV3 _defaultTheme = CreateDefaultTheme();
		public static ThemeV3 DefaultTheme
		{
			get
			{
				// Returns a clone, so edits by a caller do not alter the stored default.
				return (ThemeV3)((BaseTreeNode)_defaultTheme).Clone();
			}

			set
			{
				// Assigning the same reference is a no-op, and null rebuilds the built-in default.
				if (_defaultTheme == value)
					return;
				if (value == null)
				{
					_defaultTheme = CreateDefaultTheme();
					return;
				}
				// Validation runs before the assignment, so if Validate throws, the stored theme
				// stays as it was.
				BaseTreeNode.Validate((BaseTreeNode)_defaultTheme, (BaseTreeNode)value, true, true);
				_defaultTheme = value;
			}
		}

		public static ThemeV3 CreateDefaultTheme()
		{
			ThemeV3 theme = new ThemeV3();

			// Colours come from SystemColors as they are at the moment of creation.
			theme.AddByPath("BackColor", new ThemeColorV3(SystemColors.Control));
			theme.AddByPath("ForeColor", new ThemeColorV3(SystemColors.ControlText));
			theme.AddByPath("BorderColor", new ThemeColorV3(SystemColors.ActiveBorder));
			theme.AddByPath("Buttons/MainColor", new ThemeColorV3(SystemColors.ButtonFace));
			theme.AddByPath("Buttons/AddColor", new ThemeColorV3(SystemColors.ButtonFace));
			theme.AddByPath("Buttons/BorderColor", new ThemeColorV3(SystemColors.ControlText));
			theme.AddByPath("Buttons/BorderColorOnFocus", new ThemeColorV3(SystemColors.ActiveBorder));
			theme.AddByPath("Buttons/BorderColorOnMouseOver", new ThemeColorV3(SystemColors.ActiveBorder));
		    // Nests the settings editor's own default theme as a subtree.
		    theme.AddByPath("DropDownPanels", SettingsEditorForm.CreateDefaultTheme());

            return theme;
		}

		static private ThemeLocalization _themeLocalization = null;
		public static ThemeLocalization ThemeLocalization
		{
			get
			{
				// Built on first access and then reused on every later access.
				if (_themeLocalization == null)
				{
					_themeLocalization = new ThemeLocalization();
					_themeLocalization.AddByPath("BackColor",
						new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
					_themeLocalization.AddByPath("ForeColor",
						new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));
					_themeLocalization.AddByPath("BorderColor",
						new ThemeLocalization("en", "Border color", "ru", "Цвет рамки"));
					// The Buttons group gets a label even though it has no colour of its own.
					_themeLocalization.AddByPath("Buttons",
						new ThemeLocalization("en", "Buttons", "ru", "Кнопки"));
					_themeLocalization.AddByPath("Buttons/MainColor",
						new ThemeLocalization("en", "Main color", "ru", "Основной цвет"));
					_themeLocalization.AddByPath("Buttons/AddColor",
						new ThemeLocalization("en", "Additional color", "ru", "Дополнительный цвет"));
					_themeLocalization.AddByPath("Buttons/BorderColor",
						new ThemeLocalization("en", "Border color", "ru", "Цвет границы"));
					_themeLocalization.AddByPath("Buttons/BorderColorOnFocus",
						new ThemeLocalization("en", "Border color (focused)", "ru", "Цвет границы (фокус)"));
					_themeLocalization.AddByPath("Buttons/BorderColorOnMouseOver",
						new ThemeLocalization("en", "Border color (mouse over)", "ru", "Цвет границы (курсор мыши)"));
				    _themeLocalization.AddByPath("DropDownPanels",
				        new ThemeLocalization(SettingsEditorForm.ThemeLocalization, "en", "Dropdown panels", "ru",
				            "выпадающие панели"));
                }
				return _themeLocalization;
			}
		}

		public static void SetColors(Control.ControlCollection controls, ThemeV3 theme)
		{
			// Names are read with Node, not by path, so the theme passed in must hold MainColor
			// and the other colours directly, as the Buttons node of the default theme does.
			Color mainColor = theme.Node<ThemeColorV3>("MainColor").Color;
			Color addColor = theme.Node<ThemeColorV3>("AddColor").Color;
			Color borderColor = theme.Node<ThemeColorV3>("BorderColor").Color;
			Color borderColorOnFocus = theme.Node<ThemeColorV3>("BorderColorOnFocus").Color;
			Color borderColorOnMouseOver = theme.Node<ThemeColorV3>("BorderColorOnMouseOver").Color;

			// Applies the colours to the buttons within the given control collection.
			BECSButton.SetColors(controls,
				mainColor,
				addColor,
				borderColor,
				borderColorOnFocus,
				borderColorOnMouseOver
				);
		}

		public static void SetColors(BECSButton btn, ThemeV3 theme)
		{
			// Reads the same five nodes as the collection overload but colours one button only.
			Color mainColor = theme.Node<ThemeColorV3>("MainColor").Color;
			Color addColor = theme.Node<ThemeColorV3>("AddColor").Color;
			Color borderColor = theme.Node<ThemeColorV3>("BorderColor").Color;
			Color borderColorOnFocus = theme.Node<ThemeColorV3>("BorderColorOnFocus").Color;
			Color borderColorOnMouseOver = theme.Node<ThemeColorV3>("BorderColorOnMouseOver").Color;

			btn.SetColors(
				mainColor,
				addColor,
				borderColor,
				borderColorOnFocus,
				borderColorOnMouseOver
				);
		}
	}
}
