/*
 * Defines the theme element IDs used by the graph control, builds two built-in themes that fill
 * those IDs with light or dark appearance values, and maps a zero-based graph, marker-group or
 * X-axis-label index to the matching numbered element. Both creation methods return a new Theme
 * tagged with the built-in it came from, and both register the same set of IDs with different
 * values. Code that resolves elements by these IDs therefore works with either theme. The getters
 * add a 1-based number to a base ID and look it up in the passed theme, so the counts declared
 * here must match the numbered elements the creation methods register.
 */
#nullable enable

using Altalia.GraphComponent.Resources;
using Altalia.Themes;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Altalia.GraphComponent
{
	/// <summary>
	/// Provides methods for accessing GraphControl theme elements
	/// </summary>
    public static class GraphControlTheme
	{
		#region Colors and other appearance values
		/// <summary>
		/// Max count of graph plot colors usable while generating colors for new graph
		/// </summary>
		public static readonly int GraphColorCount = 8;

		/// <summary>
		/// Base prefix for the per-graph plot pens: the themes register this prefix plus "1"
		/// through "8", and GetGraphColor resolves them, while the back and grid IDs below are used
		/// as they stand.
		/// </summary>
		public static string GraphSignalForePenID = "Graphs/ForeColor";
		public static string GraphBackBrushID = "Graphs/BackColor";
		public static string GraphGridBrushID = "Graphs/GridColor";

		/// <summary>
		/// Selection IDs: both themes register the back brush as Color.Empty and the fore pen as a
		/// dotted line of width 1.0, black in the light theme and light gray in the dark one.
		/// </summary>
		public static string SelectionForePenID = "Selection/ForeColor";
		public static string SelectionBackBrushID = "Selection/BackColor";

		/// <summary>
		/// X-axis background brush, white in the light theme and black in the dark one.
		/// </summary>
		public static string XAxisBackBrushID = "Axes/XAxisBackBrush";

		/// <summary>
		/// Active and inactive Y-axis backgrounds: in both themes they share one GraphRes string as
		/// second argument and differ only by ID and color.
		/// </summary>
		public static string YAxisBackBrushActiveID = "Axes/YAxisBackColorActive";
		public static string YAxisBackBrushInactiveID = "Axes/YAxisBackColorPassive";
		public static string YAxisGroupBrushID = "Axes/YAxisGroupBrush";
		public static string XAxisNameBrushID = "Axes/XAxisNameBrush";
		public static string XAxisNameFontID = "Axes/XAxisNameFont";
		public static string YAxisNameFontID = "Axes/YAxisNameFont";
		/// <summary>
		/// Scale fonts: the major X-axis scale font is Tahoma 9 bold in both themes, and the minor
		/// X-axis and Y-axis scale fonts are Tahoma 8 regular.
		/// </summary>
		public static string XAxisScaleMajorFontID = "Axes/XAxisScaleMajorFont";
		public static string XAxisScaleMinorFontID = "Axes/XAxisScaleMinorFont";
		public static string YAxisScaleFontID = "Axes/YAxisScaleFont";
		public static string XAxisScaleMajorBrushID = "Axes/XAxisScaleMajorBrush";
		public static string XAxisScaleMinorBrushID = "Axes/XAxisScaleMinorBrush";
		public static string XAxisScalePenID = "Axes/XAxisScalePen";
		public static string YAxisScalePenID = "Axes/YAxisScalePen";

		/// <summary>
		/// Max count of XAxisLabel plot colors usable while generating colors for new XAxisLabel
		/// </summary>
		public static int XAxisLabelsColorCount = 2;

		/// <summary>
		/// The label pen ID is a prefix numbered 1 and 2 to match XAxisLabelsColorCount, while the
		/// single label font ID carries no number.
		/// </summary>
		public static string XAxisLabelsFontID = "XAxisLabels/Font";
		public static string XAxisLabelsForePenID = "XAxisLabels/ForeColor";
		
		/// <summary>
		/// Measure-tool IDs: the text font takes ThemeFont.DefaultFont, and the cursor font is
		/// built from the same family and style with a size 1.0 smaller.
		/// </summary>
		public static string AxisToolBackBrushID = "Axes/MeasTools/BackColor";
		public static string AxisToolForePenID = "Axes/MeasTools/ForeColor";
		public static string AxisToolCursorFontID = "Axes/MeasTools/CursorFont";
		public static string AxisToolFontID = "Axes/MeasTools/MeasFont";

		/// <summary>
		/// Sight point pen ID, registered red in both themes.
		/// </summary>
		public static string SightPointActivePenID = "SightPoint/ActiveColor";

		/// <summary>
		/// Max count of marker group colors usable while generating colors for new marker
		/// </summary>
		public static readonly int MarkerGroupCount = 3;
		/// <summary>
		/// Marker prefixes: fonts, back brushes and fore pens each get the suffixes 1 to 3, one per
		/// marker group, resolved by GetMarkerFont, GetMarkerBackColor and GetMarkerForeColor.
		/// </summary>
		public static string MarkerFontID = "Marker/Font";
		public static string MarkerBackBrushID = "Marker/BackColor";
		public static string MarkerForePenID = "Marker/ForeColor";

		/// <summary>
		/// Header tool IDs: both themes give the border pen width 1.0 and the active border pen
		/// width 2.0, plus a Tahoma 9 caption font and a Tahoma 10 bold value font.
		/// </summary>
		public static string HeaderBackBrushID = "HeaderTool/BackColor";
		public static string HeaderTextBrushID = "HeaderTool/TextColor";
		public static string HeaderBorderPenID = "HeaderTool/BorderColor";
		public static string HeaderActiveBorderPenID = "HeaderTool/ActiveBackColor";
		public static string HeaderCaptionFontID = "HeaderTool/CaptionFont";
		public static string HeaderValueFontID = "HeaderTool/ValueFont";
		#endregion

		#region Theme creation methods
		/// <summary>
		/// Create default light color theme
		/// </summary>
		public static Theme CreateDefaultLightTheme()
		{
			// Every call builds a new Theme object rather than returning a shared one.
			Theme o = new Theme();

			// CreatedFrom records which built-in set this theme started from.
			o.CreatedFrom = Theme.BuiltIn.Light;
			// Registers all elements in one call. Graph pens use suffixes 1..8 and marker elements
			// 1..3 to match GraphColorCount and MarkerGroupCount, so changing a count needs
			// matching numbered elements here and in the dark theme. The grid brush is DimGray
			// with alpha 255-85 = 170, so the grid is drawn partly transparent.
			o.AddElements(new ThemeElement[] {
				//Graph colors
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "1",GraphRes.GraphSignalForePen + "1",Color.Green),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "2",GraphRes.GraphSignalForePen + "2",Color.Blue),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "3",GraphRes.GraphSignalForePen + "3",Color.DarkBlue),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "4",GraphRes.GraphSignalForePen + "4",Color.DarkMagenta),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "5",GraphRes.GraphSignalForePen + "5",Color.Firebrick),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "6",GraphRes.GraphSignalForePen + "6",Color.DarkCyan),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "7",GraphRes.GraphSignalForePen + "7",Color.DarkOrange),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "8",GraphRes.GraphSignalForePen + "8",Color.DarkGray),
				new ThemeBrush(GraphControlTheme.GraphBackBrushID,GraphRes.GraphBackBrush,Color.White),
				new ThemeBrush(GraphControlTheme.GraphGridBrushID,GraphRes.GraphGridBrush,Color.FromArgb(255-85,Color.DimGray)),
				
				//Graph selection
				new ThemePen(GraphControlTheme.SelectionForePenID,GraphRes.SelectionForePen,new PenDescr(Color.Black,1.0f,DashStyle.Dot)),
				new ThemeBrush(GraphControlTheme.SelectionBackBrushID,GraphRes.SelectionBackBrush,Color.Empty),
				
				//XAxis appearance
				new ThemeBrush(GraphControlTheme.XAxisBackBrushID,GraphRes.XAxisBackBrush,Color.White),
				
				new ThemeBrush(GraphControlTheme.YAxisBackBrushActiveID,GraphRes.YAxisBackBrush,Color.Black),
				new ThemeBrush(GraphControlTheme.YAxisBackBrushInactiveID,GraphRes.YAxisBackBrush,Color.White),
				new ThemeFont(GraphControlTheme.XAxisNameFontID,GraphRes.XAxisNameFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.YAxisNameFontID,GraphRes.YAxisNameFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemeBrush(GraphControlTheme.XAxisNameBrushID,GraphRes.XAxisNameBrush,Color.Black),
				new ThemeBrush(GraphControlTheme.YAxisGroupBrushID,GraphRes.YAxisGroupBrush,Color.DarkGray),
				
				new ThemeFont(GraphControlTheme.XAxisScaleMajorFontID,GraphRes.XAxisScaleMajorFont,"Tahoma",9.0f,FontStyle.Bold),
				new ThemeFont(GraphControlTheme.XAxisScaleMinorFontID,GraphRes.XAxisScaleMinorFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.YAxisScaleFontID,GraphRes.YAxisScaleFont,"Tahoma",8.0f,FontStyle.Regular),
				
				new ThemeBrush(GraphControlTheme.XAxisScaleMajorBrushID,GraphRes.XAxisScaleMajorBrush,Color.Black),
				new ThemeBrush(GraphControlTheme.XAxisScaleMinorBrushID,GraphRes.XAxisScaleMinorBrush,Color.Black),
				new ThemePen(GraphControlTheme.XAxisScalePenID,GraphRes.XAxisScalePen,Color.Black),
				new ThemePen(GraphControlTheme.YAxisScalePenID,GraphRes.YAxisScalePen,Color.White),

				//XAxisLabel appearance
				new ThemeFont(GraphControlTheme.XAxisLabelsFontID,GraphRes.XAxisLabelsFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemePen(GraphControlTheme.XAxisLabelsForePenID+"1",GraphRes.XAxisLabelsForePen+"1",Color.Gray),
				new ThemePen(GraphControlTheme.XAxisLabelsForePenID+"2",GraphRes.XAxisLabelsForePen+"2",Color.Blue),

				//Axes tools appearance
				new ThemeBrush(GraphControlTheme.AxisToolBackBrushID,GraphRes.MeasToolBackBrush,Color.White),
				new ThemePen(GraphControlTheme.AxisToolForePenID,GraphRes.MeasToolForePen,Color.DarkBlue),
				new ThemeFont(GraphControlTheme.AxisToolFontID,GraphRes.MeasToolTextFont, ThemeFont.DefaultFont),
				new ThemeFont(GraphControlTheme.AxisToolCursorFontID,GraphRes.MeasToolCursorFont, ThemeFont.DefaultFont.FontFamily,
					ThemeFont.DefaultFont.FontSize-1.0f, ThemeFont.DefaultFont.FontStyle),

				//SightPoint appearance
				new ThemePen(GraphControlTheme.SightPointActivePenID,GraphRes.SightPointActivePen,Color.Red),

				//Marker appearance
				new ThemeFont(GraphControlTheme.MarkerFontID+"1",GraphRes.MarkerFont+"1",
					"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.MarkerFontID+"2",GraphRes.MarkerFont+"2",
					"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.MarkerFontID+"3",GraphRes.MarkerFont+"3",
					"Tahoma",8.0f,FontStyle.Regular),
				new ThemeBrush(GraphControlTheme.MarkerBackBrushID+"1",GraphRes.MarkerBackBrush+"1",Color.White),
				new ThemeBrush(GraphControlTheme.MarkerBackBrushID+"2",GraphRes.MarkerBackBrush+"2",Color.LightYellow),
				new ThemeBrush(GraphControlTheme.MarkerBackBrushID+"3",GraphRes.MarkerBackBrush+"3",Color.LightYellow),
				new ThemePen(GraphControlTheme.MarkerForePenID+"1",GraphRes.MarkerForePen+"1",Color.Black),
				new ThemePen(GraphControlTheme.MarkerForePenID+"2",GraphRes.MarkerForePen+"2",Color.Blue),
				new ThemePen(GraphControlTheme.MarkerForePenID+"3",GraphRes.MarkerForePen+"3",Color.Red),

				//HeaderTool appearance
				new ThemeBrush(GraphControlTheme.HeaderBackBrushID,GraphRes.HeaderBackBrush,Color.White),
				new ThemeBrush(GraphControlTheme.HeaderTextBrushID,GraphRes.HeaderTextBrush,Color.Black),
				new ThemePen(GraphControlTheme.HeaderBorderPenID,GraphRes.HeaderBorderPen,Color.Gray,1.0f),
				new ThemePen(GraphControlTheme.HeaderActiveBorderPenID,GraphRes.HeaderActiveBorderPen,Color.DarkGray,2.0f),
				new ThemeFont(GraphControlTheme.HeaderCaptionFontID,GraphRes.HeaderCaptionFont,"Tahoma",9.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.HeaderValueFontID,GraphRes.HeaderValueFont,"Tahoma",10.0f,FontStyle.Bold),
			});

			return o;
		}

		/// <summary>
		/// Create default dark color theme
		/// </summary>
		public static Theme CreateDefaultDarkTheme()
		{
			// Builds the dark counterpart with the same IDs in the same groups; only the values
			// differ, for example a black graph background and a white eighth plot pen.
			Theme o = new Theme();

			o.CreatedFrom = Theme.BuiltIn.Dark;
			// The grid uses LightGray at alpha 170 (255-85), and all three marker back brushes are
			// black at alpha 160 (255-95), so marker backgrounds are partly transparent.
			o.AddElements(new ThemeElement[] {
				//Graph colors
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "1",GraphRes.GraphSignalForePen + "1",Color.FromArgb(128,255,128)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "2",GraphRes.GraphSignalForePen + "2",Color.FromArgb(96,96,255)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "3",GraphRes.GraphSignalForePen + "3",Color.FromArgb(255,255,64)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "4",GraphRes.GraphSignalForePen + "4",Color.FromArgb(255,64,255)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "5",GraphRes.GraphSignalForePen + "5",Color.FromArgb(240,64,64)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "6",GraphRes.GraphSignalForePen + "6",Color.FromArgb(64,255,255)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "7",GraphRes.GraphSignalForePen + "7",Color.FromArgb(196,196,196)),
				new ThemePen(GraphControlTheme.GraphSignalForePenID + "8",GraphRes.GraphSignalForePen + "8",Color.White),
				new ThemeBrush(GraphControlTheme.GraphBackBrushID,GraphRes.GraphBackBrush,Color.Black),
				new ThemeBrush(GraphControlTheme.GraphGridBrushID,GraphRes.GraphGridBrush,Color.FromArgb(255-85,Color.LightGray)),
				
				//Graph selection
				new ThemePen(GraphControlTheme.SelectionForePenID,GraphRes.SelectionForePen,new PenDescr(Color.LightGray, 1.0f, DashStyle.Dot)),
				new ThemeBrush(GraphControlTheme.SelectionBackBrushID,GraphRes.SelectionBackBrush,Color.Empty),
				
				//XAxis appearance
				new ThemeBrush(GraphControlTheme.XAxisBackBrushID,GraphRes.XAxisBackBrush,Color.Black),
				
				new ThemeBrush(GraphControlTheme.YAxisBackBrushActiveID,GraphRes.YAxisBackBrush,Color.Black),
				new ThemeBrush(GraphControlTheme.YAxisBackBrushInactiveID,GraphRes.YAxisBackBrush,Color.FromArgb(255,64,64,64)),
				new ThemeFont(GraphControlTheme.XAxisNameFontID,GraphRes.XAxisNameFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.YAxisNameFontID,GraphRes.YAxisNameFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemeBrush(GraphControlTheme.XAxisNameBrushID,GraphRes.XAxisNameBrush,Color.LightGray),
				new ThemeBrush(GraphControlTheme.YAxisGroupBrushID,GraphRes.YAxisGroupBrush,Color.LightGray),
				
				new ThemeFont(GraphControlTheme.XAxisScaleMajorFontID,GraphRes.XAxisScaleMajorFont,"Tahoma",9.0f,FontStyle.Bold),
				new ThemeFont(GraphControlTheme.XAxisScaleMinorFontID,GraphRes.XAxisScaleMinorFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.YAxisScaleFontID,GraphRes.YAxisScaleFont,"Tahoma",8.0f,FontStyle.Regular),
				
				new ThemeBrush(GraphControlTheme.XAxisScaleMajorBrushID,GraphRes.XAxisScaleMajorBrush,Color.LightGray),
				new ThemeBrush(GraphControlTheme.XAxisScaleMinorBrushID,GraphRes.XAxisScaleMinorBrush,Color.LightGray),
				new ThemePen(GraphControlTheme.XAxisScalePenID,GraphRes.XAxisScalePen,Color.LightGray),
				new ThemePen(GraphControlTheme.YAxisScalePenID,GraphRes.YAxisScalePen,Color.LightGray),

				//XAxisLabel appearance
				new ThemeFont(GraphControlTheme.XAxisLabelsFontID,GraphRes.XAxisLabelsFont,"Tahoma",8.0f,FontStyle.Regular),
				new ThemePen(GraphControlTheme.XAxisLabelsForePenID+"1",GraphRes.XAxisLabelsForePen+"1",Color.Gray),
				new ThemePen(GraphControlTheme.XAxisLabelsForePenID+"2",GraphRes.XAxisLabelsForePen+"2",Color.RoyalBlue),

				//Axes tools appearance
				new ThemeBrush(GraphControlTheme.AxisToolBackBrushID,GraphRes.MeasToolBackBrush,Color.Black),
				new ThemePen(GraphControlTheme.AxisToolForePenID,GraphRes.MeasToolForePen,Color.SteelBlue),
				new ThemeFont(GraphControlTheme.AxisToolFontID,GraphRes.MeasToolTextFont,ThemeFont.DefaultFont),
				new ThemeFont(GraphControlTheme.AxisToolCursorFontID,GraphRes.MeasToolCursorFont, ThemeFont.DefaultFont.FontFamily,
					ThemeFont.DefaultFont.FontSize-1.0f, ThemeFont.DefaultFont.FontStyle),

				//SightPoint appearance
				new ThemePen(GraphControlTheme.SightPointActivePenID,GraphRes.SightPointActivePen,Color.Red),

				//Marker appearance
				new ThemeFont(GraphControlTheme.MarkerFontID+"1",GraphRes.MarkerFont+"1",
					"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.MarkerFontID+"2",GraphRes.MarkerFont+"2",
					"Tahoma",8.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.MarkerFontID+"3",GraphRes.MarkerFont+"3",
					"Tahoma",8.0f,FontStyle.Regular),
				new ThemeBrush(GraphControlTheme.MarkerBackBrushID+"1",GraphRes.MarkerBackBrush+"1",Color.FromArgb(255-95,Color.Black)),
				new ThemeBrush(GraphControlTheme.MarkerBackBrushID+"2",GraphRes.MarkerBackBrush+"2",Color.FromArgb(255-95,Color.Black)),
				new ThemeBrush(GraphControlTheme.MarkerBackBrushID+"3",GraphRes.MarkerBackBrush+"3",Color.FromArgb(255-95,Color.Black)),
				new ThemePen(GraphControlTheme.MarkerForePenID+"1",GraphRes.MarkerForePen+"1",Color.LightGray),
				new ThemePen(GraphControlTheme.MarkerForePenID+"2",GraphRes.MarkerForePen+"2",Color.Yellow),
				new ThemePen(GraphControlTheme.MarkerForePenID+"3",GraphRes.MarkerForePen+"3",Color.Red),
				
				//HeaderTool appearance
				new ThemeBrush(GraphControlTheme.HeaderBackBrushID,GraphRes.HeaderBackBrush,Color.Black),
				new ThemeBrush(GraphControlTheme.HeaderTextBrushID,GraphRes.HeaderTextBrush,Color.White),
				new ThemePen(GraphControlTheme.HeaderBorderPenID,GraphRes.HeaderBorderPen,Color.Blue,1.0f),
				new ThemePen(GraphControlTheme.HeaderActiveBorderPenID,GraphRes.HeaderActiveBorderPen,Color.Cyan,2.0f),
				new ThemeFont(GraphControlTheme.HeaderCaptionFontID,GraphRes.HeaderCaptionFont,"Tahoma",9.0f,FontStyle.Regular),
				new ThemeFont(GraphControlTheme.HeaderValueFontID,GraphRes.HeaderValueFont,"Tahoma",10.0f,FontStyle.Bold),
			});

			return o;
		}
		#endregion

		#region GetElement methmods
		/// <summary>
		/// Return pen, that suit for specified XAxisLabel.
		/// Allows to generate dynamic color based on color included in range index from 0 to <see cref="XAxisLabelsColorCount"/>-1.
		/// </summary>
		/// <param name="index">Non-negative integer</param>
		public static ThemePen GetXAxisLabelColor(Theme theme, int index)
		{
			// Negative indexes are rejected before the shift to 1-based numbering; unlike the
			// other getters, this one passes only the parameter name.
			if (index < 0)
				throw new ArgumentOutOfRangeException("index");
			// Shifts to the 1-based suffix used in the registered IDs.
			index++;
			// Indexes past the last color are clamped rather than wrapped. With
			// XAxisLabelsColorCount = 2, index 0 gives suffix 1 and index 1 gives 2, while index 5
			// becomes 6 and is cut back to 2. Every later label therefore shares the last pen.
			if (index > XAxisLabelsColorCount)
				index = XAxisLabelsColorCount;

			// Looks up the prefix plus suffix, for example "XAxisLabels/ForeColor2", in the given
			// theme.
			return theme.FindElementByID<ThemePen>(XAxisLabelsForePenID + index.ToString());
		}

		/// <summary>
		/// Return pen, that suit for graph with specified index.
		/// Allows to generate dynamic color based on color included in range 0..<see cref="GraphControlTheme.GraphColorCount"/>-1.
		/// </summary>
		/// <param name="index">Non-negative integer</param>
		public static ThemePen GetGraphColor(Theme theme, int index)
		{
			// Negatives are rejected before the modulo because C# % keeps the sign of the
			// dividend. Index -1 would give -1 % 8 = -1, and after the increment the suffix would
			// be 0, which no theme registers.
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, "Non-negative value required!");
			// Wraps around the palette: with GraphColorCount = 8, index 9 gives 9 % 8 = 1, then
			// suffix 2, so the tenth graph reuses the second pen.
			index %= GraphColorCount;
			index++;

			// Resolves for example "Graphs/ForeColor2" in the passed theme, so the same index
			// gives the matching color in the light and dark themes.
			return theme.FindElementByID<ThemePen>(GraphSignalForePenID + index.ToString());
		}

		/// <summary>
		/// Return brush for markers drawing, based on index. Allows to generate dynamic color for every <see cref="Marker.Marker"/>
		/// instance, based on color idxex in range from 0 to <see cref="GraphControlTheme.MarkerGroupCount"/>-1
		/// </summary>
		/// <param name="index">Non-negative integer</param>
		public static ThemeBrush GetMarkerBackColor(Theme theme, int index)
		{
			// Same guard as GetGraphColor: -1 % 3 stays -1 and would give suffix 0.
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, "Non-negative value required!");
			// With MarkerGroupCount = 3, group 4 gives 4 % 3 = 1 and suffix 2, so colors repeat
			// every three groups.
			index %= MarkerGroupCount;
			index++;

			// Resolves "Marker/BackColor" plus the suffix; in the dark theme all three back
			// brushes hold the same color, so only the fore pens tell groups apart there.
			return theme.FindElementByID<ThemeBrush>(MarkerBackBrushID + index.ToString());
		}

		/// <summary>
		/// Return pen for marker text, based on index. Allows to generate dynamic color for every <see cref="Marker.Marker"/>
		/// instance, based on color idxex in range from 0 to <see cref="GraphControlTheme.MarkerGroupCount"/>-1
		/// </summary>
		/// <param name="index">Non-negative integer</param>
		public static ThemePen GetMarkerForeColor(Theme theme, int index)
		{
			// Same guard and wrap as GetMarkerBackColor, so one group index selects back brush,
			// fore pen and font with the same suffix.
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, "Non-negative value required!");
			// Group 5 gives 5 % 3 = 2 and suffix 3, which is red in both themes.
			index %= MarkerGroupCount;
			index++;

			// Resolves "Marker/ForeColor" plus the suffix in the given theme.
			return theme.FindElementByID<ThemePen>(MarkerForePenID + index.ToString());
		}

		/// <summary>
		/// Return font for marker, based on index. Allows to generate dynamic colors for every <see cref="Marker.Marker"/>
		/// instance, based on color idxex in range from 0 to <see cref="GraphControlTheme.MarkerGroupCount"/>-1
		/// </summary>
		/// <param name="index">Non-negative integer</param>
		public static ThemeFont GetMarkerFont(Theme theme, int index)
		{
			// Rejects negatives for the same reason as the other modulo-based getters.
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, "Non-negative value required!");
			// Groups 0, 3, 6 and so on all map to suffix 1.
			index %= MarkerGroupCount;
			index++;

			// Resolves "Marker/Font" plus the suffix; all three registered marker fonts are Tahoma
			// 8 regular in both themes.
			return theme.FindElementByID<ThemeFont>(MarkerFontID + index.ToString());
		}
		#endregion
	}
}
