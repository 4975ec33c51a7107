using System;
using System.IO;
using Altalia.GraphComponent.ValueTypes;
using Altalia.Serialization;

namespace Altalia.GraphComponent.Graph.Axes.Trackers
{
    public class AxisTracker : ISerializer
    {
        private static readonly int TypeID = "GraphComponent.Axes.Trackers.AxisTracker".GetHashCode();

        private const int Version = 1;
        protected Axis _axis;
        protected RangeD _oldRange;

        public Axis Axis
        {
            get
            {
                return _axis;
            }
        }

        /// <summary>
        /// Flags: TrackBoth is TrackMin | TrackMax.
        /// </summary>
        [Flags]
        public enum Result
        {
            NoTrack = 0,
            TrackMin = 1,
            TrackMax = 2,
            TrackBoth = 3
        }

        protected bool _enabled = true;

        public AxisTracker(Axis axis)
        {
            _axis = axis;
        }

        protected AxisTracker(Axis axis, AxisTracker template)
        {
            _axis = axis;
            _enabled = template._enabled;
            // The range is copied so the clone and the template do not share one RangeD.
            _oldRange = template._oldRange;
            if (_oldRange != null)
                _oldRange = _oldRange.Clone();
        }

        public virtual AxisTracker Clone(Axis axis)
        {
            return new AxisTracker(axis, this);
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public virtual void Initialize()
        {
            int minScreenBound = _axis.Bound;
            int screenLength = _axis.Length - _axis.Bound;
            // Initialises the last range from the values at the current screen bounds, so the
            // first Track compares against what is already shown.
            _oldRange = new RangeD(_axis.ScreenToValue(minScreenBound), _axis.ScreenToValue(screenLength));
        }

        public virtual Result Track(RangeD newRange)
        {
            RangeD oldRange = _oldRange;
            // The new range is remembered even when tracking is disabled or returns NoTrack.
            _oldRange = newRange;

            if (!_enabled) return Result.NoTrack;

            // Показываемый диапазон выводимых значений (в интерпретации оси).
            int minScreenBound = _axis.Bound;
            int screenLength = _axis.Length - _axis.Bound;

            if (newRange == null)
            {
                // A null range resets the view only when a range was set before, so repeated nulls
                // leave the view alone.
                if (oldRange != null)
                    _axis.SetView(0, 0, minScreenBound, screenLength);
                return Result.NoTrack;
            }

            if (newRange.Equals(oldRange)) return Result.NoTrack;

            // Если ещё не было сохранённых границ, сделаем трекинг по обеим границам.
            if (oldRange == null || oldRange.IsEmpty || newRange.IsEmpty)
            {
                _axis.SetView(
                    newRange.Min, newRange.Max,
                    minScreenBound, screenLength);

                return Result.TrackBoth;
            }

            // Границы текущего окна вывода
            var xClientRange = new RangeD(
                _axis.ScreenToValue(minScreenBound),
                _axis.ScreenToValue(screenLength));
            var xClipRange = new RangeD(
                _axis.ScreenToValue(minScreenBound - 1),
                _axis.ScreenToValue(screenLength + 1));

            // Если новая область данных вмещается в имеющееся окно, то делать ничего не надо.
            // То же, если старая область уже выходила за границы окна.
            if (xClientRange.Contains(newRange) || !xClipRange.Contains(oldRange))
            {
                return Result.NoTrack;
            }

            // А теперь всё что осталось - трекинг в том или в другом виде.

            // Если новые границы не вмещаются в имеющееся окно в текущем масштабе отображения,
            // то пропорционально масштабируем содержимое окна так, чтобы новые данные целиком
            // вместились. Масштабируем по размеру данных, до сохранённой границы окна.
            if (newRange.Contains(xClientRange) || (newRange.Max < xClientRange.Min || newRange.Min > xClientRange.Max))
            {
                _axis.SetView(
                    newRange.Min, newRange.Max,
                    minScreenBound, screenLength);

                return Result.TrackBoth;
            }

            // Тут и думать не надо - только скроллирование часть содержимого будет, т.к.
            // будет выведен весь диапазон данных. Возможно, с выводом с начала оси.

            int newMinCoord = Math.Min(Math.Max((int)Math.Round(_axis.ValueToScreenSaturated(newRange.Min)), minScreenBound), screenLength);
            int newMaxCoord = Math.Min(Math.Max((int)Math.Round(_axis.ValueToScreenSaturated(newRange.Max)), minScreenBound), screenLength);
            _axis.SetView(
                newRange.Min, newRange.Max,
                newMinCoord, newMaxCoord);
            if (newRange.Min < xClientRange.Min) return Result.TrackMin;
            else if (newRange.Max > xClientRange.Max) return Result.TrackMax;
            else return Result.NoTrack;
        }

        public virtual RangeD GetTrackRange(RangeD valueRange)
        {
            return valueRange == null ? null : valueRange.Clone();
        }


        #region ISerializer Members

        protected AxisTracker() { }

        public virtual int GetVersion()
        {
            return Version;
        }

        public virtual int GetTypeId()
        {
            return TypeID;
        }

        public virtual int GetSize()
        {
            return Serializer.GetSize(Version) +
                Serializer.GetSize(_enabled);
        }

        public void Serialize(BinaryWriter binWriter)
        {
            Serializer.Serialize(this, binWriter);
        }

        public virtual void SerializeProperties(Serializer s)
        {
            // The write order must match the read order in DeserializeProperties.
            s.Write(Version);
            s.Write(_enabled);
        }

        public virtual void DeserializeProperties(Deserializer s)
        {
            // Data written before version 1 keeps _enabled at true.
            if (s.ReadInt32() >= 1)
            {
                _enabled = s.ReadBoolean();
            }
        }

        #endregion
    }
}
