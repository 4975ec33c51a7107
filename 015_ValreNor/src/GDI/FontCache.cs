/*
 * Hands out one shared Font per family, size and style, created on first request and reused
 * afterwards; FontDescriptor keys compare field by field. Dispose disposes every cached font and
 * empties the cache, so fonts obtained earlier must not be used after it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValreNor.GDI {
  public class FontCache : IDisposable {
    private const int MaxCacheSize = 1000;
    private static FontCache _Global = null;
    private Dictionary<FontDescriptor, Font> _Cache = new Dictionary<FontDescriptor, Font>(MaxCacheSize);

    public Font Get (String name, Single size) {
      return Get(new FontDescriptor(name, size));
    }
    public Font Get (FontDescriptor dsc) {
      Font br;
      if (!_Cache.TryGetValue(dsc, out br)) {
        br = dsc.Create();
        _Cache.Add(dsc, br);
      }
      return br;
    }
    public Int32 CacheSize {
      get {
        return _Cache.Count;
      }
    }
    public void Dispose () {
      foreach (Font br in _Cache.Values) {
        br.Dispose();
      }
      _Cache.Clear();
    }

    /// <summary>
    /// Created on first access and kept in the static field from then on.
    /// </summary>
    public static FontCache Global {
      get {
        if (_Global == null) {
          _Global = new FontCache();
        }
        return _Global;
      }
    }
  }
}
