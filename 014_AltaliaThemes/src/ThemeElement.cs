using System;
using System.Collections.Generic;
using Altalia.Serialization;
using System.IO;
using System.Runtime.InteropServices;

namespace Altalia.Themes
{
    /// <summary>
    /// Abstract base class for all chart theme elements (ThemeLabel, ThemePen, ThemeBrush, ThemeChartArea).
    /// </summary>
    public abstract class ThemeElement : ISerializer
    {
        /// <summary>
        /// Element id.
        /// </summary>
        protected string _id;
        /// <summary>
        /// Name (optional, just for convenience, for instance in ThemeUI).
        /// </summary>
        protected string _name;

        /// <summary>
        /// Returns this element ID.
        /// </summary>
        public string ID
        {
            get
            {
                return this._id;
            }
        }
        /// <summary>
        /// Returns element name.
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
        }

        /// <summary>
        /// Constructor - creates new theme element.
        /// </summary>
        /// <param name="id">Element id</param>
        /// <param name="name">Element name (for convenience)</param>
        protected ThemeElement(string id, string name)
        {
            this._id = id;
            this._name = name;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        protected ThemeElement(ThemeElement template)
        {
            this._id = template._id;
            this._name = template._name;
        }

        /// <summary>
        /// Returns a copy of this element.
        /// </summary>
        /// <returns>Copy width same ID and Name properties but different instance.</returns>
        public abstract ThemeElement Clone();

        /// <summary>
        /// Sets this.ID AND this.Name properties to src.ID and src.Name.
        /// </summary>
        /// <param name="src"></param>
        public abstract void CopyFrom(ThemeElement src);

        /// <summary>
        /// Protected constructor for serialization sake.
        /// </summary>
        protected ThemeElement()
        { 
        }

        #region ISerializer Members
        /// <summary>
        /// Returns this object type ID. 
        /// <para>
        /// The method is only for serialization. 
        /// Is becomes to deserialize this object correctly. 
        /// The constructor without parameters must be declared in the parent class 
        /// and must be public for all library user-derived classes.
        /// </para>
        /// </summary>
        public abstract int GetTypeId();

        // Version number of current object (read method comments).
        private const int Version = 1;

        /// <summary>
        /// Version of current object. Must be compared by method "if (version &gt;= XXX) { } else { }" in the DeserializeProperties method!
        /// </summary>
        public abstract int GetVersion();

        /// <summary>
        /// Returns total size of this object in bytes 
        /// including size of all elements contained in this object. 
        /// <para>
        /// Used for serialization!
        /// </para> 
        /// </summary>
        public virtual int GetSize()
        {
            // [4].Version + String [ID] + [String + Name] + [Boolean legacy flag]
            return Serializer.GetSize(ThemeElement.Version) + Serializer.GetSize(_id) + Serializer.GetSize(_name) + Serializer.GetSize(false);
        }

        /// <summary>
        /// Writes this object properties to serializer.
        /// </summary>
        public virtual void SerializeProperties(Serializer s)
        {
            // The serializer must have been created for this exact instance, so an element cannot
            // be written through a serializer meant for another object.
            if (!object.ReferenceEquals(s.ParentObject, this)) throw new ArgumentException("Serializer must be created from this object!", "s");

            // The write order is version, ID, name, legacy flag, and DeserializeProperties must read in that
            // same order.
            s.Write(ThemeElement.Version);
            s.Write(_id);
            s.Write(_name);
            s.Write(false);
        }

        /// <summary>
        /// Reads this object properties from deserializer.
        /// </summary>
        public virtual void DeserializeProperties(Deserializer s)
        {
            // If the version is below 1, nothing more is read and the ID and name stay unchanged.
            int version = s.ReadInt32();

            if (version >= 1)
            {
                _id = s.ReadString();

                _name = s.ReadString();

                // Is in the earlier versions of theme. Saved to prevent reading path/image shift
                s.ReadBoolean();
            }
        }

        public void Serialize(BinaryWriter binWriter)
        {
            Serializer.Serialize(this, binWriter);
        }
        #endregion
    }

    /// <summary>
    /// Elements of this kind store a Modified flag instead of a name and use CloneElement in place
    /// of Clone.
    /// </summary>
    public abstract class ThemeElementV2 : ISerializer
    {
        /// <summary>
        /// Element id.
        /// </summary>
        protected string _id;

        protected bool _modified = false;

        /// <summary>
        /// Returns this element ID.
        /// </summary>
        public string ID
        {
            get
            {
                return this._id;
            }
        }

        /// <summary>
        /// Constructor - creates new theme element.
        /// </summary>
        /// <param name="id">Element id</param>
        protected ThemeElementV2(string id)
        {
            this._id = id;
            this._modified = false;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        protected ThemeElementV2(ThemeElementV2 template)
        {
            this._id = template._id;
            this._modified = template._modified;
        }

        public bool Modified
        {
            get
            {
                return _modified;
            }
        }

        /// <summary>
        /// Returns a copy of this element.
        /// </summary>
        public abstract ThemeElementV2 CloneElement();

        /// <summary>
        /// Copy this from src element.
        /// </summary>
        /// <param name="src"></param>
        public abstract void CopyFrom(ThemeElementV2 src);

        /// <summary>
        /// Protected constructor for serialization sake.
        /// </summary>
        protected ThemeElementV2()
        {
        }

        #region ISerializer Members
        /// <summary>
        /// Returns this object type ID. 
        /// <para>
        /// <note type="important">Used for serialization!</note>
        /// </para>
        /// </summary>
        public abstract int GetTypeId();

        // Version number of current object (read method comments).
        private const int Version = 1;

        /// <summary>
        /// Version of current object. Must be compared by method "if (version &gt;= XXX) { } else { }" in the DeserializeProperties method!
        /// </summary>
        public abstract int GetVersion();

        /// <summary>
        /// Returns total size of this object in bytes 
        /// including size of all elements contained in this object. 
        /// <note type="important">Used for serialization!</note>
        /// </summary>
        public virtual int GetSize()
        {
            // [4].Version + String [ID] + [Boolean Modified]
            return Serializer.GetSize(ThemeElementV2.Version) + Serializer.GetSize(_id) + Serializer.GetSize(_modified);
        }

        /// <summary>
        /// Writes this object properties to serializer.
        /// </summary>
        public virtual void SerializeProperties(Serializer s)
        {
            if (!object.ReferenceEquals(s.ParentObject, this)) throw new ArgumentException("Serializer must be created from this object!", "s");

            s.Write(ThemeElementV2.Version);
            s.Write(_id);
            // The flag is written but ignored on read, so a deserialized element keeps its
            // constructed Modified value.
            s.Write(_modified);
        }

        /// <summary>
        /// Reads this object properties from deserializer.
        /// </summary>
        public virtual void DeserializeProperties(Deserializer s)
        {
            int version = s.ReadInt32();

            if (version >= 1)
            {
                _id = s.ReadString();

                // The Modified flag is read only to keep the stream position aligned and is then
                // discarded.
                s.ReadBoolean();
            }
        }

        public void Serialize(BinaryWriter binWriter)
        {
            Serializer.Serialize(this, binWriter);
        }
        #endregion
    }

    /// <summary>
    /// Value types only; setting Value marks the element modified, but constructors and the copy
    /// constructor reset the flag to false.
    /// </summary>
    public class ThemeElementV2<T> : ThemeElementV2 where T : struct
    {
        private T _value;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ThemeElementV2(ThemeElementV2<T> template) : this(template._id, template._value)
        {
        }

        public ThemeElementV2(string id, T value) : base(id)
        {
            this._value = value;
            this._modified = false;
        }

        /// <summary>
        /// This leaves the ID null, so the element cannot be added to a ThemeV2 because the key
        /// would be null.
        /// </summary>
        public ThemeElementV2(T value) : this(null, value)
        {
        }

        public T Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                this._modified = true;
            }
        }
        
        /// <summary>
        /// Returns a copy of this element.
        /// </summary>
        public override ThemeElementV2 CloneElement()
        {
            return new ThemeElementV2<T>(this);
        }

        /// <summary>
        /// Copy this from src element.
        /// </summary>
        /// <param name="src"></param>
        public override void CopyFrom(ThemeElementV2 src)
        {
            var t = src as ThemeElementV2<T>;
            if (t == null) throw new ArgumentException("Not allowed type for src", "src");
            // This goes through the Value setter, so the target is always flagged modified, even
            // when the value is the same.
            this.Value = t.Value;
        }

        /// <summary>
        /// Protected constructor for serialization sake.
        /// </summary>
        protected ThemeElementV2()
        {
        }

        #region ISerializer Members

        // Version number of current object (read method comments).
        private const int Version = 1;

        // Type id for current type - its better to calculate once, because it is a hash function
        private static readonly int TypeID = ("GraphComponent.ThemeElementV2<" + typeof(T).Name + ">").GetHashCode();

        /// <summary>
        /// Returns this object type ID. 
        /// <para>
        /// <note type="important">Used for serialization!</note>
        /// </para>
        /// </summary>
        public override int GetTypeId()
        {
            return ThemeElementV2<T>.TypeID;
        }

        public override int GetVersion()
        {
            return ThemeElementV2<T>.Version;
        }

        #region StructHelper

        /// <summary>
        /// The method's own T hides the class's T. A short read from Stream.Read is not checked, so
        /// part of the buffer can stay zero.
        /// </summary>
        public static T ReadStruct<T>(Stream fs)
        {
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            fs.Read(buffer, 0, Marshal.SizeOf(typeof(T)));

            // The buffer is pinned so its address stays fixed while PtrToStructure copies from it;
            // if that call throws, Free is skipped.
            GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            T result = (T)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(T));

            gch.Free();

            return result;
        }

        #endregion

        #endregion
    }

    public class ThemeElementGetter<T> : ISerializer
        where T : ThemeElementV2
    {
        private T _Inner;
        private T _FromTheme;

        /// <summary>
        /// This throws NullReferenceException when the theme has no element of type T with this ID,
        /// because the result is cloned at once.
        /// </summary>
        public ThemeElementGetter(ThemeV2 theme, string id)
        {
            this._FromTheme = theme.GetElement<T>(id);

            // The inner copy is taken at construction, so switching to UseInner later keeps the
            // values as they were then, not the theme's current values.
            this._Inner = (T)(this._FromTheme.CloneElement());
        }

        public ThemeElementGetter<T> Clone()
        {
            // The parameterless constructor skips the theme lookup, and the source from the theme
            // is shared by reference instead of being cloned.
            var result = new ThemeElementGetter<T>();
            result._Inner = (T)this._Inner.CloneElement();
            result._FromTheme = this._FromTheme;
            return result;
        }

        public void UseFromTheme(ThemeV2 theme)
        {
            // The lookup uses the inner element's ID. If the new theme has no element for it,
            // _FromTheme becomes null and the getter quietly switches to the inner element.
            this._FromTheme = theme.GetElement<T>(this._Inner.ID);
        }

        public void UseInner()
        {
            this._FromTheme = null;
        }

        public void ApplyTheme(ThemeV2 theme)
        {
            // A getter in inner mode stays detached; only getters that already read from a theme
            // follow the new one.
            if (this.UsedFromTheme)
            {
                this.UseFromTheme(theme);
            }
        }

        /// <summary>
        /// Returns true if used own inner element, false if get values from theme.
        /// </summary>
        public bool UsedInner
        {
            get
            {
                return this._FromTheme == null;
            }
        }

        /// <summary>
        /// Returns true if get values from theme, false if used own inner element.
        /// </summary>
        public bool UsedFromTheme
        {
            get
            {
                return !this.UsedInner;
            }
        }

        public string ThemeID
        {
            get { return this._Inner.ID; }
        }

        public T Current
        {
            get
            {
                // A non-null reference from the theme takes priority, so edits to the inner
                // element are not seen until UseInner is called.
                if (UsedFromTheme) return this._FromTheme;
                return this._Inner;
            }
        }

        #region ISerializer Members

        protected ThemeElementGetter()
        {
        }

        // Version number of current object (read method comments).
        private const int Version = 1;

        // Type id for current type - its better to calculate once, because it is a hash function
        private static readonly int TypeID = ("GraphComponent.ThemeElementGetter<" + typeof(T).Name + ">").GetHashCode();

        /// <summary>
        /// Version of current object. Must be compared by method "if (version &gt;= XXX) { } else { }" in the DeserializeProperties method!
        /// </summary>
        public int GetVersion()
        {
            return ThemeElementGetter<T>.Version;
        }

        /// <summary>
        /// Returns this object type ID. 
        /// </summary>
        public int GetTypeId()
        {
            return ThemeElementGetter<T>.TypeID;
        }

        /// <summary>
        /// Returns total size of this object in bytes 
        /// including size of all elements contained in this object. 
        /// <para>
        /// Used for serialization!
        /// </para>
        /// </summary>
        public int GetSize()
        {
            // [4].Version + [Inner] + [FromTheme]
            return Serializer.GetSize(ThemeElementGetter<T>.Version) +
                Serializer.GetSize(this._Inner) + Serializer.GetSize(this._FromTheme);
        }

        /// <summary>
        /// Writes this object properties to serializer.
        /// </summary>
        public void SerializeProperties(Serializer s)
        {
            if (!object.ReferenceEquals(s.ParentObject, this)) throw new ArgumentException("Serializer must be created from this object!", "s");

            s.Write(ThemeElementGetter<T>.Version);

            s.Write(this._Inner);
            // _FromTheme is written out in full, not as a reference, so after reading it is a
            // separate copy and no longer tied to any live theme.
            s.Write(this._FromTheme);
        }

        /// <summary>
        /// Reads this object properties from deserializer.
        /// </summary>
        public void DeserializeProperties(Deserializer s)
        {
            int version = s.ReadInt32();

            if (version >= 1)
            {
                this._Inner = s.Read<T>();
                this._FromTheme = s.Read<T>();
            }
        }

        public void Serialize(BinaryWriter binWriter)
        {
            Serializer.Serialize(this, binWriter);
        }

        #endregion
    }

    public class ThemeV2 : ThemeElementV2
    {
        /// <summary>
        /// This is a hash of a fixed string, so it is subject to the same per-process randomization
        /// as the other type IDs.
        /// </summary>
        private static readonly int TypeID = ("Theme").GetHashCode();

        /// <summary>
        /// Unlike Theme, this uses an unsorted dictionary, so the order of Elements is not defined.
        /// </summary>
        private Dictionary<string, ThemeElementV2> _elems = new Dictionary<string, ThemeElementV2>();

		/// <summary>
		/// Creates empty theme.
		/// </summary>
        public ThemeV2()
		{
		}

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ThemeV2(ThemeV2 template)
        {
            // Only elements are copied; ID and Modified keep their defaults because the base
            // constructor is not given the template.
            if (template == null) throw new ArgumentNullException("template");

			foreach(var elem in template._elems)
			{
				this._elems.Add(elem.Key, elem.Value.CloneElement());
			}
        }

        /// <summary>
        /// Creates a clone from this instance.
        /// </summary>
        public ThemeV2 Clone()
        {
            return new ThemeV2(this);
        }

        /// <summary>
        /// Returns a copy of this element.
        /// </summary>
        public override ThemeElementV2 CloneElement()
        {
            return this.Clone();
        }

        /// <summary>
        /// Copy this from src element.
        /// </summary>
        /// <param name="src"></param>
        public override void CopyFrom(ThemeElementV2 src)
        {
            var t = src as ThemeV2;
            if (t == null) throw new ArgumentException("Not allowed type for src", "src");
            // This merges instead of replacing: elements in this theme that src does not have are
            // kept.
            this.Append(t);
        }

        /// <summary>
        /// Returns list with all elements in theme.
        /// </summary>
        public System.Collections.Generic.IList<ThemeElementV2> Elements
        {
            get
            {
                return new System.Collections.Generic.List<ThemeElementV2>(_elems.Values);
            }
        }
		
        /// <summary>
        /// Validates element ID.
        /// </summary>
        /// <param name="id">element id</param>
        private void CheckElementID(string id)
        {
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id", "Theme doesn't contain theme elements with (ID == null or ID == '').");
        }

        /// <summary>
        /// Returns True if this theme contains element with specified ID.
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>True/False</returns>
        public bool ContainsElement(string id)
        {
            CheckElementID(id);

            return this._elems.ContainsKey(id);
        }

        /// <summary>
        /// Returns element with specified ID.
        /// </summary>
        /// <param name="id">Element ID</param>
        /// <returns>Found element or null</returns>
        public ThemeElementV2 GetElement(string id)
        {
            CheckElementID(id);

            ThemeElementV2 result;
            if (!this._elems.TryGetValue(id, out result)) return null;
            else return result;
        }

        /// <summary>
        /// Returns element with specified ID and (element as T) or null if element type mismatch or element == null.
        /// </summary>
        /// <param name="id">Element ID</param>
        /// <returns>Found element or null</returns>
        public T GetElement<T>(string id) where T : ThemeElementV2
        {
            return GetElement(id) as T;
        }

        /// <summary>
        /// Adds element to theme (throw exception on ID duplicate).
        /// </summary>
        /// <param name="element">element</param>
        public void AddElement(ThemeElementV2 element)
        {
            if (element == null) throw new ArgumentNullException("element");
            this._elems.Add(element.ID, element);
        }

        /// <summary>
        /// Adds all elements to theme
        /// </summary>
        /// <param name="elements">elements</param>
        public void AddElements(IEnumerable<ThemeElementV2> elements)
        {
            foreach (var element in elements)
            {
                this.AddElement(element);
            }
        }

        /// <summary>
        /// Deletes element from theme.
        /// </summary>
        /// <param name="id">id</param>
        public void DeleteElement(string id)
        {
            if (this.GetElement(id) != null)
            {
                this._elems.Remove(id);
            }
        }

        /// <summary>
        /// Deletes all elements from theme.
        /// </summary>
        public void DeleteAllElements()
        {
            this._elems.Clear();
        }

        /// <summary>
        /// Adds a copy of src element to this theme if there is no element with same id.
        /// Otherwise CopyFrom operation is performed.
        /// </summary>
        public void Append(ThemeElementV2 src)
        {
            if (src == null) throw new ArgumentNullException("src");

            var existedElement = this.GetElement(src.ID);
            // Elements added here are clones, so later edits to src do not affect this theme.
            if (existedElement == null) this.AddElement(src.CloneElement());
            else existedElement.CopyFrom(src);
        }

        /// <summary>
        /// Adds a copy of all elements src theme to this theme if there is no element with same id.
        /// Otherwise CopyFrom operation is performed.
        /// </summary>
        public void Append(ThemeV2 src)
        {
            if (src == null) throw new ArgumentNullException("src");

            foreach (var element in src.Elements)
            {
                this.Append(element);
            }
        }

        #region ISerializer Members
        /// <summary>
        /// Returns this object type ID.
        /// </summary>
        public override int GetTypeId()
        {
            return ThemeV2.TypeID;
        }

        // Version number of current object (read method comments).
        private const int Version = 1;

        /// <summary>
        /// Version of current object. Must be compared by method "if (version &gt;= XXX) { } else { }" in the DeserializeProperties method!
        /// </summary>
        public override int GetVersion()
        {
            return ThemeV2.Version;
        }

        /// <summary>
        /// Returns size of this object in bytes.
        /// </summary>
        public int GetSize()
        {
            // [4].Version
            return Serializer.GetSize(ThemeV2.Version);
        }
        /// <summary>
        /// Writes this object properties to serializer.
        /// </summary>
        /// <param name="s">Serializer that writes the object properties.</param>
        public void SerializeProperties(Serializer s)
        {
            // Only the version is written, so elements in the theme are not kept after a write and
            // read.
            if (!object.ReferenceEquals(s.ParentObject, this)) throw new ArgumentException("Serializer must be created from this object!", "s");

            s.Write(ThemeV2.Version);
        }
        /// <summary>
        /// Reads this object properties from deserializer.
        /// </summary>
        /// <param name="s">Deserializer that reads the object properties.</param>
        public void DeserializeProperties(Deserializer s)
        {
            // The version is read to move past it, but no state is restored.
            int version = s.ReadInt32();
        }

        public void Serialize(BinaryWriter binWriter)
        {
            Serializer.Serialize(this, binWriter);
        }
        #endregion
    }
}
