// Stand-in for Xceed AvalonDock's XmlLayoutSerializer (Xceed.Wpf.AvalonDock.Layout.Serialization): writes the
// layout as XML and reads it back, asking the callback for the content of each document and tool pane by title.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    public class LayoutSerializationCallbackEventArgs : CancelEventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model, object previousContent)
        {
            Model = model;
            Content = previousContent;
        }

        public LayoutContent Model { get; }

        public object Content { get; set; }
    }

    public class XmlLayoutSerializer
    {
        private static readonly GridLengthConverter Lengths = new GridLengthConverter();
        private readonly DockingManager _manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            _manager = manager;
        }

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        /// <summary>
        /// This stub only offers TextWriter and TextReader overloads, unlike AvalonDock, whose
        /// serializer also takes a Stream, an XmlWriter or XmlReader, and a file path.
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            new XDocument(new XElement("LayoutRoot", Write(_manager.Layout.RootPanel))).Save(writer);
        }

        /// <summary>Replaces the manager's layout; contents the callback cancels are left out.</summary>
        public void Deserialize(TextReader reader)
        {
            var panel = XDocument.Load(reader).Root?.Element(nameof(LayoutPanel));
            var root = new LayoutRoot();
            if (panel != null)
                root.RootPanel = (LayoutPanel)Read(panel);
            _manager.Layout = root;
        }

        private static XElement Write(ILayoutElement element)
        {
            var xml = new XElement(element.GetType().Name);
            switch (element)
            {
                case LayoutPanel panel:
                    xml.SetAttributeValue("Orientation", panel.Orientation);
                    break;
                case LayoutAnchorablePane pane:
                    xml.SetAttributeValue("DockWidth", Lengths.ConvertToInvariantString(pane.DockWidth));
                    break;
                case LayoutAnchorablePaneGroup group:
                    xml.SetAttributeValue("DockWidth", Lengths.ConvertToInvariantString(group.DockWidth));
                    break;
                case LayoutContent content:
                    xml.SetAttributeValue("Title", content.Title);
                    xml.SetAttributeValue("IsSelected", content.IsSelected);
                    xml.SetAttributeValue("CanClose", content.CanClose);
                    xml.SetAttributeValue("FloatingLeft", content.FloatingLeft);
                    xml.SetAttributeValue("FloatingTop", content.FloatingTop);
                    xml.SetAttributeValue("FloatingWidth", content.FloatingWidth);
                    xml.SetAttributeValue("FloatingHeight", content.FloatingHeight);
                    if (content is LayoutAnchorable anchorable)
                    {
                        xml.SetAttributeValue("IsHidden", anchorable.IsHidden);
                        xml.SetAttributeValue("IsAutoHidden", anchorable.IsAutoHidden);
                        xml.SetAttributeValue("IsFloating", anchorable.IsFloating);
                    }
                    break;
            }
            if (element is ILayoutContainer container)
                xml.Add(container.Children.Where(c => c != null).Select(Write));
            return xml;
        }

        private LayoutElement Read(XElement xml)
        {
            LayoutElement element;
            switch (xml.Name.LocalName)
            {
                case nameof(LayoutPanel):
                    var panel = new LayoutPanel { Orientation = Enum.TryParse((string)xml.Attribute("Orientation"), out Orientation o) ? o : Orientation.Horizontal };
                    foreach (var child in xml.Elements().Select(Read).Where(c => c != null))
                        panel.Children.Add(child);
                    return panel;
                case nameof(LayoutDocumentPane):
                    var documents = new LayoutDocumentPane();
                    foreach (var child in xml.Elements().Select(Read).OfType<LayoutContent>())
                        documents.Children.Add(child);
                    return documents;
                case nameof(LayoutAnchorablePane):
                    var tools = new LayoutAnchorablePane { DockWidth = Length(xml) };
                    foreach (var child in xml.Elements().Select(Read).OfType<LayoutAnchorable>())
                        tools.Children.Add(child);
                    return tools;
                case nameof(LayoutAnchorablePaneGroup):
                    var group = new LayoutAnchorablePaneGroup { DockWidth = Length(xml) };
                    foreach (var child in xml.Elements().Select(Read).OfType<LayoutAnchorablePane>())
                        group.Children.Add(child);
                    return group;
                case nameof(LayoutDocument):
                    element = new LayoutDocument();
                    break;
                case nameof(LayoutAnchorable):
                    var anchorable = new LayoutAnchorable();
                    anchorable.Restore((bool?)xml.Attribute("IsHidden") ?? false, (bool?)xml.Attribute("IsAutoHidden") ?? false, (bool?)xml.Attribute("IsFloating") ?? false);
                    element = anchorable;
                    break;
                default:
                    return null;
            }
            var content = (LayoutContent)element;
            content.Title = (string)xml.Attribute("Title");
            content.IsSelected = (bool?)xml.Attribute("IsSelected") ?? false;
            content.CanClose = (bool?)xml.Attribute("CanClose") ?? true;
            content.FloatingLeft = (double?)xml.Attribute("FloatingLeft") ?? content.FloatingLeft;
            content.FloatingTop = (double?)xml.Attribute("FloatingTop") ?? content.FloatingTop;
            content.FloatingWidth = (double?)xml.Attribute("FloatingWidth") ?? content.FloatingWidth;
            content.FloatingHeight = (double?)xml.Attribute("FloatingHeight") ?? content.FloatingHeight;
            // The previous content is always null in this stub, and nothing ties a read content to
            // one already shown. AvalonDock instead passes the content the current layout held
            // under the same ContentId.
            var args = new LayoutSerializationCallbackEventArgs(content, null);
            LayoutSerializationCallback?.Invoke(this, args);
            if (args.Cancel)
                return null;
            content.Content = args.Content;
            return content;
        }

        private static GridLength Length(XElement xml)
        {
            var text = (string)xml.Attribute("DockWidth");
            return text == null ? new GridLength(200) : (GridLength)Lengths.ConvertFromInvariantString(text);
        }
    }
}
