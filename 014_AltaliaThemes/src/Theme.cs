using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Altalia.Themes
{
    /// <summary>
    /// Represents a 'theme' corresponding to specific chart type, for instance line chart or bar chart. Contains elements with different chart settings. <see cref="ThemeElement"/>.
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Built-in theme types.
        /// </summary>
        public enum BuiltIn
        {
            /// <summary>
            /// Default theme.
            /// </summary>
            Default = 0,
            /// <summary>
            /// For black background.
            /// </summary>
            Light = 1,
            /// <summary>
            /// For white background.
            /// </summary>
            Dark = 2,
            /// <summary>
            /// User-created/modified theme.
            /// </summary>
            Custom = 3
        }
        
        //Default X axis labels count (determines last available label formatting index for X axis labels)
        /// <summary>
        /// Default X axis labels count (determines last available label formatting index for X axis labels).
        /// </summary>
        public static int XAxisLabelsColorCount = 2;

        //Default X axis labels ForeColor ID
        /// <summary>
        /// ID of default plot area (X axis) labels colors.
        /// </summary>
        public static string XAxisLabelsForeColorID = "XAxisLabels/ForeColor";

        private BuiltIn _createdFrom = BuiltIn.Default;
        private bool _modified = false;
        /// <summary>
        /// Keys are element IDs and are kept in ordinal sort order, so Elements and Append walk
        /// them in ID order rather than insertion order.
        /// </summary>
        private SortedDictionary<string, ThemeElement> _elems = new SortedDictionary<string, ThemeElement>();

		/// <summary>
		/// Creates empty theme.
		/// </summary>
		public Theme()
		{
		}

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Theme(Theme template)
        {
            // The copy gets the same CreatedFrom and Modified values, and each element is cloned
            // so edits to the copy never reach the template.
            if (template == null) throw new ArgumentNullException("template");
            this._createdFrom = template._createdFrom;
            this._modified = template._modified;
            if (template._elems != null)
            {
                this._elems = new SortedDictionary<string, ThemeElement>();
                foreach (var elem in template._elems)
                {
                    // Null values are dropped here, so a copy can hold fewer entries than its
                    // template.
                    if (elem.Value != null) this._elems.Add(elem.Key, elem.Value.Clone());
                }
            }
        }

        /// <summary>
        /// Creates a clone from this instance.
        /// </summary>
        public Theme Clone()
        {
            return new Theme(this);
        } 

        /// <summary>
        /// Returns all theme elements in internal storage.
        /// </summary>
        public IList<ThemeElement> Elements
        {
            get
            {
                // This returns a new list each time; adding to or removing from it does not change
                // the theme.
                return new List<ThemeElement>(this._elems.Values);
            }
        }

		/// <summary>
		/// Finds first element in theme with specified id (or null, if nothing found).
		/// </summary>
		/// <param name="id">id</param>
		/// <returns>element or null</returns>
		public ThemeElement FindElementByID(string id)
		{
			return FindElementByID<ThemeElement>(id);
		}
		
		/// <summary>
		/// Finds first element in theme with specified id (or null, if nothing found).
		/// </summary>
		/// <param name="id">id</param>
		/// <returns>element or null</returns>
		public T FindElementByID<T>(string id) where T : ThemeElement
		{
			// Null and empty IDs are rejected before lookup because the dictionary cannot take a
			// null key.
			if (String.IsNullOrEmpty(id))
				throw new ArgumentNullException("id", "Theme doesn't contain theme elements with (ID == null).");
				
			ThemeElement found;
		    // A missing ID and an element of a different type both give null, so callers cannot
		    // tell these two cases apart.
		    if (!this._elems.TryGetValue(id, out found)) return null;
		    else return found as T;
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
        public ThemeElement GetElement(string id)
        {
            CheckElementID(id);

            ThemeElement result;
            if (!this._elems.TryGetValue(id, out result)) return null;
            else return result;
        }

        /// <summary>
        /// Returns element with specified ID and (element as T) or null if element type mismatch or element == null.
        /// </summary>
        /// <param name="id">Element ID</param>
        /// <returns>Found element or null</returns>
        public T GetElement<T>(string id) where T : ThemeElement
        {
            return GetElement(id) as T;
        }

        /// <summary>
        /// Adds element to theme (throw exception on ID duplicate).
        /// </summary>
        /// <param name="element">element</param>
        public void AddElement(ThemeElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // The key comes from element.ID, so an element with a null ID makes the dictionary
            // throw, and a duplicate ID throws ArgumentException.
            this._elems.Add(element.ID, element);
        }

        /// <summary>
        /// Adds element to theme
        /// </summary>
        /// <param name="elements">elements</param>
        public void AddElements(IEnumerable<ThemeElement> elements)
        {
            // If an element fails partway through, the elements added before it stay in the theme.
            foreach (ThemeElement themeElement in elements)
            {
                this.AddElement(themeElement);
            }
        }

        /// <summary>
        /// Deletes element from theme.
        /// </summary>
        /// <param name="id">id</param>
        public void DeleteElement(string id)
        {
            // GetElement validates the ID first, so a null or empty ID throws here instead of
            // being ignored.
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
		/// A new ID is stored as a clone, so the theme never holds the caller's instance; an
		/// existing ID is updated in place through CopyFrom.
		/// </summary>
		public void Append(ThemeElement src)
		{
		    if (src == null) throw new ArgumentNullException("src");

		    var existedElement = this.GetElement(src.ID);
		    if (existedElement == null) this.AddElement(src.Clone());
		    else existedElement.CopyFrom(src);
		}
		
		public void Append(Theme src)
		{
		    if (src == null) throw new ArgumentNullException("src");

		    // Elements returns a snapshot, so the loop is not disturbed when this theme is
		    // appended to itself.
		    foreach (var element in src.Elements)
		    {
		        this.Append(element);
		    }
		}

        /// <summary>
        /// Returns default plot area (X axis) label color for specified index.
        /// Indexes beyond the last available one return the last color.
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Color</returns>
        public ThemePen GetXAxisLabelColor(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index");

            // The IDs use a 1-based suffix and are clamped to the count: with a count of 2, index
            // 0 gives "XAxisLabels/ForeColor1" and index 5 gives "XAxisLabels/ForeColor2".
            ++index;
            if (index > XAxisLabelsColorCount) index = XAxisLabelsColorCount;

            // This returns null when the element is missing or is not a ThemePen.
            return this.FindElementByID<ThemePen>(XAxisLabelsForeColorID + index.ToString());
        }

        /// <summary>
        /// Contains built-in type (for example Theme.BuiltIn.Default if theme was created with Builder.Builder.CreateDefaultTheme()).
        /// </summary>
        public BuiltIn CreatedFrom
        {
            get
            {
                return this._createdFrom;
            }
            set
            {
                this._createdFrom = value;
            }
        }

        /// <summary>
        /// True if theme contains user modified elements.
        /// <para>
        /// In this case value of the CreatedFrom property doesn't correspond to initial theme type!
        /// </para>
        /// </summary>
        public bool Modified
        {
            // No code shown here sets this flag to true; only the copy constructor carries it over
            // from a template.
            get
            {
                return this._modified;
            }
        }
    }
}
