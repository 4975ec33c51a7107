using System;
using System.Collections.Generic;

using System.Drawing;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents application-wide cached pool of pen objects.
	/// </summary>
	public class PenCache : IDisposable
	{
		#region Static stuff

		// Final equals objects
		private readonly Dictionary<PenDescr, Pen> _cache=new Dictionary<PenDescr, Pen>();

		/// <summary>
		/// Created on first access to Global and shared by every caller that uses Global.
		/// </summary>
		private static PenCache _global=null;

		/// <summary>
		/// Returns global shared pen cache object.
		/// </summary>
		public static PenCache Global
		{
			get	{ return _global ?? (_global=new PenCache()); }
		}

		#endregion

		/// <summary>
		/// Returns pen extracted from cache or newly created.
		/// </summary>
		/// <param name="color"></param>
		/// <returns></returns>
		public Pen Get(Color color)
		{
			return Get(new PenDescr(color));
		}

		/// <summary>
		/// Returns pen extracted from cache or newly created.
		/// </summary>
		/// <param name="dsc"></param>
		/// <returns></returns>
		public Pen Get(PenDescr dsc)
		{
			// Returns the pen remembered on the descriptor that created it, without a lookup.
			if (dsc.Tag!=null)
				return dsc.Tag;

			Pen o;
				
			// Equal descriptors, including DashPenDescr ones, share one cached pen.
			if (!_cache.TryGetValue(dsc, out o))
			{	
				// CreatePen locks the descriptor, so the stored key keeps its hash. Only a locked
				// descriptor remembers its pen: an equal one can still change and be looked up again.
				o=dsc.CreatePen();
				_cache.Add(dsc, o);
				dsc.Tag=o;
			}

			return o;
		}


		public PenCache()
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
			// The cache owns these pens; callers must not dispose pens they got from Get.
			foreach (Pen o in _cache.Values)
				o.Dispose();
			_cache.Clear();
		}
	}
}
