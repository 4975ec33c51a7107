/*
 * Hands out one shared Pen per colour, width and dash style, created on first request and returned
 * again for equal descriptors. Dispose disposes every cached pen and empties the cache; callers
 * must not dispose pens they get, since everyone receives the same instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValreNor.GDI {
  public class PenCache : IDisposable {
    private const int MaxCacheSize = 1000;
    private static PenCache _Global = null;
    private Dictionary<PenDescriptor, Pen> _Cache = new Dictionary<PenDescriptor, Pen>(MaxCacheSize);

    public Pen Get (Color color) {
      return Get(new PenDescriptor(color));
    }
    public Pen Get (PenDescriptor dsc) {
      Pen br;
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
      foreach (Pen br in _Cache.Values) {
        br.Dispose();
      }
      _Cache.Clear();
    }

    public static PenCache Global {
      get {
        if (_Global == null) {
          _Global = new PenCache();
        }
        return _Global;
      }
    }
  }
}
