/*
 * Hands out one shared solid brush per descriptor, created on first request and returned again
 * afterwards. The cache owns the brushes: Dispose disposes every cached brush and empties the
 * cache, so later calls create fresh ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValreNor.GDI {
  public class BrushCache : IDisposable {
    /// <summary>
    /// Only the dictionary's initial capacity; entries are never removed, so the count can exceed
    /// it.
    /// </summary>
    private const int MaxCacheSize = 1000;
    private static BrushCache _Global = null;
    private Dictionary<BrushDescriptor, Brush> _Cache = new Dictionary<BrushDescriptor, Brush>(MaxCacheSize);

    public Brush Get (Color color) {
      return Get(new BrushDescriptor(color));
    }
    public Brush Get (BrushDescriptor dsc) {
      Brush br;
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
      foreach (Brush br in _Cache.Values) {
        br.Dispose();
      }
      _Cache.Clear();
    }

    public static BrushCache Global {
      get {
        if (_Global == null) {
          _Global = new BrushCache();
        }
        return _Global;
      }
    }
  }
}
