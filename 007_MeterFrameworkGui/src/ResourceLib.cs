using System;
using System.Collections.Generic;
using System.Reflection;
namespace MeterFramework.Gui
{
    /// <summary>
    /// Contains some useful methods to help to use selectors of labels.
    /// </summary>
    public class ResourceLib
    {
		/// <summary>
		///		Returns the PropertyInfo in the resource according to its name.
		/// </summary>
		/// <param name="resourceType">Type of the resource</param>
		/// <param name="propName">Name of the property.</param>
		public static PropertyInfo GetPropertyInfoInResource(Type resourceType, string propName)
		{
			// Only public static properties are found, the shape of members on generated resource
			// classes.
			return resourceType.GetProperty(propName, BindingFlags.Public | BindingFlags.Static);
		}
		public static string GetPropertyValueAsString(PropertyInfo propertyInfo, string defValue)
		{
			// A missing resource gives defValue, but a resource that exists and holds null gives
			// null.
			if (propertyInfo == null) { return defValue; }
			
			return (string) propertyInfo.GetValue(propertyInfo.DeclaringType, null);
		}
		/// <summary>
		/// Returns the value of a resource.
		/// </summary>
		/// <param name="propertyInfo">The property info.</param>
		/// <returns>the value of a resource or null.</returns>
		public static string GetPropertyValueAsString(PropertyInfo propertyInfo)
		{
			return GetPropertyValueAsString(propertyInfo, null);
		}
		/// <summary>
		/// Returns the value of the resource that has the given resource name.
		/// </summary>
		/// <returns>The resulting string</returns>
		public static string GetStringInResource(Type resourceType, string resourceKey)
		{
			return GetPropertyValueAsString(GetPropertyInfoInResource(resourceType, resourceKey));
		}
		public static System.Collections.Generic.List<string> GetEnumValues(Type resourceType, Type enumType)
		{
			List<string> list = new List<string>();
			string[] names = Enum.GetNames(enumType);
			
			foreach (string name in names)
			{
				// Yields one string per enum name in declaration order, using the member name
				// where no resource text exists.
				list.Add(GetPropertyValueAsString(GetPropertyInfoInResource(resourceType, enumType.Name + "_" + name), name));
			}
			return list;
		}

		/// <summary>
		///		Returns the value by the specified value.
		/// </summary>
		public static string GetEnumValue(Type resourceType, System.Enum enumValue)
		{
			Type enumType = enumValue.GetType();
			string valueName = Enum.GetName(enumType, enumValue);
			// A value that matches no member has no name, so the lookup finds nothing and null is
			// returned.
			return GetPropertyValueAsString(GetPropertyInfoInResource(resourceType, enumType.Name + "_" + valueName), valueName);
		}
    }
}
