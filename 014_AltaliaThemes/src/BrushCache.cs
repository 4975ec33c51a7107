using System;
using System.Collections.Generic;

using System.Drawing;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents application-wide cached pool of brush objects.
	/// </summary>
	public class BrushCache : IDisposable
	{
		#region Static stuff

		// Final equals objects
		private readonly Dictionary<BrushDescr, Brush> _cache=new Dictionary<BrushDescr, Brush>();

		/// <summary>
		/// Created on first access to Global; every caller of Global shares this one instance and
		/// its brushes.
		/// </summary>
		private static BrushCache _global=null;

		/// <summary>
		/// Returns global shared brush cache object.
		/// </summary>
		public static BrushCache Global
		{
			get	{ return _global ?? (_global=new BrushCache()); }
		}

		#endregion

		/// <summary>
		/// Returns brush extracted from cache or newly created.
		/// </summary>
		/// <param name="color"></param>
		/// <returns></returns>
		public Brush Get(Color color)
		{
			return Get(new BrushDescr(color));
		}

		/// <summary>
		/// Returns brush extracted from cache or newly created.
		/// </summary>
		/// <param name="dsc"></param>
		/// <returns></returns>
		public Brush Get(BrushDescr dsc)
		{
			// A descriptor whose brush was created here carries it in Tag, so the dictionary
			// lookup is skipped.
			if (dsc.Tag!=null)
				return dsc.Tag;

			Brush o;
				
			// Lookup is by value, through BrushDescr.Equals and GetHashCode, so two distinct
			// descriptors with the same color get the same brush.
			if (!_cache.TryGetValue(dsc, out o))
			{	
				// CreateBrush locks this descriptor, so the instance stored as the key can no
				// longer change and its hash stays valid.
				o=dsc.CreateBrush();
				_cache.Add(dsc, o);
				// Only the locked descriptor remembers its brush; an equal one can still change.
				dsc.Tag=o;
			}

			return o;
		}


		public BrushCache()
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
			// The cache owns every brush it created, so callers must not dispose brushes they got
			// from Get.
			foreach (Brush o in _cache.Values)
				o.Dispose();
			_cache.Clear();
		}
	}
}
