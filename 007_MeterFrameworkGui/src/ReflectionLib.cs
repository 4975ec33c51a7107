/*
 * Reflection helpers that let the property grid ask an object about its own properties. An object
 * can expose public methods named GetVisibleOfProperty and GetEnabledOfProperty, which receive a
 * property name and return bool; an object without them counts as visible and enabled. The combo
 * list helper reads a sibling property whose name is the edited property's name plus "Values".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
namespace MeterFramework.Gui
{
    public class ReflectionLib
    {
		/// <summary>
		/// Returns the attribute of a property.
		/// </summary>
		public static Attribute GetPropertyAttribute(Type objectType, string propertyName, Type attributeType)
		{
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			if (string.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentException("propertyName");
			}
			if (attributeType == null)
			{
				throw new ArgumentNullException("attributeType");
			}
			
			// Only public properties are found, and a missing one returns null rather than
			// throwing.
			PropertyInfo propInfo = objectType.GetProperty(propertyName);
			if (propInfo == null) { return null; }
			
			return Attribute.GetCustomAttribute(propInfo, attributeType);
		}
		/// <summary>
		/// Returns the attribute of a property.
		/// </summary>
		public static Attribute GetPropertyAttribute(Object obj, string propertyName, Type attributeType)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			
			// Uses the runtime type of obj, so properties declared on a derived type are found.
			return ReflectionLib.GetPropertyAttribute(obj.GetType(), propertyName, attributeType);
		}
		public static bool GetVisibleOfProperty(object obj, string propertyName)
		{
			// The method is found by name alone. It must take a single string and return bool,
			// otherwise Invoke or the unboxing cast throws; an overloaded name makes GetMethod
			// throw AmbiguousMatchException.
			MethodInfo methodInfo = obj.GetType().GetMethod("GetVisibleOfProperty");
			if (methodInfo == null) { return true; }
			
			return (bool)methodInfo.Invoke(obj, new object[] {propertyName});
		}
		public static bool GetEnabledOfProperty(object obj, string propertyName)
		{
			MethodInfo methodInfo = obj.GetType().GetMethod("GetEnabledOfProperty");
			// This follows the same lookup rules as GetVisibleOfProperty, with true meaning
			// editable.
			if (methodInfo == null) { return true; }

		    return (bool)methodInfo.Invoke(obj, new object[] { propertyName });
		}
		internal static TypeConverter.StandardValuesCollection WithComboListTypeConverter_GetStandardValues(ITypeDescriptorContext context)
		{
			if (context == null)
			{
				return null; 
			}
			if (context.Instance == null) 
			{
				return null; 
			}
			PropertyDescriptor property = context.PropertyDescriptor;
			if (property == null) 
			{
				return null; 
			}
			
			// For example, a property named Range takes its list from a public property named
			// RangeValues on the same instance.
			String listPropertyName = property.Name + "Values";
			PropertyInfo listProperty = context.Instance.GetType().GetProperty(listPropertyName);
			
			if (listProperty == null) 
			{
				return null; 
			}

			Object value = listProperty.GetValue(context.Instance, null);
			
			if (value == null) 
			{
				return null; 
			}
			// The list property's value must implement ICollection, or this cast throws
			// InvalidCastException.
			return new TypeConverter.StandardValuesCollection((System.Collections.ICollection)value);
		}
    }
}
