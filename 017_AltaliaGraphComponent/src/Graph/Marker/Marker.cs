/*
 * Places a captioned point marker that belongs to one of three groups, maps its data coordinates
 * to pixels through the axes, and draws a cross with a filled text frame. It takes its brush, pen
 * and font from a theme, using element IDs that end in the group number. Setting a color on an
 * element that is still linked to the theme swaps in an unlinked copy, so later theme updates
 * leave that color alone. The caption size is measured once per DPI and cached. Cloning shares
 * theme-linked elements and copies unlinked ones, and serialization writes and reads fields in one
 * fixed order.
 */
namespace Altalia.GraphComponent.Graph.Marker;

using System;
using System.Drawing;
using System.Globalization;
using System.IO;

using Themes;
using DoubleBufferPanel;
using Resources;
using Axes;
using Altalia.Serialization;

using PointD = Altalia.Common.PointD;

/// <summary>This class represents marker.</summary>
public class Marker : ISerializer, ICloneable
{
    /// <summary>
    /// Kept in 0..GroupsCount-1 by the Group setter; UpdateStyleFromTheme turns it into a 1-based
    /// ID suffix.
    /// </summary>
    private int _group;

    // ReSharper disable once MemberCanBePrivate.Global
    public double X;

    // ReSharper disable once MemberCanBePrivate.Global
    public double Y;

    // ReSharper disable once MemberCanBePrivate.Global
    public Themes.AnchorXY Anchor;

    /// <summary>
    /// Cached caption size. It is valid only while _dpi equals the DPI of the buffer being drawn
    /// to.
    /// </summary>
    protected SizeF _textSize = SizeF.Empty;
    /// <summary>
    /// DPI at which _textSize was measured. Empty marks the cache as stale, and the Caption setter
    /// resets it to Empty.
    /// </summary>
    protected SizeF _dpi = SizeF.Empty;

    private string _caption = "";

    /// <summary>
    /// Read by the _crossSize initializer, so a new default applies only to markers created after
    /// the change.
    /// </summary>
    private static int _crossSizeDefault = 7;

    private int _crossSize = CrossSizeDefault;

    private const string MsgThemeColorOverridden =
        "Marker colors should be modified through Theme.FindElementByID(Marker.xxxxxColorNameID).Value = ...!\n"
        + "Remove this assert if you allow overriding theme colors";
        
    /// <summary>
    /// Set by UpdateStyleFromTheme or deserialization. While its ID is non-null it follows the
    /// theme.
    /// </summary>
    public ThemeBrush BackBrush = null!;

    /// <summary>Gets or sets background color.</summary>
    /// <value>The color of the background.</value>
    public Color BackColor
    {
        get => BackBrush.Info.Color;
        set
        {
            // Reached only when no brush exists yet, for example after the protected parameterless
            // constructor; the brush is then built straight from the color.
            if (BackBrush == null!)
            {
                BackBrush = new ThemeBrush(value);
                return;
            }

            // Returns early on an unchanged color so a theme-linked brush is not needlessly
            // replaced by an unlinked copy.
            if (BackBrush.Info.Color == value)
            {
                return;
            }

            // clone the style info
            var styleClone = BackBrush.Info.Clone();
            styleClone.Color = value;

            // The replacement is built with null in place of the ID. UpdateStyleFromTheme reloads
            // only elements with a non-null ID, so it keeps this color.
            if (BackBrush.ID != null)
            {
                // theme element overridden
                BackBrush = new ThemeBrush(null, BackBrush.Name, styleClone);
            }
            else
            {
                // An unlinked brush is owned by this marker (Clone copies such brushes), so
                // changing it in place affects no other marker.
                BackBrush.Info = styleClone;
            }
        }
    }

    /// <summary>Pen used for drawing cross and bounding box.</summary>
    /// <value>Current drawing Pen for cross and bounding box.</value>
    public ThemePen ForePen = null!;

    /// <summary>Gets or sets the color of the foreground.</summary>
    /// <value>The color of the foreground.</value>
    public Color ForeColor
    {
        get => ForePen.Info.Color;
        set
        {
            if (ForePen == null!)
            {
                ForePen = new ThemePen(value);
                return;
            }

            if (ForePen.Info.Color == value)
            {
                return;
            }

            // clone the style info
            var styleClone = ForePen.Info.Clone();
            styleClone.Color = value;

            if (ForePen.ID != null)
            {
                // theme element overridden
                ForePen = new ThemePen(null, ForePen.Name, styleClone);
            }
            else
            {
                ForePen.Info = styleClone;
            }
        }
    }

    /// <summary>
    /// Turns the pen style into a brush, so DrawMarker writes the caption in the pen's color.
    /// </summary>
    private BrushDescrModif _forePenToBrush = BrushDescrModif.CreateBrushFromPenModif();

    /// <summary>Gets or sets the info font.</summary>
    /// <value>The font of info label.</value>
    public ThemeFont ThemeFont = null!;

    public Marker(PointD point, string caption, AnchorXY anchor, int group, Theme theme)
        : this(point.X, point.Y, caption, anchor, group, theme)
    {
    }

    /// <summary>
    /// Group must be set before UpdateStyleFromTheme, because the theme lookup reads _group for the
    /// ID suffix.
    /// </summary>
    public Marker(double x, double y, string caption, AnchorXY anchor, int group, Theme theme)
    {
        X = x;
        Y = y;

        _caption = caption;
        Anchor = anchor;
        Group = group;

        UpdateStyleFromTheme(theme);
    }

    public static int GroupsCount => 3;

    public int Group
    {
        get => _group;
        // Out-of-range values are clamped, not rejected: -5 becomes 0 and 10 becomes 2.
        set => _group = Math.Min(Math.Max(value, 0), GroupsCount - 1);
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public string Caption
    {
        get => _caption;
        set
        {
            _caption = value;
            // Clearing _dpi makes the next GetMarkerTextSize call measure the new caption.
            _dpi = SizeF.Empty;
        }
    }

    /// <summary>
    /// Gets horizontal anchor mode.
    /// </summary>
    public AnchorX AnchorX
    {
        // Masks off the vertical bits of the combined anchor and keeps only Left/Center/Right.
        get => (AnchorX)((int)Anchor & ((int)AnchorX.Left | (int)AnchorX.Center | (int)AnchorX.Right));
    }

    /// <summary>
    /// Gets vertical anchor mode.
    /// </summary>
    public AnchorY AnchorY
    {
        get => (AnchorY)((int)Anchor & ((int)AnchorY.Top | (int)AnchorY.Middle | (int)AnchorY.Bottom));
    }

    /// <summary>
    /// Gets size of the drawing cross. Pixels, positive odd value.
    /// </summary>
    public int CrossSize
    {
        get => _crossSize;
        set
        {
            if (_crossSize != value)
            {
                // May throw for values below 3. Even values are rounded up to the next odd number.
                _crossSize = ValidateCrossSize(value);
            }
        }
    }

    /// <summary>
    /// Gets default value of <see cref="CrossSize"/>. Pixels.
    /// </summary>
    public static int CrossSizeDefault
    {
        get => _crossSizeDefault;
        set
        {
            if (_crossSizeDefault != value)
            {
                _crossSizeDefault = ValidateCrossSize(value);
            }
        }
    }

    private static int ValidateCrossSize(int value)
    {
        if (value < 3)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "Positive odd value expected.");
        }

        // Setting bit 0 makes the value odd: 4 becomes 5, and 7 stays 7.
        return value | 1; // ensure "odd"
    }

    /// <summary>Gets marker view info.</summary>
    /// <param name="g"></param>
    /// <param name="graph"></param>
    /// <param name="xAxis"></param>
    /// <param name="markerViewInfo">Info about marker wrt chart view.</param>
    /// <returns>true if marker is visible on the current view.</returns>
    public virtual bool GetMarkerViewInfo(DrawBuffer g, GraphWrapper graph, Axis xAxis
                                        , out MarkerViewInfo markerViewInfo)
    {
        markerViewInfo = new MarkerViewInfo();
        markerViewInfo.GraphWrapper = graph;
        // The saturated mapping keeps far-off values finite before flooring to whole pixels.
        var x = (int)Math.Floor(xAxis.ValueToScreenSaturated(X));
        var y = (int)Math.Floor(graph.Axis.ValueToScreenSaturated(Y));
        markerViewInfo.MarkerPos = new Point(x, y);
        // Off-axis markers get placeholder positions of -1 and an empty rectangle, so callers must
        // check the return value.
        if (markerViewInfo.MarkerPos.X < 0 || markerViewInfo.MarkerPos.X > xAxis.Length ||
            markerViewInfo.MarkerPos.Y < 0 || markerViewInfo.MarkerPos.Y > graph.Axis.Length)
        {
            // not visible
            markerViewInfo.TextPos = new Point(-1, -1);
            markerViewInfo.TextRect = new Rectangle(-1, -1, 0, 0);
            return false;
        }

        // recalc text size
        var textSize = GetMarkerTextSize(g);
        // The halves are rounded up and doubled, so the frame is always even-sized: a width of
        // 31.2 gives halfWidth 16 and width 32. With CrossSize 7, halfCrossSize is 4.
        var halfWidth = (int)Math.Ceiling(textSize.Width / 2);
        var width = halfWidth * 2;
        var halfHeight = (int)Math.Ceiling(textSize.Height / 2);
        var height = halfHeight * 2;
        var halfCrossSize = CrossSize / 2 + 1;

        // recalculate marker pos
        int halfShift = halfWidth + halfCrossSize + (AnchorY == AnchorY.Middle ? 1 : 0);
        // Each shift is half the text size plus half the cross. One extra pixel is added when the
        // other axis is centered, since the frame then sits level with a cross arm.
        int halfHeightShift = halfHeight + halfCrossSize + (AnchorX == AnchorX.Center ? 1 : 0);

        // Worked example: marker at x=100, halfWidth 16, CrossSize 7, AnchorY Top. Then halfShift
        // = 16+4 = 20. Left gives x = 104, so the frame starts 4 px after the marker. Right gives
        // x = 64, so the frame ends 4 px before it. Center gives x = 84.
        if (AnchorX == AnchorX.Left)
        {
            x = x - halfWidth + halfShift;
        }
        else if (AnchorX == AnchorX.Center)
        {
            x = x - halfWidth;
        }
        else if (AnchorX == AnchorX.Right)
        {
            x = x - halfWidth - halfShift;
        }

        // Same scheme on the vertical axis: Top and Bottom push the frame halfHeightShift away
        // from the centered position, on opposite sides of the marker.
        if (AnchorY == AnchorY.Top)
        {
            y = y - halfHeight + halfHeightShift;
        }
        else if (AnchorY == AnchorY.Middle)
        {
            y = y - halfHeight;
        }
        else if (AnchorY == AnchorY.Bottom)
        {
            y = y - halfHeight - halfHeightShift;
        }

        // TextPos is 1 px right of the frame's horizontal middle and 1 px below its top edge.
        // Where the text finally lands depends on the textFormat passed to DrawMarker.
        markerViewInfo.TextPos = new Point(x + halfWidth + 1, y + 1);
        markerViewInfo.TextRect = new Rectangle(x, y, width, height);
        return true;
    }

    protected SizeF GetMarkerTextSize(DrawBuffer g)
    {
        var dpi = new SizeF(g.DpiX, g.DpiY);
        // Measures again only when the DPI differs from the cached one, or after the Caption
        // setter cleared it.
        if (_dpi != dpi)
        {
            // recalc text size
            _textSize = g.MeasureString(Caption, ThemeFont.Info);
            _dpi = dpi;
        }

        return _textSize;
    }

    public virtual void DrawMarker(DrawBuffer drawer, GraphWrapper graph, Axis xAxis, StringFormat textFormat)
    {
        // Layout comes from GetMarkerViewInfo, so drawing and hit positions always match.
        if (!GetMarkerViewInfo(drawer, graph, xAxis, out MarkerViewInfo viewInfo))
        {
            // marker not visible
            return;
        }

        // For CrossSize 7, halfSize is 3, so each arm spans 7 pixels centered on MarkerPos.
        var halfSize = CrossSize / 2;

        // draw cross
        drawer.DrawLine(ForePen.Info, viewInfo.MarkerPos.X - halfSize, viewInfo.MarkerPos.Y
                      , viewInfo.MarkerPos.X + halfSize, viewInfo.MarkerPos.Y);
        drawer.DrawLine(ForePen.Info, viewInfo.MarkerPos.X, viewInfo.MarkerPos.Y - halfSize
                      , viewInfo.MarkerPos.X, viewInfo.MarkerPos.Y + halfSize);

        // draw text frame
        drawer.FillRectangle(BackBrush.Info, viewInfo.TextRect);
        // The outline is drawn after the fill so it is not painted over.
        drawer.DrawRectangle(ForePen.Info, viewInfo.TextRect);

        // draw text
        var brushWithForeColor = _forePenToBrush.GetBrush(ForePen.Info);
        // Drawn last so the caption stays on top of the filled frame.
        drawer.DrawString(Caption, ThemeFont.Info, brushWithForeColor, viewInfo.TextPos.X, viewInfo.TextPos.Y
                        , textFormat);
    }

    /// <summary>Updates styles from theme.</summary>
    /// <param name="theme">Theme.</param>
    public virtual void UpdateStyleFromTheme(Theme theme)
    {
        // Groups are 0-based but the theme IDs are 1-based: group 0 looks up suffix "1".
        var groupStr = (_group + 1).ToString(CultureInfo.InvariantCulture);

        // brush
        if (BackBrush == null!)
        {
            // A missing element is looked up by group. An element with an ID is reloaded from the
            // new theme. An element with a null ID is an override and is kept.
            BackBrush = theme.FindElementByID<ThemeBrush>(GraphControlTheme.MarkerBackBrushID + groupStr);
        }
        else if (BackBrush.ID != null)
        {
            BackBrush = theme.FindElementByID<ThemeBrush>(BackBrush.ID);
        }

        // pen
        if (ForePen == null!)
        {
            ForePen = theme.FindElementByID<ThemePen>(GraphControlTheme.MarkerForePenID + groupStr);
        }
        else if (ForePen.ID != null)
        {
            ForePen = theme.FindElementByID<ThemePen>(ForePen.ID);
        }

        // font
        if (ThemeFont == null!)
        {
            ThemeFont = theme.FindElementByID<ThemeFont>(GraphControlTheme.MarkerFontID + groupStr);
        }
        else if (ThemeFont.ID != null)
        {
            ThemeFont = theme.FindElementByID<ThemeFont>(ThemeFont.ID);
        }
    }

    /// <summary>
    /// Theme-linked elements are shared by reference. Unlinked ones are cloned so the copy's color
    /// changes don't leak back. All three template elements must be non-null.
    /// </summary>
    private void CopyThemeElementsReferences(Marker template)
    {
        BackBrush = (template.BackBrush.ID != null) ? template.BackBrush : (ThemeBrush)template.BackBrush.Clone();
        ForePen = (template.ForePen.ID != null) ? template.ForePen : (ThemePen)template.ForePen.Clone();
        ThemeFont = (template.ThemeFont.ID != null) ? template.ThemeFont : (ThemeFont)template.ThemeFont.Clone();
    }

    /// <summary>
    /// Three names per element kind, one for each of the GroupsCount groups.
    /// </summary>
    private static string[] InitThemeElements()
    {
        return new[]
        {
            GraphRes.MarkerFont + "1", GraphRes.MarkerFont + "2", GraphRes.MarkerFont + "3",
            GraphRes.MarkerBackBrush + "1", GraphRes.MarkerBackBrush + "2", GraphRes.MarkerBackBrush + "3",
            GraphRes.MarkerForePen + "1", GraphRes.MarkerForePen + "2", GraphRes.MarkerForePen + "3"
        };
    }

    // ReSharper disable once UnusedMember.Global
    internal static string[] ThemeElements = InitThemeElements();

    #region ICloneable

    // Copy constructor
    protected Marker(Marker template)
    {
        if (template == null)
        {
            throw new ArgumentNullException("Marker template");
        }

        X = template.X;
        Y = template.Y;
        // Going through the setter leaves _dpi empty, so the clone measures its text on its first
        // draw.
        Caption = template.Caption; // uses size recalc flag refresh
        Anchor = template.Anchor;
        _group = template._group; // not .Group to avoid flag refresh
        _crossSize = template._crossSize;
        CopyThemeElementsReferences(template);
    }

    public virtual object Clone()
    {
        return new Marker(this);
    }

    #endregion

    #region ISerializer

    /// <summary>Version of serialized data.</summary>
    private const int Version = 1;

    private static readonly int TypeID = "GraphComponent.Marker".GetHashCode();

    /// <summary>
    /// Leaves the style fields null until DeserializeProperties or UpdateStyleFromTheme fills them.
    /// </summary>
    protected Marker()
    {
    }

    public int GetVersion()
    {
        return Version;
    }

    public int GetTypeId()
    {
        return TypeID;
    }

    /// <summary>Get size in bytes of the serialized data.</summary>
    /// <returns>Size in bytes.</returns>
    public int GetSize()
    {
        // Must list the same values as SerializeProperties. CrossSize and Group return the same
        // values as the fields written there.
        return Serializer.GetSize(Version) +
               Serializer.GetSize(X) +
               Serializer.GetSize(Y) +
               Serializer.GetSize(Caption) +
               Serializer.GetSize((int)Anchor) +
               Serializer.GetSize(CrossSize) +
               Serializer.GetSize(Group) +
               Serializer.GetSize(BackBrush) +
               Serializer.GetSize(ForePen) +
               Serializer.GetSize(ThemeFont);
    }

    /// <summary>Serializes data to binary stream.</summary>
    /// <param name="binWriter">The binary writer into which to serialize data.</param>
    public void Serialize(BinaryWriter binWriter)
    {
        Serializer.Serialize(this, binWriter);
    }

    /// <summary>Serializes data to binary stream.</summary>
    /// <param name="s">The serializer into which to serialize data.</param>
    public virtual void SerializeProperties(Serializer s)
    {
        // Rejects serializers made for another object.
        if (s.ParentObject != this)
        {
            throw new ArgumentException("Serializer must be created from this object!", nameof(s));
        }

        // The write order is the format: DeserializeProperties reads the values back in exactly
        // this sequence.
        s.Write(Version);
        s.Write(X);
        s.Write(Y);
        s.Write(Caption);
        s.Write((int)Anchor);
        s.Write(_crossSize);
        s.Write(_group);

        s.Write(BackBrush);
        s.Write(ForePen);
        s.Write(ThemeFont);
    }

    /// <summary>Deserializes data.</summary>
    /// <param name="s">The deserializer.</param>
    public void DeserializeProperties(Deserializer s)
    {
        // Data with a version below 1 leaves every field as it was.
        int version = s.ReadInt32();
        if (version >= 1)
        {
            X = s.ReadDouble();
            Y = s.ReadDouble();
            Caption = s.ReadString();
            Anchor = (AnchorXY)s.ReadInt32();
            // Read values go straight into the fields, skipping the odd-size check and the group
            // clamp done by the property setters.
            _crossSize = s.ReadInt32();
            _group = s.ReadInt32();
            BackBrush = s.Read<ThemeBrush>();
            ForePen = s.Read<ThemePen>();
            ThemeFont = s.Read<ThemeFont>();
        }
    }

    #endregion
}
