using System;
using System.Reflection;
using System.ComponentModel;
namespace MeterFramework.Gui
{
	/// <summary>
	/// Applied to a type to name the resource classes whose static string properties supply
	/// localized names, descriptions, categories and values for its properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = true)]
    public sealed class LocalizationResourceAttribute : Attribute
    {
		private readonly Type[] _TypesOfLocalizationResource;
		/// <summary>
		/// Initializes a new instance of the LocalizationResource attribute.
		/// </summary>
		public LocalizationResourceAttribute(Type typeOfLocalizationResource)
        {
			_TypesOfLocalizationResource = new Type[1] { typeOfLocalizationResource };
        }
		/// <summary>
		/// Initializes a new instance of the LocalizationResource attribute.
		/// </summary>
		public LocalizationResourceAttribute(Type[] typesOfLocalizationResource)
        {
			// The array is kept as passed, so later changes by the caller show through
			// TypesOfLocalizationResource.
			_TypesOfLocalizationResource = typesOfLocalizationResource;
        }
		public Type[] TypesOfLocalizationResource
        {
			get { return _TypesOfLocalizationResource; }
        }
    }
	/// <summary>
	/// Shows a Boolean as the localized "True" or "False" string of the property, falling back to
	/// the standard BooleanConverter when no resource text is found.
	/// </summary>
	public class BooleanTypeConverterForLocalization : BooleanConverter 
	{
		/// <summary>
		/// Initializes a new instance of the BooleanTypeConverterForLocalization class.
		/// </summary>
		public BooleanTypeConverterForLocalization()
		{
		}
		/// <summary>
		/// Indicates whether conversion from this object is possible.
		/// </summary>
		/// <returns>True if covnersion is possible.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			return destType == typeof(String);
		}
		/// <summary>
		/// Converts a Boolean to a string.
		/// </summary>
		/// <returns>The result of converting the specified value to the 
		/// specified string type. 
		/// </returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
		{

			// The cast assumes the value is a bool; any other value throws InvalidCastException.
			string s = this.GetLocalizedValue(context, (bool) value);
			if (string.IsNullOrEmpty(s))
			{
				return base.ConvertTo(context, culture, value, destType);
			}
			else
			{
				return s;
			}
		}

		/// <summary>
		/// Indicates whether conversion to this object is possible.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
		{
			return srcType == typeof(String);
		}

		/// <summary>
		/// Converts the given input object to an object.
		/// </summary>
		/// <returns>The value object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Only the localized text for true is looked up: any string that does not match it
			// exactly, including an empty one, converts to false.
			string s = this.GetLocalizedValue(context, true);

			if (string.IsNullOrEmpty(s))
			{
				// Without a localized "True" text the base converter parses the usual
				// "True"/"False" strings.
				return base.ConvertFrom(context, culture, value);
			}
			else
			{
				if (((string)value) == s)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		///		Returns the localized string for the boolean associated to the resource having the associated enumeration name.
		/// </summary>
		public string GetLocalizedValue(ITypeDescriptorContext context, bool value)
		{
			if (context == null)
			{
				return "";
			}
			
			ExtTypeDescriptionProvider.ExtPropertyDescriptor propertyDescriptor = context.PropertyDescriptor as ExtTypeDescriptionProvider.ExtPropertyDescriptor;
			if (propertyDescriptor == null)
			{
				return "";
			}
			if (!propertyDescriptor.IsLocalizable)
			{
				return "";
			}
			// Looks up a key such as "Owner_Prop_True", the owner type name, property name and
			// "True" or "False" joined by underscores.
			return propertyDescriptor.GetValueInResource(value ? "True" : "False", "");
		}
	}
	/// <summary>
	/// A class that provides support for localization of enums.
	/// </summary>
	public class EnumTypeConverterForLocalization : EnumConverter
	{
		Type _enumType;

		/// <summary>
		/// Initializes a new instance of the EnumTypeConverterForLocalization class.
		/// </summary>
		/// <param name="type">The type to convert.</param>
		public EnumTypeConverterForLocalization(Type type) : base(type)
		{

			_enumType = type;
		}
		/// <summary>
		/// Indicates whether conversion from this object is possible.
		/// </summary>
		/// <returns>True if covnersion is possible.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			return destType == typeof(String);
		}
		/// <summary>
		/// Converts an enumeration to a string.
		/// </summary>
		/// <param name="context">Context of enumeration to convert.</param>
		/// <param name="culture">Culture in which to show the string.</param>
		/// <param name="value">The enumeration to convert.</param>
		/// <param name="destType">The destination type.</param>
		/// <returns>The result of converting the specified value to the 
		/// specified string type. 
		/// </returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
		{

			// Enum.GetName returns null for a value that matches no member, so no field is looked
			// up; flag combinations have no single member name.
			string name = System.Enum.GetName(_enumType, value);
			FieldInfo fieldInfo = name == null ? null : _enumType.GetField(name);
			string s = fieldInfo == null ? "" : this.GetLocalizedFieldName(context, fieldInfo);

			if (!string.IsNullOrEmpty(s))
			{
				return s;
			}
			else
			{
				return value.ToString();
			}
		}

		/// <summary>
		/// Indicates whether conversion to this object is possible.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
		{
			return srcType == typeof(String);
		}

		/// <summary>
		/// Converts the given input object to an object.
		/// </summary>
		/// <returns>The value object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// GetFields also returns the public instance value__ field; it has no resource entry,
			// so it yields null and never matches.
			foreach (FieldInfo fieldInfo in _enumType.GetFields())
			{
				string s = this.GetLocalizedFieldName(context, fieldInfo);

				// The empty-string test skips descriptors that give no localization; a match
				// compares exact, case-sensitive text.
				if (s != "" && ((string)value) == s)
				{
					return Enum.Parse(_enumType, fieldInfo.Name);
				}
			}
			// Text matching no localized name is parsed as a member name, which throws
			// ArgumentException if it is not one.
			return Enum.Parse(_enumType, (string)value);
		}
		/// <summary>
		///		Returns the localized string for the enumeration value associated to the resource having the associated enumeration name.
		/// </summary>
		/// <param name="fieldInfo">The fieldInfo of the value without the type of enumeration.</param>
		public string GetLocalizedFieldName(ITypeDescriptorContext context, FieldInfo fieldInfo)
		{
			if (context == null)
			{
				return "";
			}
			
			ExtTypeDescriptionProvider.ExtPropertyDescriptor propertyDescriptor = context.PropertyDescriptor as ExtTypeDescriptionProvider.ExtPropertyDescriptor;
			if (propertyDescriptor == null)
			{
				return "";
			}
			if (!propertyDescriptor.IsLocalizable)
			{
				return "";
			}
			// The resource key is the enum type name, an underscore and the member name, for
			// example "Coupling_AC".
			return ResourceLib.GetPropertyValueAsString(propertyDescriptor.GetPropertyInResource(_enumType, fieldInfo.Name));
		}
	}
	/// <summary>
	/// Description provider that wraps another one and replaces the localizable properties with
	/// ExtPropertyDescriptor, and drops properties the owner reports as hidden.
	/// </summary>
	public class ExtTypeDescriptionProvider : TypeDescriptionProvider
	{
		private TypeDescriptionProvider _baseProvider;
		/// <summary>
		/// Initializes a new instance of the ExtTypeDescriptionProvider class.
		/// </summary>
		public ExtTypeDescriptionProvider()
		{
			// Type.Missing is the object passed in, so this asks for the provider of its runtime
			// type.
			_baseProvider = TypeDescriptor.GetProvider(System.Type.Missing);
		}
		/// <summary>
		/// Initializes a new instance of the ExtTypeDescriptionProvider class.
		/// </summary>
		public ExtTypeDescriptionProvider(Type t)
		{
			_baseProvider = TypeDescriptor.GetProvider(t);
		}
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, Object instance)
		{
			return new ExtTypeDescriptor(this, _baseProvider.GetTypeDescriptor(objectType, instance), objectType);
		}
		/// <summary>
		/// A custom type descriptor that overrides the type of properties to display by a type of display in conformity with the item of the current element.
		/// </summary>
		private class ExtTypeDescriptor : CustomTypeDescriptor
		{
			private Type _objectType;
			private ExtTypeDescriptionProvider _provider;
			/// <summary>
			/// Initializes a new instance of the ExtTypeDescriptor class.
			/// </summary>
			/// <param name="provider">Type description provider.</param>
			/// <param name="descriptor">Descriptor of the object.</param>
			/// <param name="objectType">The type of object.</param>
			public ExtTypeDescriptor(ExtTypeDescriptionProvider provider, ICustomTypeDescriptor descriptor, Type objectType) : base(descriptor)
			{
				if (provider == null)
				{
					throw new ArgumentNullException("provider");
				}
				if (descriptor == null)
				{
					throw new ArgumentNullException("descriptor");
				}
				if (objectType == null)
				{
					throw new ArgumentNullException("objectType");
				}

				_objectType = objectType;
				_provider = provider;
			}
			public override PropertyDescriptorCollection GetProperties()
			{
				return GetProperties(null);
			}
			/// <summary>
			/// Returns the collection of properties for the current object.
			/// </summary>
			/// <param name="attributes">The attributes to return.</param>
			/// <returns>The collection of properties for the current object. This property will return the collection of 
			/// properties according to the values of the attributes contained in the attribute parameter.
			/// </returns>
			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{

				Type[] resourceTypes = null;
				// The resource classes come from a LocalizationResourceAttribute on the described
				// type; without it resourceTypes stays null and every lookup falls back to the
				// base texts.
				LocalizationResourceAttribute typeConverterAttribute = (LocalizationResourceAttribute)GetAttributes()[typeof(LocalizationResourceAttribute)];
				if (typeConverterAttribute != null)
				{
					resourceTypes = typeConverterAttribute.TypesOfLocalizationResource;
				}

				// Per-object hiding applies only when the caller filters by BrowsableAttribute, as
				// the property grid does; other callers get all properties.
				bool cReturnNotVisibleProperties = false;
				if (attributes != null)
				{
					foreach (Attribute xAttrib in attributes)
					{
						if (xAttrib is BrowsableAttribute)
						{
							cReturnNotVisibleProperties = true;
							break;
						}
					}
				}
				PropertyDescriptorCollection cFinalProperties = new PropertyDescriptorCollection(null);
				foreach (PropertyDescriptor xItemProperty in base.GetProperties(attributes))
				{

					// The owner is the object the property reads from, which is passed on so
					// visibility and enabled state can be asked per instance.
					object propertyOwner = this.GetPropertyOwner(xItemProperty);
					if (!cReturnNotVisibleProperties || ReflectionLib.GetVisibleOfProperty(propertyOwner, xItemProperty.Name))
					{
						// Properties marked as not localizable are passed through unchanged, so
						// neither localized texts nor the read-only check apply to them.
						if (xItemProperty.IsLocalizable)
						{
							cFinalProperties.Add(new ExtPropertyDescriptor(xItemProperty, propertyOwner, resourceTypes));
						}
						else
						{
							cFinalProperties.Add(xItemProperty);
						}
					}
				}
				return cFinalProperties;
			}
		}
		/// <summary>
		/// A property descriptor that takes the label, the description and the category of the property from the localization resources.
		/// </summary>
		public class ExtPropertyDescriptor : PropertyDescriptor
		{
			PropertyDescriptor _baseDescriptor;
			private Type[] _ResourceTypes;
			private Type _PropertyOwnerType;
			private object _PropertyOwner;
			/// <summary>
			/// Initializes a new instance of the ExtPropertyDescriptor class.
			/// </summary>
			/// <param name="cBaseDescriptor">he base property descriptor.</param>
			/// <param name="propertyOwner">The object that owns the property described in cBaseDescriptor.</param>
			/// <param name="resourceTypes">The resource to use to display the label and the description of the properties.</param>
			public ExtPropertyDescriptor(PropertyDescriptor cBaseDescriptor, object propertyOwner, Type[] resourceTypes) : base(cBaseDescriptor)
			{
				_baseDescriptor = cBaseDescriptor;
				_ResourceTypes = resourceTypes;

				_PropertyOwner = propertyOwner;
				// The owner must not be null, or GetType throws here.
				_PropertyOwnerType = _PropertyOwner.GetType();
			}

			/// <summary>
			/// Indicates that the value of this property is always read-only.
			/// </summary>
			public override bool IsReadOnly
			{
				// A property is read-only when the base says so or the owner's
				// GetEnabledOfProperty returns false; the check runs on every read, so it follows
				// the owner's current state.
				get { return _baseDescriptor.IsReadOnly || !ReflectionLib.GetEnabledOfProperty(_PropertyOwner, this.Name); }
			}
			/// <summary>
			///  Resets the value for this instance of the component.
			/// </summary>
			/// <param name="component">The component with the property value that is to be reset to the default value</param>
			public override void ResetValue(object component)
			{
				_baseDescriptor.ResetValue(component);
			}
			/// <summary>
			/// Determines a value indicating whether the value of this property needs to be persisted.
			/// </summary>
			/// <param name="component">
			///  The component with the property to be examined for persistence.
			/// </param>
			/// <returns>
			/// True if the property should be persisted; otherwise, false.
			/// </returns>
			public override bool CanResetValue(object component)
			{
				return _baseDescriptor.CanResetValue(component);
			}
			/// <summary>
			/// Determines a value indicating whether the value of this property needs to be persisted.
			/// </summary>
			/// <returns>True if the property should be persisted; otherwise, false.</returns>
			public override bool ShouldSerializeValue(object component)
			{
				return _baseDescriptor.ShouldSerializeValue(component);
			}
			/// <summary>
			/// Gets the type of the component this property is bound to.
			/// </summary>
			public override Type ComponentType
			{
				get { return _baseDescriptor.ComponentType; }
			}
			/// <summary>
			/// Gets the type of property this value represents.
			/// </summary>
			public override Type PropertyType
			{
				get { return _baseDescriptor.PropertyType; }
			}
			/// <summary>
			/// Gets the current value of the property on a component.
			/// </summary>
			/// <param name="component"> The component with the property for which to retrieve the value.</param>
			/// <returns>The value of a property for a given component.</returns>
			public override object GetValue(object component)
			{
				return _baseDescriptor.GetValue(component);
			}
			/// <summary>
			/// Sets the current value of the property on a component.
			/// </summary>
			/// <param name="component">The component with the property for which to retrieve the value.</param>
			/// <param name="value">The new value.</param>
			public override void SetValue(object component, Object value)
			{
				_baseDescriptor.SetValue(component, value);
			}

			/// <summary>
			/// Gets the name of the category to which the member belongs.
			/// </summary>
			public override string Category
			{
				// Category keys have the form "Owner_CATEGORY_name"; a missing entry keeps the
				// untranslated category.
				get { return ResourceLib.GetPropertyValueAsString(this.GetPropertyInResource(_PropertyOwnerType, "CATEGORY_" + base.Category), base.Category); }
			}
			/// <summary>
			/// Gets the description of the member.
			/// </summary>
			public override string Description
			{
				get { return this.GetValueInResource("Description", base.Description); }
			}
			/// <summary>
			/// Gets the name that can be displayed in a window for the member.
			/// </summary>
			public override string DisplayName
			{
				get { return this.GetValueInResource("Name", base.DisplayName); }
			}
			/// <summary>
			///   Returns the value for the resouce designed by the current property Name.
			/// </summary>
			/// <param name="key">The key of the desired value.</param>
			/// <param name="defaultValue">The value to use If we doesn't find a valid value.</param>
			public string GetValueInResource(string key, string defaultValue)
			{
				// Keys are the owner type name, the property name and the suffix, such as
				// "Settings_Range_Name"; null or empty text yields defaultValue.
				string s = ResourceLib.GetPropertyValueAsString(this.GetPropertyInResource(_PropertyOwnerType, base.Name + "_" + key));
				if (string.IsNullOrEmpty(s))
				{
					s = defaultValue;
				}
				return s;
			}
			public PropertyInfo GetPropertyInResource(Type classType, string propSufix)
			{
				return GetPropertyInResource(_ResourceTypes, classType, propSufix);
			}
			/// <summary>
			/// For each resource type in turn, the whole base-type chain is searched before the
			/// next resource type is tried, so an earlier resource class wins even over a more
			/// derived match in a later one.
			/// </summary>
			public static PropertyInfo GetPropertyInResource(Type[] resourceTypes, Type classType, string propSufix)
			{
				if (resourceTypes == null || resourceTypes.Length < 1)
				{
					return null;
				}
				PropertyInfo propInfo;
				for (int uu = 0; uu < resourceTypes.Length; uu++)
				{
					propInfo = ResourceLib.GetPropertyInfoInResource(resourceTypes[uu], classType.Name + "_" + propSufix);
					if (propInfo != null) { return propInfo; }
					// Recursion ends at System.Object, whose BaseType is null.
					if (classType.BaseType != null) { propInfo = GetPropertyInResource(resourceTypes, classType.BaseType, propSufix); }
					if (propInfo != null) { return propInfo; }
				}
				return null;
			}
		}
	}
}
