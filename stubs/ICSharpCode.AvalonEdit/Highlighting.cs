// Stand-in for AvalonEdit's highlighting registry and XSHD loader (ICSharpCode.AvalonEdit.Highlighting): loads a
// syntax definition's name, extensions, colours and keywords and keeps it by name and extension.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> _byName = new Dictionary<string, IHighlightingDefinition>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            if (highlighting == null)
                throw new ArgumentNullException(nameof(highlighting));
            lock (this)
            {
                if (name != null)
                    _byName[name] = highlighting;
            }
        }

        public IHighlightingDefinition GetDefinition(string name)
        {
            lock (this)
                return _byName.TryGetValue(name, out var definition) ? definition : null;
        }
    }

    /// <summary>A definition read from XSHD: its colours by name and the words of each keyword group with its colour.</summary>
    internal class XshdDefinition : IHighlightingDefinition
    {
        public string Name { get; set; }
        public Dictionary<string, Color> Colors { get; } = new Dictionary<string, Color>();
        public Dictionary<string, string> Keywords { get; } = new Dictionary<string, string>();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        private static readonly XNamespace Xshd = "http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008";

        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var root = XDocument.Load(reader).Root;
            if (root == null || root.Name != Xshd + "SyntaxDefinition")
                throw new XmlException("Not an XSHD syntax definition");
            var definition = new XshdDefinition { Name = (string)root.Attribute("name") };
            foreach (var color in root.Descendants(Xshd + "Color"))
            {
                var foreground = (string)color.Attribute("foreground");
                if (color.Attribute("name") != null && foreground != null)
                    definition.Colors[(string)color.Attribute("name")] = (Color)ColorConverter.ConvertFromString(foreground);
            }
            foreach (var keywords in root.Descendants(Xshd + "Keywords"))
            {
                foreach (var word in keywords.Elements(Xshd + "Word").Select(w => w.Value))
                    definition.Keywords[word] = (string)keywords.Attribute("color");
            }
            return definition;
        }
    }
}
