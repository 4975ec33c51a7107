/*
 * Records a full replacement of a sorted signal's samples. It holds new lists made by GetRange,
 * and null for empty input. Redo and Undo check that the signal's point count matches the state
 * they start from and return false if not; then they clear the signal and add the other list, so a
 * null list leaves the signal empty.
 */
using System.Collections.Generic;
using Altalia.GraphComponent.Signals;
using Altalia.Signals;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoOperation_EntireChange: UndoOperation
    {
        private readonly List<DataSample> _valueBefore;
        private readonly List<DataSample> _valueAfter;
        private readonly SignalSimpleSorted _baseSignal;

        public UndoOperation_EntireChange(SignalSimpleSorted baseSignal, List<DataSample> oldValue, List<DataSample> newValue)
        {
            _baseSignal = baseSignal;
            if (oldValue == null || oldValue.Count == 0)
            { _valueBefore = null; }
            else { _valueBefore = oldValue.GetRange(0, oldValue.Count); }
            if (newValue == null || newValue.Count == 0)
            { _valueAfter = null; }
            else { _valueAfter = newValue.GetRange(0, newValue.Count); }
        }

        public override bool Redo()
        {
            // Only counts are compared: an empty signal needs a null before-list, and a non-empty
            // one needs the same size. For example, 5 points against a 5-sample before-list
            // passes, while 4 points fails.
            if (_baseSignal.PointsCnt == 0)
            {
                if (_valueBefore != null) { return false; }
            }
            else
            {
                if (_valueBefore == null) { return false; }
                if (_baseSignal.PointsCnt != _valueBefore.Count) { return false; }
            }

            _baseSignal.Clear(false);

            if (_valueAfter != null)
            { _baseSignal.AddSamples(_valueAfter); }
            return true;
        }

        public override bool Undo()
        {
            if (_baseSignal.PointsCnt == 0)
            {
                if (_valueAfter != null) { return false; }
            }
            else
            {
                if (_valueAfter == null) { return false; }
                if (_baseSignal.PointsCnt != _valueAfter.Count) { return false; }
            }

            _baseSignal.Clear(false);

            if (_valueBefore != null)
            {
                _baseSignal.AddSamples(_valueBefore);
            }
            return true;
        }
    }
}
