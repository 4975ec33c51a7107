using System;
using System.Collections.Generic;

using System.Drawing;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents application-wide cached pool of font objects.
	/// </summary>
	public class FontCache : IDisposable
	{
		#region Static stuff

		// Final equals objects
		private readonly Dictionary<FontDescr, Font> _cache=new Dictionary<FontDescr, Font>();

		/// <summary>
		/// Created on first access to Global and shared by every caller that uses Global.
		/// </summary>
		private static FontCache _global=null;

		/// <summary>
		/// Returns global shared font cache object.
		/// </summary>
		public static FontCache Global
		{
			get	{ return _global ?? (_global=new FontCache()); }
		}

		#endregion

		/// <summary>
		/// Returns font extracted from cache or newly created.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="size"></param>
		/// <param name="style"></param>
		/// <returns></returns>
		public Font Get(string name, float size, FontStyle style)
		{
			return Get(new FontDescr(name, size, style));
		}

		/// <summary>
		/// Returns font extracted from cache or newly created.
		/// </summary>
		/// <param name="dsc"></param>
		/// <returns></returns>
		public Font Get(FontDescr dsc)
		{
			// A descriptor whose font was created here returns it from Tag without a lookup.
			if (dsc.Tag!=null)
				return dsc.Tag;

			Font o;
				
			// Lookup is by value, matching family, size and style, so equal descriptors share one
			// font.
			if (!_cache.TryGetValue(dsc, out o))
			{	
				// CreateFont locks the descriptor, so the key stored in the dictionary cannot
				// change afterwards.
				o=dsc.CreateFont();
				_cache.Add(dsc, o);
				// Only the locked descriptor remembers its font; an equal one can still change.
				dsc.Tag=o;
			}

			return o;
		}


		public FontCache()
		{
		}

		/// <summary>
		/// Returns number of cached objects.
		/// </summary>
		public int CacheSize
		{
			get	{ return _cache.Count; }
		}

		/// <summary>
		/// Disposes cache.
		/// </summary>
		public void Dispose()
		{
			// The cache owns these fonts; callers must not dispose fonts they got from Get.
			foreach (Font o in _cache.Values)
				o.Dispose();
			_cache.Clear();
		}
	}
}
