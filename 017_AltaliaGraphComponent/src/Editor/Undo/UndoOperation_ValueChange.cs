/*
 * Records a change of one point's value at a given time, where NaN stands for no point. Redo and
 * Undo first confirm that the point holds the value they expect, or is absent when that value is
 * NaN. They then insert the target value, or remove the point when the target is NaN.
 */
using Altalia.GraphComponent.Signals;
using Altalia.Signals;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoOperation_ValueChange : UndoOperation
    {
        private readonly float _valueBefore;
        private readonly float _valueAfter;
        private readonly double _time;
        private readonly SignalSimpleSorted _baseSignal;

        public UndoOperation_ValueChange(SignalSimpleSorted baseSignal, double time, float oldValue, float newValue)
        {
            _baseSignal = baseSignal;
            _time = time;
            // Infinity is folded into NaN, so it is treated as an absent point. For example, an
            // oldValue of positive infinity makes Undo remove the point rather than restore a
            // value.
            if (float.IsInfinity(oldValue))
            { _valueBefore = float.NaN; }
            else { _valueBefore = oldValue; }
            if (float.IsInfinity(newValue))
            { _valueAfter = float.NaN; }
            else { _valueAfter = newValue; }
        }

        public override bool Redo()
        {
            if (_baseSignal.TryGetPointValue(_time, out var test))
            {
                // The comparison is exact, so any other value at this time, for example after a
                // later edit, makes the step refuse.
                if (test != _valueBefore)
                { return false; }
            }
            else
            {
                // point isn't exists
                if (!float.IsNaN(_valueBefore))
                { return false; }
            }

            if (!float.IsNaN(_valueAfter))
            {
                // Redo ignores InsertPoint's result and reports success, whereas Undo returns that
                // result.
                _baseSignal.InsertPoint(new DataSample(_time, _valueAfter), null);
            }
            else
            {
                _baseSignal.RemoveSample(_time, null);
            }
            return true;
        }


        public override bool Undo()
        {
            if (_baseSignal.TryGetPointValue(_time, out var test))
            {
                if (test != _valueAfter)
                { return false; }
            }
            else
            {
                // point isn't exists
                if (!float.IsNaN(_valueAfter))
                { return false; }
            }

            if (!float.IsNaN(_valueBefore))
            { return _baseSignal.InsertPoint(new DataSample(_time, _valueBefore), null); }
            else
            {
                _baseSignal.RemoveSample(_time, null);
            }
            return true;
        }
    }
}
