/*
 * Holds a fixed-size set of synchronization source settings, one per source. Each is created in
 * exclusive-edge mode, so each source has at most one edge selected.
 */
using System;

namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Класс для хранения настроек синхронизации
    /// </summary>
    public class SynchSettings
    {
        private CoreSynchSourceSettings[] _coreSynchSources;

        private SynchSettings(int sourceCount)
        {
            _coreSynchSources = new CoreSynchSourceSettings[sourceCount];

            for (int i = 0; i < _coreSynchSources.Length; i++)
            {
                _coreSynchSources[i] = new CoreSynchSourceSettings(true);
            }
        }

        public int Count
        {
            get { return _coreSynchSources.Length; }
        }
        public CoreSynchSourceSettings this[int idx]
        {
            get
            {
                // Indexes outside 0 to Count - 1 throw ArgumentOutOfRangeException rather than
                // returning null.
                if ((idx < 0) || (idx >= Count))
                    throw new ArgumentOutOfRangeException("idx");

                return _coreSynchSources[idx];
            }
        }
    }
}
