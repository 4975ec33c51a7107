using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValreNor.Xml;

/// <summary>
/// Типы и классы ValreNor
/// </summary>
namespace ValreNor
{
    public static class TypeLib
    {
        private static List<Type> _types;

        /// <summary>
        /// Все типы из загруженных сборок, не входящих в GAC
        /// </summary>
        public static IEnumerable<Type> Types
        {
            get
            {
                // The list is rebuilt on every access by scanning all assemblies again. Each call
                // can be expensive.
                _types = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.GlobalAssemblyCache)
                    .SelectMany(t =>
                    {
                        try
                        {
                            return t.GetTypes();
                        }
                        catch (System.Reflection.ReflectionTypeLoadException e)
                        {
                            // The types that did load are kept; the ones that failed come as null.
                            return e.Types.Where(type => type != null).ToArray();
                        }
                        catch
                        {
                            return Type.EmptyTypes;
                        }
                    }).ToList();
                return _types;
            }
        }

        #region type name and guid

        /// <summary>
        /// Выдает имя типа
        /// </summary>
        public static string GetTypeName<T>()
        {
            return typeof(T).Name;
        }

        /// <summary>
        /// Выдает идентификатор типа (для любого типа.NET этот идентификатор один и тот же)
        /// </summary>
        public static Guid GetTypeID<T>()
        {
            // Type.GUID comes from a GuidAttribute if one is present. Otherwise it is generated
            // from the type's name, so renaming the type changes it.
            return typeof(T).GUID;
        }

        /// <summary>
        /// Выдает имя типа
        /// </summary>
        public static string GetTypeName(this Type type)
        {
            return type.Name;
        }

        /// <summary>
        /// Выдает идентификатор типа (для любого типа.NET этот идентификатор один и тот же)
        /// </summary>
        public static Guid GetTypeID(this Type type)
        {
            return type.GUID;
        }

        #endregion

        #region read and write type operations

        /// <summary>
        /// Получает имя типа из дерева xml
        /// </summary>
        public static string GetTypeFromXml(this XmlNode sourceNode)
        {
            // Returns null when the "Type" attribute is missing.
            var attr = sourceNode.GetXmlAttribute("Type");
            if (attr == null)
                return (null);
            return attr.AttributeToString();
        }

        /// <summary>
        /// Получает идентификатор типа из дерева xml
        /// </summary>
        public static Guid GetTypeIDFromXml(this XmlNode sourceNode)
        {
            var attr = sourceNode.GetXmlAttribute("TypeID");
            if (attr == null)
                return (Guid.Empty);
            return attr.AttributeToGuid();
        }

        /// <summary>
        /// Читает идентификатор объекта из атрибута "ID" xml-узла
        /// </summary>
        public static Guid GetIDFromXml(this XmlNode node)
        {
            var attr = node.GetXmlAttribute("ID");
            if (attr == null)
                return Guid.Empty;
            return attr.AttributeToGuid();
        }

        /// <summary>
        /// Записывает идентификатор объекта в атрибут "ID" xml-узла
        /// </summary>
        public static void WriteIDToXml(this XmlNode dest, Guid id)
        {
            dest.AddXmlAttribute("ID", id);
        }

        /// <summary>
        /// Записывает имя и идентификатор типа в атрибуты "Type" и "TypeID" xml-узла
        /// </summary>
        public static void WriteTypeToXml(this XmlNode dest, object obj)
        {
            // Only the short Name is stored, with no namespace or assembly. TypeID is what
            // CreateXmlType uses for lookup.
            dest.AddXmlAttribute("Type", obj.GetType().GetTypeName());
            dest.AddXmlAttribute("TypeID", obj.GetType().GetTypeID());
        }

        /// <summary>
        /// Создает объект заданного типа, выбрав его по заданному идентификатору типа из xml-узла
        /// </summary>
        public static object CreateXmlType(this XmlNode src, params object[] args)
        {
            if (src == null)
                return (null);
            var typeID = GetTypeIDFromXml(src);
            if (typeID == Guid.Empty)
                return (null);
            // If several types share the GUID, the first one in assembly order wins.
            var type = Types.FirstOrDefault(t => t.GUID == typeID);
            if (type != null)
                return (Activator.CreateInstance(type, args));
            return null;
        }
        #endregion
    }
}
